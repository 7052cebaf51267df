/*
 * Unlocks an achievement by numeric id on a lazily created shared instance: id 40 resolves to
 * ACH_TEAM_UP, 42 to FAN_OF_PW, any other to "ACH_" plus the number, and stats are stored only
 * when SteamAchievements accepts that name.
 */
using System;
using AssemblyCSharp;

/// <summary>
/// Succès du client de jeu de bureau
/// </summary>
public class SteamInterface
{
	public enum ACHIEVEMENT
	{
		FAN_OF_PW = 42,
		DISCOVER_NEW_CLOUD_LEVEL = 43
	}

	private static SteamInterface instance;
	public static SteamInterface Instance
	{
		get
		{
			if (instance == null)
				instance = new SteamInterface();
			return instance;
		}
	}

	public void UnlockAchievement(int id)
	{
		string name;
		if (Enum.IsDefined(typeof(eAchievements), id))
			name = ((eAchievements)id).ToString();
		else if (Enum.IsDefined(typeof(ACHIEVEMENT), id))
			name = ((ACHIEVEMENT)id).ToString();
		else
			name = "ACH_" + id;

		if (SteamAchievements.SetAchievement(name))
			SteamAchievements.StoreStats();
	}
}
