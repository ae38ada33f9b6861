/*
 * Declares an image view model with no members beyond an empty constructor.
 */
using SimData;
using Xamarin.Forms;


namespace SimData.ViewModels
{
	public class ImageViewModel 
	{
		public ImageViewModel ()
		{
		}
	}
}
