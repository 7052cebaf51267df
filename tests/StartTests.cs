/*
 * Checks that the first start creates one account on the session's server and reaches the main
 * menu, and that a new start on the same folder reuses that account. Diamonds, season progress and
 * a player score saved in PlayerPrefs must come back, even when saved under a culture with a
 * decimal comma. A second test edits the saved string so its check fails and expects the unlocks
 * to be lost.
 */
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Start, log in on the game server, main menu, credits; progress saved in PlayerPrefs comes back on the next start.
public class StartTests
{
	/// <summary>
	/// The number of accounts is the number of top-level entries in users.json.
	/// </summary>
	static int Accounts(GameSession g) => JsonNode.Parse(File.ReadAllText(Path.Combine(g.ServerData, "users.json"))).AsObject().Count;

	[Fact]
	public void StartLogsInThenReusesTheAccountAndReloadsProgress()
	{
		using GameSession g = new GameSession();
		g.Start();
		g.Until(() => AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED && GoogleCloudInterface.working == 0);
		Assert.IsType<StateMainMenu>(g.State);
		Assert.Equal(1, Accounts(g));
		Assert.Contains("STATE: StateCredits", g.Run("click OnClickCredits"));
		Assert.Contains("STATE: StateMainMenu", g.Run("click OnClickClose"));

		GameFlowService.instance.AddDiamonds(40, "test");
		GameFlowService.instance.SetProgress(2, 1);
		GameFlowService.instance.SetPlayerScore(PLAYER_TYPE.STICKMAN, 0.25f);
		// on a device whose numbers take a decimal comma
		CultureInfo culture = CultureInfo.CurrentCulture;
		// fr-FR formats 0.25 as 0,25. The save and the restart run in that culture, and finally
		// restores the previous culture even on failure.
		CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
		try
		{
			GameFlowService.instance.Save(true);

			g.Start();
			g.Until(() => AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED && GoogleCloudInterface.working == 0);
		}
		finally { CultureInfo.CurrentCulture = culture; }
		Assert.Equal(1, Accounts(g));
		Assert.Equal(40, GameFlowService.instance.GetDiamonds());
		Assert.Equal(2, GameFlowService.instance.GetUnlockedSeason());
		// The score reads back as 0.25, not as 25 or 0.
		Assert.Equal(0.25f, GameFlowService.instance.GetPlayerScore(PLAYER_TYPE.STICKMAN));
	}

	[Fact]
	public void SaveWhoseCheckDoesNotMatchLosesItsUnlocks()
	{
		using GameSession g = new GameSession();
		g.Start();
		GameFlowService.instance.AddDiamonds(40, "test");
		GameFlowService.instance.Save(true);
		// Only the diamond count in the save string is changed, and its check is left as it was.
		PlayerPrefs.SetString("save", PlayerPrefs.GetString("save").Replace("diamonds:40", "diamonds:4000"));

		g.Start();
		// The save fails its check and is discarded, so the diamonds fall back to 1 instead of 40
		// or 4000.
		Assert.Equal(1, GameFlowService.instance.GetDiamonds());
	}
}
