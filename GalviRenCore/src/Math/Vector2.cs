namespace GalviRen.Core.Math
{
	/// <summary>
	/// Defines a two-component vector.
	/// </summary>
	public class Vector2
	{
		protected float mX;
		protected float mY;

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

		/// <summary>
		/// Initializes a new instance of the Vector2 class.
		/// </summary>
		/// <param name="x">The x value of the vector</param>
		/// <param name="y">The y value of the vector</param>
		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// Returns the absolute values of both components.
		/// </summary>
		public static Vector2 Abs(float x, float y)
		{
			if (x < 0)
				x *= -1;

			if (y < 0)
				y *= -1;

			return new Vector2(x, y);
		}

		public static Vector2 Zero()
		{
			return new Vector2(0, 0);
		}
	}
}
