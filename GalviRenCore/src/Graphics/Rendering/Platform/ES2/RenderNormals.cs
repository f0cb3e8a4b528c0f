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
	internal class RenderNormals
	{
		public readonly ArraySegment<float> Normals;

		public int NormalBuffer;

		public RenderNormals(ArraySegment<float> normals)
		{
			Normals = normals;
			CreateRenderBuffers();
		}

		public void Update()
		{ }

		private void CreateRenderBuffers()
		{
			NormalBuffer = CreateBuffer(
				ToArray(Normals), All.ArrayBuffer).Value;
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

			int handle = GLData.AllocateBuffer();
			GL.BindBuffer(bufferType, handle);
			GL.BufferData<T>(
				bufferType, new IntPtr(data.Length * elementSize), data, All.StaticDraw);

			return handle;
		}

		private static T[] ToArray<T>(ArraySegment<T> array)
		{
			if (array.Count == array.Array.Length)
			{
				return array.Array;
			}

			T[] result = new T[array.Count];
			Array.Copy(array.Array, array.Offset, result, 0, array.Count);
			return result;
		}

		public void Clean()
		{
			GL.DeleteBuffers(1, ref NormalBuffer);
		}
	}
}
