using System;
using SimData;
using Android.Content;
using Android.Graphics;
using System.IO;
using SimService;

[assembly: Xamarin.Forms.Dependency (typeof (ConvertImageToByteService_Android))]
namespace SimService
{
	public class ConvertImageToByteService_Android : IConvertImageToByte
	{
		public ConvertImageToByteService_Android ()
		{
		}

		public Byte[] ConvertImageToByteArray(string imagename)
		{
			Context context = Xamarin.Forms.Forms.Context;
			BitmapFactory.Options options = new BitmapFactory.Options();
			// With scaling off, the bitmap keeps its stored pixel size instead of being resized
			// for screen density.
			options.InScaled = false;
			// The drawable is found by the image's name without its extension, e.g. "floorred.png"
			// gives Resource.Drawable.floorred.
			int imageId = context.Resources.GetIdentifier (System.IO.Path.GetFileNameWithoutExtension (imagename), "drawable", context.PackageName);
			Bitmap bMap = BitmapFactory.DecodeResource (context.Resources, imageId, options);

			using (MemoryStream ms = new MemoryStream ()) {
				// PNG is lossless, so Android ignores the quality value of 100.
				bMap.Compress (Bitmap.CompressFormat.Png, 100, ms);
				// The decoded pixels are released once compressed.
				bMap.Recycle ();
				return ms.ToArray ();
			}
		}
	}
}
