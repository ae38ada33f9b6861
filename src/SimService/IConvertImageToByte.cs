/*
 * Declares the per-platform service that returns the bytes of a named image.
 */
using System;

namespace SimService
{
	public interface IConvertImageToByte
	{
		Byte[] ConvertImageToByteArray(string imagename);
	}
}
