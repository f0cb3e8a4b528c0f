/*
 * Static helpers that hide platform details: float array views, string slicing, a tick-count
 * clock, texture saving and a timing hook. GetSelfDictionary ignores its argument and returns a
 * new empty Dictionary, and BeginTimer returns null, which a using statement accepts.
 */
using System;

using GalviRen.Core.Graphics.Rendering.Platform.ES2;

namespace GalviRen._PAL
{
	/// <summary>
	/// Platform abstraction layer.
	/// </summary>
	public static class PAL
	{
		#region Array

		public static ArraySegment<float> CreateView(ArraySegment<float> array, int elementIndex, int elementCount)
		{
			// The view is relative to the given segment; for example, a segment at offset 6 with
			// elementIndex 3 yields a view starting at array index 9.
			return new ArraySegment<float>(array.Array, array.Offset + elementIndex, elementCount);
		}

		public static ArraySegment<float>? CreateView(ArraySegment<float>? array, int elementIndex, int elementCount)
		{
			// Reads .Value, so passing null throws InvalidOperationException.
			return CreateView(array.Value, elementIndex, elementCount);
		}

		#endregion

		#region Object

		public static Dictionary GetSelfDictionary(object obj)
		{
			return new Dictionary();
		}

		#endregion

		#region String

		public static string Substring(string src, int startIndex)
		{
			return src.Substring(startIndex);
		}

		public static string SubstringWithLength(string src, int startIndex, int length)
		{
			return src.Substring(startIndex, length);
		}
		#endregion

		#region Instrumentation

		public static IDisposable BeginTimer(string operationDescription)
		{
			return null;
		}
		#endregion

		#region System


		public static int GetTime()
		{
			// Environment.TickCount counts milliseconds since system start and wraps to negative
			// after about 24.9 days.
			return Environment.TickCount;
		}
		#endregion

		public static bool SaveTexture(string path, int screenWidth, int screenHeight, int desiredScreenWidth, int desiredScreenHeight)
		{
			return GalviRen.Core.Graphics.Rendering.Platform.ES2.TextureSaveUtility.Save(path, screenWidth, screenHeight, desiredScreenWidth, desiredScreenHeight, false);
		}
	}
}
