using System;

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
using GalviRen.Core.Graphics.Scene;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
	internal class RenderMesh
	{
		public readonly Mesh Mesh;

		public readonly All Type;

		public readonly int Count;

		public readonly bool IsIndexed;

		public readonly ArraySegment<float>? VertexColors;

		public int VertexBuffer;

		public int? IndexBuffer;

		public int? VertexColorBuffer;

		private bool mUseGLData;

		public RenderMesh(Mesh mesh, ArraySegment<float>? vertexColors, bool useGLData = true)
		{
			Mesh = mesh;
			VertexColors = vertexColors;
			mUseGLData = useGLData;

			switch (mesh.GetMeshFormat())
			{
				case MeshFormat.Indexed:
					Type = All.Triangles;
					IsIndexed = true;
					Count = mesh.GetIndices().Length;
					break;
				case MeshFormat.List:
					Type = All.Triangles;
					Count = mesh.GetVertices().Length / 3;
					break;
				case MeshFormat.Strip:
					Type = All.TriangleStrip;
					Count = mesh.GetVertices().Length / 3;
					break;
			}

			CreateRenderBuffers();
		}

		public void Update()
		{}

		private void CreateRenderBuffers()
		{
			CreateVertexBuffer();
			CreateIndexBuffer();
			CreateVertexColorBuffer();
		}

		private void CreateVertexBuffer()
		{
			VertexBuffer =
				CreateBuffer(Mesh.GetVertices(), All.ArrayBuffer).Value;
		}

		private void CreateIndexBuffer()
		{
			IndexBuffer =
				CreateBuffer(Mesh.GetIndices(), All.ElementArrayBuffer);
		}

		private void CreateVertexColorBuffer()
		{
			VertexColorBuffer = null;

			if (!VertexColors.HasValue)
			{
				return;
			}

			VertexColorBuffer =
				CreateBuffer(VertexColors.Value.ToArray(), All.ArrayBuffer);
		}

		private int? CreateBuffer(float[] data, All bufferType)
		{
			return CreateBuffer(data, bufferType, sizeof(float));
		}

		private int? CreateBuffer(ushort[] data, All bufferType)
		{
			return CreateBuffer(data, bufferType, sizeof(ushort));
		}

		private int? CreateBuffer<T>(T[] data, All bufferType, int elementSize)
			where T : struct
		{
			if (data == null)
			{
				return null;
			}

			int handle = -1;

			if (mUseGLData)
			{
				handle = GLData.AllocateBuffer();
			}
			else
			{
				GL.GenBuffers(1, out handle);
			}

			GL.BindBuffer(bufferType, handle);
			GL.BufferData<T>(
				bufferType, new IntPtr(data.Length * elementSize), data, All.StaticDraw);

			return handle;
		}

		public void Clean()
		{
			if (VertexColorBuffer.HasValue)
			{
				int handle = VertexColorBuffer.Value;
				GL.DeleteBuffers(1, ref handle);
			}
			if (IndexBuffer.HasValue)
			{
				int handle = IndexBuffer.Value;
				GL.DeleteBuffers(1, ref handle);
			}

			GL.DeleteBuffers(1, ref VertexBuffer);
		}
	}
}
