using System;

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
	internal class RenderTextureCoordinates
	{
		public readonly float[] Data;

		public int Buffer;

		public RenderTextureCoordinates(float[] data, bool useGLData = true)
		{
			Data = data;
			CreateRenderBuffers(useGLData);
		}

		public void Update()
		{ }

		private void CreateRenderBuffers(bool useGlData)
		{
			Buffer = CreateBuffer(Data, All.ArrayBuffer, useGlData).Value;
		}

		private int? CreateBuffer(float[] data, All bufferType, bool useGLData)
		{
			return CreateBuffer(data, bufferType, sizeof(float), useGLData);
		}

		private int? CreateBuffer<T>(T[] data, All bufferType, int elementSize, bool useGLData)
			where T : struct
		{
			if (data == null)
			{
				return null;
			}

			int handle = -1;

			if (useGLData)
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
			GL.DeleteBuffers(1, ref Buffer);
		}
	}
}
