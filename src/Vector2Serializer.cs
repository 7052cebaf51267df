using System;

/// <summary>
/// Position 2D enregistrable avec le niveau
/// </summary>
[Serializable]
public struct Vector2Serializer
{
	public float x;
	public float y;

	public Vector2Serializer(float _x, float _y)
	{
		x = _x;
		y = _y;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}
