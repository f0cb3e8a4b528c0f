namespace GalviRen.Core.Graphics.Scene
{
	/// <summary>
	/// Triangle geometry: x, y, z per vertex, drawn as its format says. The key names it in the
	/// renderer's caches, so meshes with the same key share their buffers.
	/// </summary>
	public class Mesh
	{
		private string mKey;
		private MeshFormat mFormat;
		private float[] mVertices;
		private ushort[] mIndices;

		public Mesh(string key, MeshFormat format, float[] vertices, ushort[] indices)
		{
			mKey = key;
			mFormat = format;
			mVertices = vertices;
			mIndices = indices;
		}

		public string Key
		{
			get { return mKey; }
		}

		public MeshFormat GetMeshFormat()
		{
			return mFormat;
		}

		public float[] GetVertices()
		{
			return mVertices;
		}

		/// <summary>
		/// Gets the indices of an indexed mesh; null for the other formats.
		/// </summary>
		public ushort[] GetIndices()
		{
			return mIndices;
		}
	}
}
