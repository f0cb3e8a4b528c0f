/*
 * One geometry: a flat float array of triangle data and an appearance index.
 */
namespace GalviRen.Core.Download.Serialization.Binary
{
	struct IntermediatePartGeometry
	{
		public float[] Triangles;
		public int AppearanceIndex;
	}
}
