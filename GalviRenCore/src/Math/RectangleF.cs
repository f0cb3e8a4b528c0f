/*
 * A mutable rectangle stored as left, top, right and bottom edges. X, Y, Width and Height are
 * derived from those edges on each read.
 */
namespace GalviRen.Core.Math
{
	class RectangleF
	{
		private float mLeft;
		public float Left
		{
			get { return mLeft; }
			set { mLeft = value; }
		}

		private float mRight;
		public float Right 
		{
			get { return mRight; }
			set { mRight = value; }
		}
		
		private float mTop;
		public float Top
		{
			get { return mTop; }
			set { mTop = value; }
		}

		private float mBottom;
		public float Bottom
		{
			get { return mBottom; }
			set { mBottom = value; }
		}

		public float X { get { return mLeft; } }

		public float Y { get { return mTop; } }

		/// <summary>
		/// Right minus left, so the result is negative when right is smaller; for example, left 2
		/// and right 5 give 3.
		/// </summary>
		public float Width { get { return mRight - mLeft; } }

		public float Height { get { return Bottom - Top; } }
		
		/// <summary>
		/// The parameter order is left, top, right, bottom, which differs from the field order.
		/// </summary>
		public RectangleF(float left, float top, float right, float bottom)
		{
			mLeft = left;
			mRight = right;
			mTop = top;
			mBottom = bottom;
		}
	}
}
