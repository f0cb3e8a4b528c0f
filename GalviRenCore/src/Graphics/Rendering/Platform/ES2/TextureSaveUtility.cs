using System.IO;

using Android.Graphics;
using OpenTK.Graphics.ES20;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
	/// <summary>
	/// Saves the frame drawn in the current GL context as a PNG image. The context must be
	/// current on the calling thread.
	/// </summary>
	public static class TextureSaveUtility
	{
		/// <summary>
		/// Reads the frame of the given screen size, scales it to the desired size and writes it
		/// to path as a PNG.
		/// </summary>
		/// <param name="isFlipped">True when the rows come top row first; GL reads them bottom
		/// row first, so false turns them over.</param>
		/// <returns>Whether the image was written.</returns>
		public static bool Save(string path, int screenWidth, int screenHeight, int desiredScreenWidth, int desiredScreenHeight, bool isFlipped)
		{
			var pixels = new byte[screenWidth * screenHeight * 4];
			GL.ReadPixels(0, 0, screenWidth, screenHeight, All.Rgba, All.UnsignedByte, pixels);
			if (GL.GetError() != ErrorCode.NoError)
			{
				return false;
			}

			// Android colours are ARGB ints, top row first.
			var colors = new int[screenWidth * screenHeight];
			for (int y = 0; y < screenHeight; y++)
			{
				int row = isFlipped ? y : screenHeight - 1 - y;
				for (int x = 0; x < screenWidth; x++)
				{
					int i = (row * screenWidth + x) * 4;
					colors[y * screenWidth + x] = (pixels[i + 3] << 24) | (pixels[i] << 16) | (pixels[i + 1] << 8) | pixels[i + 2];
				}
			}

			using (Bitmap frame = Bitmap.CreateBitmap(colors, screenWidth, screenHeight, Bitmap.Config.Argb8888))
			using (Bitmap image = Bitmap.CreateScaledBitmap(frame, desiredScreenWidth, desiredScreenHeight, true))
			using (var stream = File.Create(path))
			{
				return image.Compress(Bitmap.CompressFormat.Png, 100, stream);
			}
		}
	}
}
