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
	internal class PerVertexColorShader : ShaderBase
	{
		int mVertexColorAttribute;

		public PerVertexColorShader()
		{
			const string kVertexSource =
				"attribute vec3 vertexPosition;" +
				"attribute vec4 vertexColor;" +

				"uniform mat4 modelViewMatrix;" +
				"uniform mat4 projectionMatrix;" +

				"varying vec4 color;" +

				"void main(void) {" +
				"gl_Position = projectionMatrix * modelViewMatrix * vec4(vertexPosition, 1.0);" +

				"color = vertexColor;" +
				"}";

			const string kFragmentSource =
				"precision mediump float;" +

				"varying vec4 color;" +

				"void main(void) {" +
				"gl_FragColor = color;" +
				"}";

			InitializeWithSources(kVertexSource, kFragmentSource);

			mVertexColorAttribute = GetAttribLocation("vertexColor");
			GL.EnableVertexAttribArray(mVertexColorAttribute);
		}

		public override void ApplyMesh(Matrix4 mvMatrix, RenderInstance meshRef)
		{
			base.ApplyMesh(mvMatrix, meshRef);

			RenderMesh mesh = meshRef.RenderMesh;
			GL.BindBuffer(All.ArrayBuffer, mesh.VertexColorBuffer.Value);
			GL.VertexAttribPointer(
				mVertexColorAttribute, 4, All.Float, false, 0, IntPtr.Zero);
		}
	}
}
