/*
 * Turns a GDI+ bitmap into a string holding a 40-byte BITMAPINFOHEADER followed by the raw pixel
 * rows, via Helpfunctions.GetBytesToString. The header is built field by field with BitConverter,
 * in the same order as the Windows structure. The bitmap is flipped vertically first, so the rows
 * come out bottom-up, as a DIB with positive height expects. The byte-conversion helpers and the
 * native declarations sit alongside this method.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

namespace LabelDesigner
{
	public static class DIBitmap
	{
		[DllImport("kernel32.dll")]
		private static extern bool RtlMoveMemory(IntPtr dest, IntPtr source, int dwcount);

		[DllImport("gdi32.dll")]
		private static extern IntPtr CreateDIBSection(IntPtr hdc,
		[In, MarshalAs(UnmanagedType.LPStruct)]BITMAPINFOHEADER pbmi,
		uint iUsage, out IntPtr ppvBits,
		IntPtr hSection, uint dwOffset);

		/// <summary>
		/// BitConverter uses machine byte order, which is little-endian on the usual Windows
		/// processors and matches the DIB layout.
		/// </summary>
		public static byte[] ConvertInt32ToByteArray(Int32 I32)
		{
			return System.BitConverter.GetBytes(I32);
		}

		public static byte[] ConvertIntToByteArray(Int16 I16)
		{
			return System.BitConverter.GetBytes(I16);
		}
		public static byte[] ConvertIntToByteArray(Int64 I64)
		{
			return System.BitConverter.GetBytes(I64);
		}
		public static byte[] ConvertIntToByteArray(int I)
		{
			return System.BitConverter.GetBytes(I);
		}

		/// <summary>
		/// Reads the first four bytes as an Int32 and widens the result to double.
		/// </summary>
		public static double ConvertByteArrayToInt32(byte[] b)
		{
			return System.BitConverter.ToInt32(b, 0);
		}

		/// <summary>
		/// Packs eight bits per byte, with bit 0 going to the lowest bit of the first byte.
		/// </summary>
		private static byte[] BitArrayToByteArray(BitArray bits)
		{
			byte[] ret = new byte[bits.Length / 8];
			bits.CopyTo(ret, 0);
			return ret;
		}

		/// <summary>
		/// The caller's bitmap is modified in place by the flip. Any exception yields "" instead of
		/// a partial string.
		/// </summary>
		public static string ConvertBitmapToDIBString(System.Drawing.Bitmap bitmap)
		{
			try
			{
				bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
				#region BITMAPINFOHEADER: Bitmap information header definition
				BITMAPINFOHEADER bih = new BITMAPINFOHEADER();
				bih.biSize = 40;
				// The header always says 32 bits per pixel, while the pixel bytes are copied in
				// bitmap.PixelFormat, so the result describes the pixels correctly only for 32-bit
				// bitmaps.
				bih.biBitCount = 32;//Bits per pixel, need to do it dynamically if we ever support black and white output
				bih.biPlanes = 1;
				bih.biWidth = bitmap.Width;
				bih.biHeight = bitmap.Height;
				#endregion

				#region variable setup
				byte[] biSize = ConvertInt32ToByteArray(bih.biSize);
				byte[] biWidth = ConvertInt32ToByteArray(bih.biWidth);
				byte[] biHeight = ConvertInt32ToByteArray(bih.biHeight);
				byte[] biPlanes = ConvertIntToByteArray(bih.biPlanes);
				byte[] biBitCount = ConvertIntToByteArray(bih.biBitCount);
				// Fields never assigned stay 0, so compression, image size, resolution and palette
				// counts are written as zeros.
				byte[] biCompression = ConvertInt32ToByteArray(bih.biCompression);
				byte[] biSizeImage = ConvertInt32ToByteArray(bih.biSizeImage);
				byte[] biXPelsPerMeter = ConvertInt32ToByteArray(bih.biXPelsPerMeter);
				byte[] biYPelsPerMeter = ConvertInt32ToByteArray(bih.biYPelsPerMeter);
				byte[] biClrUsed = ConvertInt32ToByteArray(bih.biClrUsed);
				byte[] biClrImportant = ConvertInt32ToByteArray(bih.biClrImportant);
				#endregion

				#region Write to StreamData
				// Nine 4-byte fields plus two 2-byte fields give 40, which matches biSize.
				int iTotal = (biSize.Length + biWidth.Length + biHeight.Length + biPlanes.Length + biBitCount.Length +
								biCompression.Length + biSizeImage.Length + biXPelsPerMeter.Length + biYPelsPerMeter.Length +
								biClrUsed.Length + biClrImportant.Length);

				// The buffer has exactly the needed size and is publicly visible, so GetBuffer
				// returns only the written bytes, with no spare capacity.
				MemoryStream targetStream = new MemoryStream(new byte[iTotal], 0, iTotal, true, true);
				targetStream.Write(biSize, 0, biSize.Length);
				targetStream.Write(biWidth, 0, biWidth.Length);
				targetStream.Write(biHeight, 0, biHeight.Length);
				targetStream.Write(biPlanes, 0, biPlanes.Length);
				targetStream.Write(biBitCount, 0, biBitCount.Length);
				targetStream.Write(biCompression, 0, biCompression.Length);
				targetStream.Write(biSizeImage, 0, biSizeImage.Length);
				targetStream.Write(biXPelsPerMeter, 0, biXPelsPerMeter.Length);
				targetStream.Write(biYPelsPerMeter, 0, biYPelsPerMeter.Length);
				targetStream.Write(biClrUsed, 0, biClrUsed.Length);
				targetStream.Write(biClrImportant, 0, biClrImportant.Length);

				byte[] BitmapHeader = targetStream.GetBuffer();
				#endregion

				#region Write information header using ident
				Rectangle imageRectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
				// Example: a 32-bit bitmap 10 wide and 5 high has a stride of 40, so 200 pixel
				// bytes are copied. Math.Abs guards against a negative stride.
				System.Drawing.Imaging.BitmapData rawImage = bitmap.LockBits(imageRectangle,
				   System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
				IntPtr imagePointer = rawImage.Scan0;
				//This is the ident!
				int iRIData = Math.Abs(rawImage.Stride) * bitmap.Height;
				//Create the memory stream but at the rgbsize instead of just the buffer size
				byte[] imageBuffer = new byte[iRIData];
				Marshal.Copy(imagePointer, imageBuffer, 0, iRIData);
				bitmap.UnlockBits(rawImage);

				#endregion
				// Header and pixels are joined; for the 10 by 5 example this gives 240 bytes.
				iTotal = BitmapHeader.Length + imageBuffer.Length;
				targetStream = new MemoryStream(new byte[iTotal], 0, iTotal, true, true);
				targetStream.Write(BitmapHeader, 0, BitmapHeader.Length);
				targetStream.Write(imageBuffer, 0, imageBuffer.Length);

				byte[] fullImage = targetStream.GetBuffer();

				return Helpfunctions.GetBytesToString(fullImage);
			}
			catch
			{
				return "";
			}
		}

		#region classes

		/// <summary>
		/// Pack 2 with sequential layout follows the native header so it can be marshalled to
		/// CreateDIBSection; a new instance starts with all fields at zero.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 2)]
		private class BITMAPINFOHEADER { // bmih
			public Int32 biSize;
			public Int32 biWidth;
			public Int32 biHeight;
			public Int16 biPlanes;
			public Int16 biBitCount;
			public Int32 biCompression;
			public Int32 biSizeImage;
			public Int32 biXPelsPerMeter;
			public Int32 biYPelsPerMeter;
			public Int32 biClrUsed;
			public Int32 biClrImportant;
		}
		#endregion
	}
}
