/*
 * A mutable wrapper around an OpenTK Matrix4. Each static method writes into a given destination,
 * or into a new instance when it is null, and returns it so calls can be chained. GetValues and
 * ApplyValues flatten and restore the sixteen entries in the same row-major order, so they
 * round-trip.
 */
using OpenTK;

namespace GalviRen.Core.Math
{
	public class Transform
	{
		private Matrix4 mMatrix;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Transform()
		{
			// new Matrix4() is all zeros, not identity; use Identity() to get a neutral transform.
			mMatrix = new Matrix4();
		}

		public static Transform Identity(Transform destination = null)
		{
			destination = destination ?? new Transform();
			destination.mMatrix = Matrix4.Identity;
			return destination;
		}

		public static Transform Apply(Transform destination, Transform values)
		{
			destination = destination ?? new Transform();
			// Matrix4 is a struct, so the values are copied; later changes to values do not affect
			// destination.
			destination.mMatrix = values.mMatrix;
			return destination;
		}

		public static Transform ApplyValues(Transform destination, float[] values)
		{
			destination = destination ?? new Transform();
			// Needs at least sixteen entries; a shorter array throws IndexOutOfRangeException.
			destination.mMatrix = new Matrix4(
				values[0], values[1], values[2], values[3],
				values[4], values[5], values[6], values[7],
				values[8], values[9], values[10], values[11],
				values[12], values[13], values[14], values[15]);
			return destination;
		}

		public static Transform ToTransform(float[] transform)
		{
			var result = Identity();
			ApplyValues(result, transform);
			return result;
		}

		public static Transform Multiply(Transform destination, Transform left, Transform right)
		{
			destination = destination ?? Identity(new Transform());
			Matrix4.Mult(ref left.mMatrix, ref right.mMatrix, out destination.mMatrix);
			return destination;
		}

		public static Transform Translate(Transform destination, float x, float y, float z)
		{
			destination = destination ?? Identity(new Transform());
			Matrix4 translate = Matrix4.CreateTranslation(x, y, z);
			// Premultiplies the translation onto the existing matrix, so a non-null destination
			// keeps its prior transform; with null, (0, 0, -1.2) gives identity offset by that
			// amount.
			Matrix4.Mult(ref translate, ref destination.mMatrix, out destination.mMatrix);
			return destination;
		}

		public static Transform Scale(Transform destination, float factor)
		{
			destination = destination ?? Identity(new Transform());
			// Replaces the matrix outright rather than combining, so any prior content of
			// destination is lost.
			destination.mMatrix = Matrix4.Scale(factor);
			return destination;
		}

		public static Transform RotateScreenX(Transform destination, float angle)
		{
			destination = destination ?? Identity(new Transform());
			MatrixMath.RotateScreenX(ref destination.mMatrix, angle);
			return destination;
		}

		public static Transform RotateScreenY(Transform destination, float angle)
		{
			destination = destination ?? Identity(new Transform());
			MatrixMath.RotateScreenY(ref destination.mMatrix, angle);
			return destination;
		}

		public Matrix4 GetNative()
		{
			// Returns a copy, since Matrix4 is a struct.
			return mMatrix;
		}

		public float[] GetValues()
		{
			return new float[] 
			{
				mMatrix.M11, mMatrix.M12, mMatrix.M13, mMatrix.M14,
				mMatrix.M21, mMatrix.M22, mMatrix.M23, mMatrix.M24,
				mMatrix.M31, mMatrix.M32, mMatrix.M33, mMatrix.M34,
				mMatrix.M41, mMatrix.M42, mMatrix.M43, mMatrix.M44
			};
		}
	}
}
