#if __ANDROID__
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Opengl;
using Android.Graphics;
using OpenTK.Graphics.ES20;
#endif

using OpenTK;
using GalviRen.Core.Graphics.Scene;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
	internal class RenderTextureImage
	{
		public int? RenderData;

		public RenderTextureImage(Image img, bool clamp = false, bool useGLData = true)
		{
			using (Bitmap bitmap = BitmapFactory.DecodeByteArray(img.GetNative(), 0, img.GetNative().Length))
			{
				Create(bitmap, clamp, useGLData);
			}
		}

		public RenderTextureImage(Bitmap bmp, bool clamp, bool useGLData = true)
		{
			Create(bmp, clamp, useGLData);
		}

		internal void Create(Bitmap bmp, bool clamp, bool useGLData)
		{
			int texture;
			if (useGLData)
			{
				texture = GLData.AllocateTexture();
				RenderData = texture;
			}
			else
			{
				texture = GL.GenTexture();
				RenderData = texture;
			}

			GL.BindTexture(All.Texture2D, texture);
			GLUtils.TexImage2D(GLES20.GlTexture2d, 0, bmp, 0);

			if (clamp)
			{
				GL.TexParameter(All.Texture2D, All.TextureMagFilter, (int)All.Nearest);
				GL.TexParameter(All.Texture2D, All.TextureMinFilter, (int)All.Nearest);
				GL.TexParameter(All.Texture2D, All.TextureWrapS, (int)All.ClampToEdge);
				GL.TexParameter(All.Texture2D, All.TextureWrapT, (int)All.ClampToEdge);
			}
			else
			{
				GL.TexParameter(All.Texture2D, All.TextureMagFilter, (int)All.Linear);
				GL.TexParameter(All.Texture2D, All.TextureMinFilter, (int)All.Linear);
				GL.TexParameter(All.Texture2D, All.TextureWrapS, (int)All.Repeat);
				GL.TexParameter(All.Texture2D, All.TextureWrapT, (int)All.Repeat);
			}

			GL.BindTexture(All.Texture2D, 0);
		}

		public void Clean()
		{
			if (RenderData.HasValue)
			{
				int texture = RenderData.Value;
				GL.DeleteTexture(texture);
			}
		}
	}
}
