#if __IOS__
using System.Drawing;
using UIKit;
using OpenTK.Graphics.ES20;
#elif __ANDROID__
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
using GalviRen.Core.Graphics.Rendering.Platform.ES2.Shaders;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
	internal class RenderStateActivator
	{
		bool? mDepthTestingEnabled;

		bool? mTransparencyEnabled;

		Matrix4 mProjectionMatrix;

		ShaderBase mActiveShader;

		public void Reset()
		{
			mTransparencyEnabled = null;
			mDepthTestingEnabled = null;
			mActiveShader = null;
		}

		public void UpdateProjectionMatrix(Matrix4 projectionMatrix)
		{
			mProjectionMatrix = projectionMatrix;

			if (mActiveShader != null)
			{
				mActiveShader.UpdateProjectionMatrix(projectionMatrix);
			}
		}

		public void EnableDepthTesting()
		{
			if (mDepthTestingEnabled == true)
			{
				return;
			}

			GL.Enable(All.DepthTest);
			GL.DepthRange(0f, 1f);
			mDepthTestingEnabled = true;
		}

		public void SetTransparencyMode(bool enabled)
		{
			if (mTransparencyEnabled == enabled)
			{
				return;
			}

			if (enabled)
			{
				GL.Enable(All.Blend);
				GL.DepthMask(true);
				GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);
			} else
			{
				GL.Disable(All.Blend);
				GL.DepthMask(true);
				GL.BlendFunc(All.SrcAlpha, All.One);
			}

			mTransparencyEnabled = enabled;
		}

		public void ActivateShader(ShaderBase shader)
		{
			if (mActiveShader == shader)
			{
				return;
			}

			shader.Activate();
			shader.UpdateProjectionMatrix(mProjectionMatrix);

			mActiveShader = shader;
		}
	}
}
