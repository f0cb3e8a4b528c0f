// Stands in for the Android platform: bitmaps, their decoding and encoding (on SkiaSharp), and
// the upload of a bitmap as a GL texture.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Android.Content.Res;
using OpenTK.Graphics.ES20;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        internal SKBitmap mBitmap;

        internal Bitmap(SKBitmap bitmap)
        {
            mBitmap = bitmap;
        }

        public sealed class Config
        {
            public static readonly Config Argb8888 = new Config();
        }

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);

            internal readonly SKEncodedImageFormat mFormat;

            CompressFormat(SKEncodedImageFormat format)
            {
                mFormat = format;
            }
        }

        public int Width
        {
            get { return mBitmap.Width; }
        }

        public int Height
        {
            get { return mBitmap.Height; }
        }

        static SKSamplingOptions Sampling(bool filter)
        {
            return new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest);
        }

        /// <summary>
        /// A region of the source drawn through the matrix; the result is as large as the
        /// region's transformed bounds, which are moved to the origin.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            SKMatrix matrix = m != null ? m.mMatrix : SKMatrix.Identity;
            SKRect bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
            using (var canvas = new SKCanvas(result))
            using (SKImage image = SKImage.FromBitmap(source.mBitmap))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(matrix);
                canvas.DrawImage(image, SKRect.Create(x, y, width, height), new SKRect(0, 0, width, height), Sampling(filter));
            }
            return new Bitmap(result);
        }

        /// <summary>
        /// A bitmap of ARGB colours (0xAARRGGBB, unpremultiplied), row by row from the top.
        /// </summary>
        public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
        {
            // Little-endian memory of 0xAARRGGBB is B, G, R, A.
            var result = new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Unpremul));
            Marshal.Copy(colors, 0, result.GetPixels(), width * height);
            return new Bitmap(result);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(src.mBitmap.Resize(src.mBitmap.Info.WithSize(dstWidth, dstHeight), Sampling(filter)));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            return mBitmap.Encode(stream, format.mFormat, quality);
        }

        protected override void Dispose(bool disposing)
        {
            if (mBitmap != null)
                mBitmap.Dispose();
            mBitmap = null;
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            /// <summary>
            /// The stand-in has one screen density, so no bitmap is ever scaled for it.
            /// </summary>
            public bool InScaled { get; set; } = true;
        }

        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            using (Stream stream = File.OpenRead(res.GetFilePath(id)))
                return DecodeStream(stream);
        }

        /// <summary>
        /// Null when there is no stream or the data is not an image, as on Android.
        /// </summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            SKBitmap bitmap = stream != null ? SKBitmap.Decode(stream) : null;
            return bitmap != null ? new Bitmap(bitmap) : null;
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (var stream = new MemoryStream(data, offset, length))
                return DecodeStream(stream);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix mMatrix = SKMatrix.Identity;

        public bool PostScale(float sx, float sy)
        {
            mMatrix = SKMatrix.Concat(SKMatrix.CreateScale(sx, sy), mMatrix);
            return true;
        }
    }
}

namespace Android.Opengl
{
    public static class GLES20
    {
        public const int GlTexture2d = 0x0DE1;
    }

    public static class GLUtils
    {
        /// <summary>
        /// Uploads the bitmap to the bound texture as unpremultiplied RGBA bytes.
        /// </summary>
        public static unsafe void TexImage2D(int target, int level, Android.Graphics.Bitmap bitmap, int border)
        {
            var info = new SKImageInfo(bitmap.Width, bitmap.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            var pixels = new byte[info.BytesSize];
            fixed (byte* p = pixels)
            using (SKPixmap pixmap = bitmap.mBitmap.PeekPixels())
            {
                pixmap.ReadPixels(info, (IntPtr)p, info.RowBytes, 0, 0);
                GL.TexImage2D((All)target, level, All.Rgba, info.Width, info.Height, border, All.Rgba, All.UnsignedByte, (IntPtr)p);
            }
        }
    }
}
