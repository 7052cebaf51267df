/*
 * Holds a 3x3 matrix as nine floats stored row by row, with a matrix product and a product with a
 * column Vector3; both index m as row * 3 + column.
 */
using UnityEngine;

/// <summary>
/// Matrice 3x3 (balance des blancs dans l'espace XYZ)
/// </summary>
public class Matrix3x3
{
	public float[] m = new float[9];	// ligne par ligne

	public Matrix3x3(float m00, float m01, float m02,
	                 float m10, float m11, float m12,
	                 float m20, float m21, float m22)
	{
		m[0] = m00; m[1] = m01; m[2] = m02;
		m[3] = m10; m[4] = m11; m[5] = m12;
		m[6] = m20; m[7] = m21; m[8] = m22;
	}

	public static Matrix3x3 operator *(Matrix3x3 a, Matrix3x3 b)
	{
		float[] r = new float[9];
		// Each r[i * 3 + j] is row i of a dotted with column j of b, so multiplying a vector by a
		// * b applies b first.
		for (int i = 0; i < 3; i++)
			for (int j = 0; j < 3; j++)
				r[i * 3 + j] = a.m[i * 3] * b.m[j] + a.m[i * 3 + 1] * b.m[3 + j] + a.m[i * 3 + 2] * b.m[6 + j];
		return new Matrix3x3(r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8]);
	}

	public Vector3 MultiplyVector(Vector3 v)
	{
		return new Vector3(m[0] * v.x + m[1] * v.y + m[2] * v.z,
		                   m[3] * v.x + m[4] * v.y + m[5] * v.z,
		                   m[6] * v.x + m[7] * v.y + m[8] * v.z);
	}
}
