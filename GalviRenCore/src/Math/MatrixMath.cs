/*
 * Operates on OpenTK Matrix4 values for Transform: it rotates about a matrix's own first or second
 * column axis, and it flattens a matrix into sixteen floats.
 */
using OpenTK;

namespace GalviRen.Core.Math
{
	public class MatrixMath
	{
		public static void RotateScreenX(ref Matrix4 mat, float angle)
		{
			// The axis is the xyz part of the matrix's first column, and the product rot times mat
			// is written back into mat.
			OpenTK.Vector3 xScreenAxis = mat.Column0.Xyz;
			Matrix4 rot = Matrix4.CreateFromAxisAngle(xScreenAxis, angle);
			Matrix4.Mult(ref rot, ref mat, out mat);
		}

		public static void RotateScreenY(ref Matrix4 mat, float angle) 
		{
			OpenTK.Vector3 yScreenAxis = mat.Column1.Xyz;
			Matrix4 rot = Matrix4.CreateFromAxisAngle(yScreenAxis, angle);
			Matrix4.Mult(ref rot, ref mat, out mat);
		}

		public static float[] ToArray(ref Matrix4 mat)
		{
			// Row-major order: M11 through M14 come first, M41 through M44 last.
			return new[] 
			{
				mat.M11, mat.M12, mat.M13, mat.M14,
				mat.M21, mat.M22, mat.M23, mat.M24,
				mat.M31, mat.M32, mat.M33, mat.M34,
				mat.M41, mat.M42, mat.M43, mat.M44
			};
		}
	}
}
