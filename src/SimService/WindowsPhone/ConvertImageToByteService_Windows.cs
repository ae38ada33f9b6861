/*
 * Windows Phone version of the image service; its method reads nothing and returns null for every
 * image name.
 */
using System;
using SimData;
using Xamarin.Forms;
using Windows.UI.Xaml;
using Windows.Storage.Streams;
using Windows.Storage;
using SimService.WindowsPhone;
using SimService;

namespace SimService.WindowsPhone
{
	public sealed class ConvertImageToByteService_Windows:IConvertImageToByte
	{
		public ConvertImageToByteService_Windows (){}


		public Byte[] ConvertImageToByteArray(string imagename)
		{
			return null;
		}
	}
}
