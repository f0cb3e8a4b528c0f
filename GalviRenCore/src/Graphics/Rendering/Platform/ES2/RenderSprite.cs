#if __ANDROID__
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using OpenTK.Graphics.ES20;
#endif

using OpenTK;
using GalviRen.Core.Graphics.Scene;
using GalviRen.Core.Graphics.Rendering.Platform.ES2.Shaders;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
	public class RenderSprite
	{
		RenderInstance mQuadInstance;

		SpriteShader mSpriteShader;

		public RenderSprite(Bitmap b)
		{
			var verts = new float[]
			{
				-1f, -1f, -1f,
				-1f,  1f, -1f,
				 1f, -1f, -1f,
				 1f,  1f, -1f
			};

			var indices = new ushort[] { 0, 1, 2, 2, 1, 3 };

			Mesh mesh = new Mesh("render-quad", MeshFormat.Indexed, verts, indices);

			RenderMesh rmesh = new RenderMesh(mesh, null, true);

			RenderTextureImage ri = null;
			
			Matrix imageMatrix = new Matrix();
			imageMatrix.PostScale(1f, -1f);

			using (Bitmap bmapCopy = Bitmap.CreateBitmap(b, 0, 0, b.Width, b.Height, imageMatrix, true))
			{
				ri = new RenderTextureImage(bmapCopy, true, true);
			}
			

			var texCoords = new float[]
			{
				0f, 0f,
				0f, 1f,
				1f, 0f,
				1f, 1f
			};

			RenderTextureCoordinates rTexCoords = new RenderTextureCoordinates(texCoords, true);

			RenderAppearance app = new RenderAppearance();
			app.AmbientIntensity = 0f;
			app.DiffuseIntensity = 0f;
			app.Reflectivity = 0f;
			app.SpecularIntensity = 0f;
			app.TextureAngle = 0f;
			app.TextureScaleFactor = 1f;
			app.UniformColor = null;

			mQuadInstance = new RenderInstance(Matrix4.Identity, rmesh, null, app, ri, rTexCoords);

			mSpriteShader = new SpriteShader();
		}

		public void Draw()
		{
			GL.Disable(All.DepthTest);

			mSpriteShader.Activate();

			mSpriteShader.UpdateProjectionMatrix(Matrix4.Identity);
			mSpriteShader.ApplyMesh(Matrix4.Identity, mQuadInstance);

			mQuadInstance.Render();
		}

		public void Clean()
		{
			mQuadInstance.Clean();

			mSpriteShader.Clean();
		}
	}
}
