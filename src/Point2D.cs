using System;
using UnityEngine;

/// <summary>
/// Point du contour d'une forme, en pixels de l'image
/// </summary>
[Serializable]
public struct Point2D
{
	public float x;
	public float y;

	public Point2D(float _x, float _y)
	{
		x = _x;
		y = _y;
	}

	public Point2D(int _x, int _y)
	{
		x = _x;
		y = _y;
	}

	public Point2D(Vector2 v)
	{
		x = v.x;
		y = v.y;
	}

	public static implicit operator Vector2(Point2D p)
	{
		return new Vector2(p.x, p.y);
	}

	private static float Cross(Point2D o, Point2D a, Point2D b)
	{
		return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
	}

	/// <summary>
	/// Le point est-il dans le triangle ABC (bords compris), quel que soit son sens
	/// </summary>
	public bool PointInTriangle(Point2D A, Point2D B, Point2D C)
	{
		float d1 = Cross(A, B, this);
		float d2 = Cross(B, C, this);
		float d3 = Cross(C, A, this);
		bool neg = d1 < 0 || d2 < 0 || d3 < 0;
		bool pos = d1 > 0 || d2 > 0 || d3 > 0;
		return !(neg && pos);
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}
