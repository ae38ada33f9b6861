/*
 * Loads the named image with UIImage, encodes it as JPEG and copies the encoded bytes out of the
 * native NSData buffer into a managed array; the assembly attribute registers it with the
 * Xamarin.Forms DependencyService.
 */
using System;
using SimData;
using Foundation;
using UIKit;
using SimService;

[assembly: Xamarin.Forms.Dependency (typeof (ConvertImageToByteService_iOS))]
namespace SimService
{
	public class ConvertImageToByteService_iOS : IConvertImageToByte
	{
		public ConvertImageToByteService_iOS ()
		{
		}

		public Byte[] ConvertImageToByteArray(string imagename)
		{
			UIImage image = new UIImage(imagename);		

			using (NSData imageData = image.AsJPEG())
			{
				Byte[] imageBytes = new Byte[Convert.ToInt32(imageData.Length)];
				System.Runtime.InteropServices.Marshal.Copy(imageData.Bytes, imageBytes, 0, Convert.ToInt32(imageData.Length));
				image.Dispose();
				return imageBytes;
			}
		}
	}
}
