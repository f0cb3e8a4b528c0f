using System;
using System.Collections.Generic;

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
using GalviRen.Core.Graphics.Scene;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
	internal class RenderStateManager
	{
		List<RenderState> mStates = new List<RenderState>();

		RenderStateActivator mActivator;

		ShaderManager mShaderManager = new ShaderManager();

		public RenderStateManager(RenderStateActivator activator)
		{
			mActivator = activator;
		}

		public RenderState GetRenderState(VisitStateData state,
			RenderMesh mesh, RenderAppearance appearance,
			RenderTextureImage texture = null, RenderTextureCoordinates textureCoordinates = null)
		{
			bool hasVertexColors =
				!appearance.UniformColor.HasValue && mesh.VertexColors.HasValue;

			bool hasNormals = state.MeshNormals.HasValue;

			bool hasTexture = texture != null && textureCoordinates != null;

			bool transparentAppearance = appearance.UniformColor.HasValue &&
				appearance.UniformColor.Value[3] != 1f;

			ShaderBase shader;

			if (hasVertexColors)
			{ shader = mShaderManager.GetShader("vertex-color"); }
			else if (hasNormals)
			{
				if (hasTexture)
				{ shader = mShaderManager.GetShader("textured-phong"); }
				else
				{ shader = mShaderManager.GetShader("phong"); }
			}
			else
			{ shader = mShaderManager.GetShader("global-color"); }

			return new RenderState(mActivator, shader, transparentAppearance);
		}

		public void Reset()
		{
			foreach (RenderState state in mStates)
			{
				state.Clean();
			}

			mStates.Clear();
		}
	}
}
