namespace GalviRen.Core.Math
{
	/// <summary>
	/// Represents the seven standard view rotations.
	/// </summary>
	public class StandardOrientations
	{
		#region Private fields

		/// <summary>
		/// Angle for isometric view.
		/// </summary>
		private const float ISOMETRIC_ANGLE_Y = 0.6154797f;
		/// <summary>
		/// Pi constant for floating-point numbers.
		/// </summary>
		private const float PI = 3.14159f;
		/// <summary>
		/// Half of Pi for floating-point numbers.
		/// </summary>
		private const float PI_OVER_TWO = PI / 2;
		/// <summary>
		/// One fourth of Pi for floating-point numbers.
		/// </summary>
		private const float PI_OVER_FOUR = PI / 4f;
		/// <summary>
		/// The current rotation.
		/// </summary>
		private ViewRotation mCurrentRotation;
		/// <summary>
		/// The next rotation.
		/// </summary>
		private ViewRotation mNextRotation;

		#endregion

		#region Constructor methods

		/// <summary>
		/// Default constructor.
		/// </summary>
		public StandardOrientations()
		{
			// Only the current rotation is set here; the next rotation keeps its default enum
			// value.
			mCurrentRotation = ViewRotation.NONE;
		}

		/// <summary>
		/// Retrieve the current rendering rotation
		/// </summary>
		public ViewRotation CurrentRotation
		{
			get
			{
				return mCurrentRotation;
			}
		}

		#endregion

		#region Rotation methods

		/// <summary>
		/// Gets the current transform.
		/// </summary>
		/// <returns>The current transform.</returns>
		public Transform GetCurrentTransform()
		{
			// Each call returns the view for the requested rotation and advances to the next in
			// the cycle ISO, TOP, BOTTOM, FRONT, RIGHT, BACK, LEFT, then ISO again.
			switch (mNextRotation)
			{
				case ViewRotation.ISO:
					mNextRotation = ViewRotation.TOP;
					return OrientIsometric();
				case ViewRotation.TOP:
					mNextRotation = ViewRotation.BOTTOM;
					return OrientTop();
				case ViewRotation.BOTTOM:
					mNextRotation = ViewRotation.FRONT;
					return OrientBottom();
				case ViewRotation.FRONT:
					mNextRotation = ViewRotation.RIGHT;
					return OrientFront();
				case ViewRotation.RIGHT:
					mNextRotation = ViewRotation.BACK;
					return OrientRight();
				case ViewRotation.BACK:
					mNextRotation = ViewRotation.LEFT;
					return OrientBack();
				case ViewRotation.LEFT:
					mNextRotation = ViewRotation.ISO;
					return OrientLeft();
				// Any other value, including NONE, returns null and leaves the cycle where it is,
				// so callers must handle null.
				default:
					return null;
			}
		}

		/// <summary>
		/// Configures the rendering rotation to the right viewpoint
		/// </summary>
		public Transform OrientRight()
		{
			// Each Orient method records its view as current and builds a new matrix from
			// identity, so earlier rotations are never carried over.
			mCurrentRotation = ViewRotation.RIGHT;

			Transform transform = Transform.Identity();
			// A zero angle leaves the matrix unchanged; it is kept so every view applies x then y.
			transform = Transform.RotateScreenX(transform, 0); // apply x then y (screen space)
			transform = Transform.RotateScreenY(transform, -Math3D.PI_F / 2);
			return transform;
		}

		/// <summary>
		/// Configures the rendering rotation to the bottom viewpoint
		/// </summary>
		public Transform OrientBottom()
		{
			mCurrentRotation = ViewRotation.BOTTOM;

			Transform transform = Transform.Identity();
			transform = Transform.RotateScreenX(transform, -Math3D.PI_F / 2); // apply x then y (screen space)
			transform = Transform.RotateScreenY(transform, 0);
			return transform;
		}

		/// <summary>
		/// Configures the rendering rotation to the back viewpoint
		/// </summary>
		public Transform OrientBack()
		{
			mCurrentRotation = ViewRotation.BACK;

			Transform transform = Transform.Identity();
			transform = Transform.RotateScreenX(transform, 0);
			transform = Transform.RotateScreenY(transform, Math3D.PI_F); // apply x then y (screen space)
			return transform;
		}

		/// <summary>
		/// Configures the rendering rotation to the isometric viewpoint
		/// </summary>
		public Transform OrientIsometric()
		{
			mCurrentRotation = ViewRotation.ISO;

			Transform transform = Transform.Identity();
			// Unlike the other views, y is applied before x here: a 45 degree turn, then tilting
			// by ISOMETRIC_ANGLE_Y about the x axis it now has.
			transform = Transform.RotateScreenY(transform, PI_OVER_FOUR);
			transform = Transform.RotateScreenX(transform, ISOMETRIC_ANGLE_Y);
			return transform;
		}

		/// <summary>
		/// Configures the rendering rotation to the front viewpoint
		/// </summary>
		public Transform OrientFront()
		{
			mCurrentRotation = ViewRotation.FRONT;

			Transform transform = Transform.Identity();
			transform = Transform.RotateScreenX(transform, 0);
			transform = Transform.RotateScreenY(transform, 0);
			// Both angles are zero, so the front view is the identity.
			return transform;
		}

		/// <summary>
		/// Configures the rendering rotation to the left viewpoint
		/// </summary>
		public Transform OrientLeft()
		{
			mCurrentRotation = ViewRotation.LEFT;

			Transform transform = Transform.Identity();
			transform = Transform.RotateScreenX(transform, 0);
			transform = Transform.RotateScreenY(transform, Math3D.PI_F / 2); // apply x then y (screen space)
			return transform;
		}

		/// <summary>
		/// Configures the rendering rotation to the top viewpoint
		/// </summary>
		public Transform OrientTop()
		{
			mCurrentRotation = ViewRotation.TOP;

			Transform transform = Transform.Identity();
			transform = Transform.RotateScreenX(transform, Math3D.PI_F / 2); // apply x first then y (screen space)
			transform = Transform.RotateScreenY(transform, 0);
			return transform;
		}

		/// <summary>
		/// Configures the next rotation.
		/// </summary>
		/// <param name="viewRotation">The view rotation.</param>
		public void SetNextRotation(ViewRotation viewRotation)
		{
			// Takes effect on the next GetCurrentTransform call; the current rotation changes only
			// then.
			mNextRotation = viewRotation;
		}

		#endregion
	}
}
