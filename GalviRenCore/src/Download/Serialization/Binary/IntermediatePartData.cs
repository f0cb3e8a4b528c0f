/*
 * Holds a part's geometries with a separate count, flags for normals and texture coordinates, and
 * a fallback appearance index.
 */
namespace GalviRen.Core.Download.Serialization.Binary
{
	struct IntermediatePartData
	{
		public bool HasNormals;
		public bool HasTextureCoordinates;
		public IntermediatePartGeometry[] Geometries;
		public int GeometryCount;
		public int FallbackAppearanceIndex;
	}
}
