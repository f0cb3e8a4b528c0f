/*
 * Single-bit values, so normals and texture coordinates can be combined in one mask.
 */
namespace GalviRen.Core.Download.Serialization.Binary
{
	enum SerializationFlags
	{
		HasNormals = 1,
		HasTextureCoordinates = 2,
	}
}
