namespace GalviRen.Utility.Scene
{
	/// <summary>
	/// Serializable view state: scale, rotation and translation.
	/// </summary>
	public class StandardSceneSetupData
	{
		/// <summary>
		/// Short field names keep the saved view-state JSON small; r and t hold 16 row-major values
		/// each.
		/// </summary>
		public float s;

		public float[] r;

		public float[] t;
	}
}
