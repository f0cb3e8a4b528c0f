using System;

namespace GalviRen.Core.Math
{
	public static class Math3D
	{
		public const float PI_F = (float)System.Math.PI;

		/// <summary>
		/// Writes the unit normal of the triangle v1, v2, v3 into destination at destinationIndex;
		/// each source index points at an x, y, z triple.
		/// </summary>
		public static void ComputeNormal(float[] destination, int destinationIndex,
			float[] vertex1Source, int vertex1SourceIndex,
			float[] vertex2Source, int vertex2SourceIndex,
			float[] vertex3Source, int vertex3SourceIndex,
			float[] vertexTemp, int vertexTempIndex)
		{
			// The normals calculation is done mathematically with the ordered
			// vertices. This is how to define the "top" of the object (and consequently
			// the face culling and lighting).
			
			float vertex1X = vertex1Source[vertex1SourceIndex];
			float vertex1Y = vertex1Source[vertex1SourceIndex + 1];
			float vertex1Z = vertex1Source[vertex1SourceIndex + 2];

			// compute v1v2
			float v1v2X = vertex2Source[vertex2SourceIndex] - vertex1X;
			float v1v2Y = vertex2Source[vertex2SourceIndex + 1] - vertex1Y;
			float v1v2Z = vertex2Source[vertex2SourceIndex + 2] - vertex1Z;
			
			// compute v1v3
			float v1v3X = vertex3Source[vertex3SourceIndex] - vertex1X;
			float v1v3Y = vertex3Source[vertex3SourceIndex + 1] - vertex1Y;
			float v1v3Z = vertex3Source[vertex3SourceIndex + 2] - vertex1Z;
			
			// compute the cross product v1v2 X v1v3
			float crossX = (v1v2Y * v1v3Z) - (v1v2Z * v1v3Y);
			float crossY = (v1v2Z * v1v3X) - (v1v2X * v1v3Z);
			float crossZ = (v1v2X * v1v3Y) - (v1v2Y * v1v3X);
			
			// A degenerate triangle gives length 0, and the division below then yields NaN
			// components.
			float length = (float)System.Math.Sqrt((crossX*crossX) + (crossY*crossY) + (crossZ*crossZ));
			
			// modify the destination array with normalized cross products
			destination[destinationIndex] = (crossX / length);
			destination[destinationIndex + 1] = (crossY / length);
			destination[destinationIndex + 2] = (crossZ / length);
		}
		
		/// <summary>
		/// Midpoint per axis, e.g. min (0,2,-4) and max (4,6,0) give (2,4,-2).
		/// </summary>
		public static float[] GetCenterOfBoundingBox(float[] min, int minIndex, float[] max, int maxIndex)
		{
			return new[]
			{
				min[minIndex] + (max[maxIndex] - min[minIndex]) / 2, 
				min[minIndex + 1] + (max[maxIndex + 1] - min[minIndex + 1]) / 2, 
				min[minIndex + 2] + (max[maxIndex + 2] - min[minIndex + 2]) / 2
			};
		}
	}
}
