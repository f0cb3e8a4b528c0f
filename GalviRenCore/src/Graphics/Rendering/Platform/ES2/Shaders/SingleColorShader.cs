using System;

#if __ANDROID__
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Opengl;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
#endif

using OpenTK;
using OpenTK.Graphics.ES20;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2.Shaders
{
	internal class SingleColorShader : ShaderBase
	{
		int mColorUniform;

		public SingleColorShader()
		{
			const string kVertexSource =
				"attribute vec3 vertexPosition;" +

				"uniform mat4 modelViewMatrix;" +
				"uniform mat4 projectionMatrix;" +

				"void main(void) {" +
				"gl_Position = projectionMatrix * modelViewMatrix * vec4(vertexPosition, 1.0);" +
				"}";

			const string kFragmentSource =
				"precision mediump float;" +

				"uniform vec4 color;" +

				"void main(void) {" +
				"gl_FragColor = color;" +
				"}";

			InitializeWithSources(kVertexSource, kFragmentSource);

			mColorUniform = GetUniformLocation("color");
		}

		public override void ApplyMesh(Matrix4 mvMatrix, RenderInstance meshRef)
		{
			base.ApplyMesh(mvMatrix, meshRef);

			float[] color = meshRef.RenderAppearance.UniformColor.HasValue ? meshRef.RenderAppearance.UniformColor.Value.ToArray() : null;
			if (color != null && color.Length == 4)
			{
				GL.Uniform4(mColorUniform, color[0], color[1], color[2], color[3]);
			} else
			{
				GL.Uniform4(mColorUniform, 1f, 1f, 1f, 1f);
			}

		}
	}
}
