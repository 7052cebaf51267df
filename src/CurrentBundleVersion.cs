using System.IO;

/// <summary>
/// Version du jeu affichée dans les crédits et envoyée aux statistiques
/// </summary>
public static class CurrentBundleVersion
{
	public static string version = "1.0.0";
	public static string compileTime = File.GetLastWriteTime(typeof(CurrentBundleVersion).Assembly.Location).ToString("yyyy-MM-dd HH:mm");
}
