namespace GalviRen.Core.Math
{
	/// <summary>
	/// Mutable three-component vector; each Zero() call returns a fresh instance, so changing it
	/// never affects other callers.
	/// </summary>
	public class Vector3
	{
		protected float mX;
		protected float mY;
		protected float mZ;

		public float X {
			get { return mX; }
			set { mX = value; }
		}

		public float Y {
			get { return mY; }
			set { mY = value; }
		}

		public float Z {
			get { return mZ; }
			set { mZ = value; }
		}

		public static Vector3 Zero()
		{
			return new Vector3(0, 0, 0);
		}

		/// <summary>
		/// Initializes a new instance of the Vector3 class.
		/// </summary>
		/// <param name='x'>
		/// Value of the x component to initialize with.
		/// </param>
		/// <param name='y'>
		/// Value of the y component to initialize with.
		/// </param>
		/// <param name='z'>
		/// Value of the z component to initialize with.
		/// </param>
		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}
	
	#region Vector4
	
	/// <summary>
	/// Four-component counterpart of Vector3 with the same mutable fields and a fresh instance from
	/// Zero().
	/// </summary>
	public class Vector4
	{
		protected float mX;
		protected float mY;
		protected float mZ;
		protected float mW;

		public float X
		{
			get { return mX; }
			set { mX = value; }
		}
		
		public float Y
		{
			get { return mY; }
			set { mY = value; }
		}
		public float Z
		{
			get { return mZ; }
			set { mZ = value; }
		}
		
		public float W
		{
			get { return mW; }
			set { mW = value; }
		}
		
		/// <summary>
		/// Initializes a new instance of the Vector4 class.
		/// </summary>
		/// <param name='x'>
		/// Value of the x component to initialize with.
		/// </param>
		/// <param name='y'>
		/// Value of the y component to initialize with.
		/// </param>
		/// <param name='z'>
		/// Value of the z component to initialize with.
		/// </param>
		/// <param name='w'>
		/// Value of the w component to initialize with.
		/// </param>
		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public static Vector4 Zero()
		{
			return new Vector4(0, 0, 0, 0);
		}
	}
	
	#endregion
}
