using UnityEngine;

/// <summary>
/// Densité de l'écran pour ajuster la taille des textes
/// </summary>
public static class DisplayMetricsUtil
{
	// Densité de référence d'un écran Android "mdpi"
	private const float BASE_DPI = 160f;

	public static float GetResolutionCoef()
	{
		if (Screen.dpi <= 0f)
			return 1f;
		return Screen.dpi / BASE_DPI;
	}
}
