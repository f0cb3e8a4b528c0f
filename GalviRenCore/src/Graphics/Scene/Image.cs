namespace GalviRen.Core.Graphics.Scene
{
	/// <summary>
	/// A texture image as its encoded file bytes (PNG, JPEG); the key names it in the renderer's
	/// caches.
	/// </summary>
	public class Image
	{
		private string mKey;
		private byte[] mData;

		public Image(string key, byte[] data)
		{
			mKey = key;
			mData = data;
		}

		public string Key
		{
			get { return mKey; }
		}

		/// <summary>
		/// Gets the encoded bytes of the image.
		/// </summary>
		public byte[] GetNative()
		{
			return mData;
		}
	}
}
