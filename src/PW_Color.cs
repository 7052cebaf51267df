using System;
using UnityEngine;

/// <summary>
/// Couleur d'un pixel de la feuille : r, g, b (et a) avec leurs conversions HSV, HSL et CIE XYZ.
/// Chaque propriété convertie lit r, g, b et réécrit r, g, b quand on l'affecte.
/// </summary>
[Serializable]
public class PW_Color
{
	// Seuils de détection réglés par les curseurs de StateBuildCompute
	public const float DEFAUTL_BLACK = 0.3f;
	public const float DEFAUTL_SAT = 0.3f;
	public static float precisionBlack = DEFAUTL_BLACK;			// v en dessous => noir
	public static float precisionSaturation = DEFAUTL_SAT;		// s au dessus => couleur

	public float r = 1f;
	public float g = 1f;
	public float b = 1f;
	public float a = 1f;

	// Teinte gardée quand la couleur est grise (la teinte n'y est pas définie)
	private float hue;

	public static PW_Color white
	{
		get { return new PW_Color(); }
	}

	public PW_Color()
	{
	}

	public PW_Color(Color c)
	{
		Set(c);
	}

	public PW_Color(Color32 c)
	{
		r = c.r / 255f;
		g = c.g / 255f;
		b = c.b / 255f;
		a = c.a / 255f;
	}

	public PW_Color(PW_Color c)
	{
		r = c.r;
		g = c.g;
		b = c.b;
		a = c.a;
		hue = c.hue;
	}

	public void Set(Color c)
	{
		r = c.r;
		g = c.g;
		b = c.b;
		a = c.a;
	}

	public void SetWhite()
	{
		r = g = b = a = 1f;
	}

	public Color GetColor()
	{
		return new Color(r, g, b, a);
	}

	public string ToHex()
	{
		Color32 c = GetColor();
		return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
	}

	public override string ToString()
	{
		return ToHex();
	}

	#region HSV / HSL

	private float Hue(float max, float min)
	{
		float d = max - min;
		if (d <= 0f) return hue;
		float h;
		if (max == r) h = (g - b) / d;
		else if (max == g) h = 2f + (b - r) / d;
		else h = 4f + (r - g) / d;
		h /= 6f;
		if (h < 0f) h += 1f;
		hue = h;
		return h;
	}

	// Couleur pure de teinte h (0..1) dans r, g, b
	private void SetHue(float h, float chroma, float m)
	{
		hue = h;
		float h6 = (h - Mathf.Floor(h)) * 6f;
		float x = chroma * (1f - Mathf.Abs(h6 % 2f - 1f));
		float rr = 0, gg = 0, bb = 0;
		if (h6 < 1f) { rr = chroma; gg = x; }
		else if (h6 < 2f) { rr = x; gg = chroma; }
		else if (h6 < 3f) { gg = chroma; bb = x; }
		else if (h6 < 4f) { gg = x; bb = chroma; }
		else if (h6 < 5f) { rr = x; bb = chroma; }
		else { rr = chroma; bb = x; }
		r = rr + m;
		g = gg + m;
		b = bb + m;
	}

	private void GetHSV(out float hh, out float ss, out float vv)
	{
		float max = Mathf.Max(r, Mathf.Max(g, b));
		float min = Mathf.Min(r, Mathf.Min(g, b));
		hh = Hue(max, min);
		vv = max;
		ss = max <= 0f ? 0f : (max - min) / max;
	}

	private void SetHSV(float hh, float ss, float vv)
	{
		SetHue(hh, vv * ss, vv - vv * ss);
	}

	private void GetHSL(out float hh, out float ss, out float ll)
	{
		float max = Mathf.Max(r, Mathf.Max(g, b));
		float min = Mathf.Min(r, Mathf.Min(g, b));
		hh = Hue(max, min);
		ll = (max + min) / 2f;
		float k = 1f - Mathf.Abs(2f * ll - 1f);
		ss = k <= 0f ? 0f : (max - min) / k;
	}

	private void SetHSL(float hh, float ss, float ll)
	{
		float chroma = (1f - Mathf.Abs(2f * ll - 1f)) * ss;
		SetHue(hh, chroma, ll - chroma / 2f);
	}

	public float h
	{
		get { float hh, ss, vv; GetHSV(out hh, out ss, out vv); return hh; }
		set { float hh, ss, vv; GetHSV(out hh, out ss, out vv); SetHSV(value, ss, vv); }
	}

	public float s
	{
		get { float hh, ss, vv; GetHSV(out hh, out ss, out vv); return ss; }
		set { float hh, ss, vv; GetHSV(out hh, out ss, out vv); SetHSV(hh, value, vv); }
	}

	public float v
	{
		get { return Mathf.Max(r, Mathf.Max(g, b)); }
		set { float hh, ss, vv; GetHSV(out hh, out ss, out vv); SetHSV(hh, ss, value); }
	}

	public float H
	{
		get { return h; }
		set { float hh, ss, ll; GetHSL(out hh, out ss, out ll); SetHSL(value, ss, ll); }
	}

	public float S
	{
		get { float hh, ss, ll; GetHSL(out hh, out ss, out ll); return ss; }
		set { float hh, ss, ll; GetHSL(out hh, out ss, out ll); SetHSL(hh, value, ll); }
	}

	public float L
	{
		get { float hh, ss, ll; GetHSL(out hh, out ss, out ll); return ll; }
		set { float hh, ss, ll; GetHSL(out hh, out ss, out ll); SetHSL(hh, ss, value); }
	}

	#endregion

	#region CIE XYZ (sRGB, D65)

	private static float ToLinear(float c)
	{
		return c <= 0.04045f ? c / 12.92f : Mathf.Pow((c + 0.055f) / 1.055f, 2.4f);
	}

	private static float FromLinear(float c)
	{
		return c <= 0.0031308f ? c * 12.92f : 1.055f * Mathf.Pow(c, 1f / 2.4f) - 0.055f;
	}

	private Vector3 GetXYZ()
	{
		float lr = ToLinear(r), lg = ToLinear(g), lb = ToLinear(b);
		return new Vector3(0.4124f * lr + 0.3576f * lg + 0.1805f * lb,
		                   0.2126f * lr + 0.7152f * lg + 0.0722f * lb,
		                   0.0193f * lr + 0.1192f * lg + 0.9505f * lb);
	}

	private void SetXYZ(Vector3 c)
	{
		r = FromLinear(3.2406f * c.x - 1.5372f * c.y - 0.4986f * c.z);
		g = FromLinear(-0.9689f * c.x + 1.8758f * c.y + 0.0415f * c.z);
		b = FromLinear(0.0557f * c.x - 0.2040f * c.y + 1.0570f * c.z);
	}

	public float X
	{
		get { return GetXYZ().x; }
		set { Vector3 c = GetXYZ(); c.x = value; SetXYZ(c); }
	}

	public float Y
	{
		get { return GetXYZ().y; }
		set { Vector3 c = GetXYZ(); c.y = value; SetXYZ(c); }
	}

	public float Z
	{
		get { return GetXYZ().z; }
		set { Vector3 c = GetXYZ(); c.z = value; SetXYZ(c); }
	}

	#endregion

	#region Classification

	// Famille de teinte d'une couleur saturée : BLUE, RED, GREEN ou INVALID (jaune, orange, violet...)
	private static PW_Shape.SHAPE_TYPE HueType(float hh)
	{
		float deg = hh * 360f;
		if (deg < 25f || deg >= 335f) return PW_Shape.SHAPE_TYPE.RED;
		if (deg >= 70f && deg < 165f) return PW_Shape.SHAPE_TYPE.GREEN;
		if (deg >= 165f && deg < 285f) return PW_Shape.SHAPE_TYPE.BLUE;
		return PW_Shape.SHAPE_TYPE.INVALID;
	}

	/// <summary>
	/// Type de forme du pixel : BLACK si sombre, BLUE/RED/GREEN si saturé, INVALID pour le papier et le reste
	/// </summary>
	public PW_Shape.SHAPE_TYPE GetShapeColor()
	{
		float hh, ss, vv;
		GetHSV(out hh, out ss, out vv);
		if (vv < precisionBlack) return PW_Shape.SHAPE_TYPE.BLACK;
		if (ss > precisionSaturation) return HueType(hh);
		return PW_Shape.SHAPE_TYPE.INVALID;
	}

	/// <summary>
	/// Le pixel peut-il rejoindre une forme du type donné ? precision > 1 élargit les seuils
	/// </summary>
	public bool IsColor(PW_Shape.SHAPE_TYPE type, float precision)
	{
		float hh, ss, vv;
		GetHSV(out hh, out ss, out vv);
		if (type == PW_Shape.SHAPE_TYPE.BLACK) return vv < precisionBlack * precision;
		return vv >= precisionBlack && ss > precisionSaturation / precision && HueType(hh) == type;
	}

	/// <summary>
	/// Couleurs proches (même teinte, saturation et luminosité à peu près)
	/// </summary>
	public bool IsClose(PW_Color c)
	{
		float h1, s1, v1, h2, s2, v2;
		GetHSV(out h1, out s1, out v1);
		c.GetHSV(out h2, out s2, out v2);
		float dh = Mathf.Abs(h1 - h2);
		dh = Mathf.Min(dh, 1f - dh) * Mathf.Min(s1, s2);
		return dh < 0.05f && Mathf.Abs(s1 - s2) < 0.15f && Mathf.Abs(v1 - v2) < 0.15f;
	}

	#endregion
}
