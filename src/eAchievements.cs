namespace AssemblyCSharp
{
	// Succès hors de la liste numérotée de StateVictory (0 à 39)
	public enum eAchievements
	{
		ACH_TEAM_UP = 40,
		ACH_THE_POWER_IS_YOURS = 41
	}
}
