/*
 * Plain holders for component data, with each geometry pairing flat triangle values with an
 * appearance name.
 */
using Android.Util;
using System.Collections.Generic;

namespace GalviRen.Core.Download.Data
{
	public class ComponentData
	{
		public string Name;
		public List<ComponentGeometry> Geometry;
		public string Appearance;
		public bool HasNormals;
	}

	public class ComponentGeometry
	{
		public float[] Triangles;
		public string Appearance;
	}
}
