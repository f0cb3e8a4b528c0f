using System;
using System.Text;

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
	internal abstract class ShaderBase
	{
		protected int mShaderProgram;

		int mVertexPositionAttribute, mProjectionMatrixUniform, mModelViewMatrixUniform;

		public int CompareForSort(ShaderBase other)
		{ return mShaderProgram - other.mShaderProgram; }

		protected virtual void InitializeWithSources(
			string vertexShaderSource, string fragmentShaderSource, bool useGLData = true)
		{
			InitializeWithProgram(CreateProgram(vertexShaderSource, fragmentShaderSource, useGLData));
		}

		protected virtual void InitializeWithProgram(int shaderProgram)
		{
			mShaderProgram = shaderProgram;

			mVertexPositionAttribute = GetAttribLocation("vertexPosition");
			mProjectionMatrixUniform = GetUniformLocation("projectionMatrix");
			mModelViewMatrixUniform = GetUniformLocation("modelViewMatrix");
		}

		public virtual void Activate()
		{
			GL.UseProgram(mShaderProgram);
			GL.EnableVertexAttribArray(mVertexPositionAttribute);
		}

		public virtual void UpdateProjectionMatrix(Matrix4 pMatrix)
		{
			GL.UniformMatrix4(mProjectionMatrixUniform, false, ref pMatrix);
		}

		public virtual void ApplyMesh(Matrix4 mvMatrix, RenderInstance meshRef)
		{
			GL.UniformMatrix4(mModelViewMatrixUniform, false, ref mvMatrix);

			RenderMesh mesh = meshRef.RenderMesh;
			GL.BindBuffer(All.ArrayBuffer, mesh.VertexBuffer);
			GL.VertexAttribPointer(
				mVertexPositionAttribute, 3, All.Float, false, 0, IntPtr.Zero);


			if (mesh.IndexBuffer != null)
			{
				GL.BindBuffer(All.ElementArrayBuffer, mesh.IndexBuffer.Value);
			}
		}

		static int CreateProgram(string vertexShaderSource, string fragmentShaderSource, bool useGLData)
		{
			int vertexShader = CreateVertexShader(vertexShaderSource);
			int fragmentShader = CreateFragmentShader(fragmentShaderSource);

			int shaderProgram = -1;

			if (useGLData)
			{
				shaderProgram = GLData.AllocateShader();
			}
			else
			{
				shaderProgram = GL.CreateProgram();
			}
			
			GL.AttachShader(shaderProgram, fragmentShader);
			GL.AttachShader(shaderProgram, vertexShader);
			GL.LinkProgram(shaderProgram);
			// The shaders go with the program once it is deleted.
			GL.DeleteShader(vertexShader);
			GL.DeleteShader(fragmentShader);

			int linkStatus = 0;
			GL.GetProgram(shaderProgram, All.LinkStatus, out linkStatus);
			if (linkStatus != 1)
			{
				throw Exceptions.ShaderLinkFailed();
			}

			return shaderProgram;
		}

		static int CreateFragmentShader(string source)
		{
			int shader = GL.CreateShader(All.FragmentShader);
			CompleteShader(shader, source);

			return shader;
		}

		static int CreateVertexShader(string source)
		{
			int shader = GL.CreateShader(All.VertexShader);
			CompleteShader(shader, source);

			return shader;
		}

		static void CompleteShader(int shader, string source)
		{
			GL.ShaderSource(shader, source);
			GL.CompileShader(shader);

			int compileStatus = 0;
			GL.GetShader(shader, All.CompileStatus, out compileStatus);
			if (compileStatus != 1)
			{
				string info = GL.GetShaderInfoLog(shader);
				GL.DeleteShader(shader);
				throw Exceptions.ShaderCompileFailed(info);
			}
		}

		protected int GetUniformLocation(string uniformName)
		{
			return GL.GetUniformLocation(mShaderProgram, uniformName);
		}

		protected int GetAttribLocation(string attributeName)
		{
			return GL.GetAttribLocation(mShaderProgram, attributeName);
		}

		public void Clean()
		{
			GL.DeleteProgram(mShaderProgram);
		}
	}
}
