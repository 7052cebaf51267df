using System;
using UnityEngine;

/// <summary>
/// Point de l'espace portant une valeur
/// </summary>
[Serializable]
public class Point3D
{
	public float value;
	public Vector3 position;

	public Point3D(float _value, Vector3 _position)
	{
		value = _value;
		position = _position;
	}

	private static bool SameSide(Vector3 p, Vector3 q, Vector3 a, Vector3 b)
	{
		Vector3 c1 = Vector3.Cross(b - a, p - a);
		Vector3 c2 = Vector3.Cross(b - a, q - a);
		return Vector3.Dot(c1, c2) >= 0;
	}

	/// <summary>
	/// Le point est-il dans le triangle ABC (dans son plan, bords compris)
	/// </summary>
	public bool PointInTriangle(Point3D A, Point3D B, Point3D C)
	{
		Vector3 p = position, a = A.position, b = B.position, c = C.position;
		Vector3 n = Vector3.Cross(b - a, c - a);
		if (Mathf.Abs(Vector3.Dot(p - a, n)) > 1e-4f * n.magnitude) return false;
		return SameSide(p, a, b, c) && SameSide(p, b, a, c) && SameSide(p, c, a, b);
	}
}
