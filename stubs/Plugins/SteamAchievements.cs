// Stand-in for the desktop game client's achievements API (third-party), not the real client.
using System.Collections.Generic;
using UnityEngine;

public static class SteamAchievements
{
	public static List<string> unlocked = new List<string>();
	public static int stored;

	public static bool SetAchievement(string name)
	{
		if (!unlocked.Contains(name))
			unlocked.Add(name);
		Runtime.Print("Achievement unlocked: " + name);
		return true;
	}

	public static bool StoreStats()
	{
		stored = unlocked.Count;
		return true;
	}
}
