using System;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
	/// <summary>
	/// The lighting and texture values that a shader reads for one rendered instance.
	/// </summary>
	internal class RenderAppearance
	{
		public float AmbientIntensity;

		public float DiffuseIntensity;

		public float SpecularIntensity;

		public float Reflectivity;

		public float TextureAngle;

		public float TextureScaleFactor;

		/// <summary>
		/// The RGBA colour; an alpha below 1 makes the instance transparent.
		/// </summary>
		public ArraySegment<float>? UniformColor;
	}
}
