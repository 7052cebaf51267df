/*
 * Holds helpers that build a level and bring it to the publish payment dialog, which the other
 * test classes use too, and two tests of the publish flow against the session's local server. A
 * publish goes through editing, the publish screen, a test play that must be won, a confirmation
 * and a payment in diamonds. Results are checked in the server's levels.json, in the files fetched
 * back over HTTP and in the locally saved list.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Publish a level to the game's server after a won test play, paid with diamonds, then share it.
public class PublishTests
{
	/// <summary>A level built as the user does, in ESCAPE mode (a test play can be won without collisions).</summary>
	internal static PW_Level Build(GameSession g, string name) => BuildTests.BuildLevel(g, name, null, "click OnModeLeave");

	/// <summary>From my levels: edit the level, open the publish screen and win the test play it asks for first.</summary>
	internal static void ToPublish(GameSession g, PW_Level level)
	{
		// Opens the editor on the level's 1-based cell, then the publish screen.
		g.Run("press Button_Edit " + (Data.instance.LoadListLevels(LIST_LEVEL_TYPE.LOCAL).FindLevelIndex(level._id) + 1) + "\nidle\nclick OnClickPublish");
		Assert.IsType<StateBuildPublish>(g.State);
		// On the publish screen OnClickPublish first starts the required test play, and the
		// Horizontal+ input wins it.
		Assert.Contains("STATE: StatePlayLevel", g.Run("click OnClickPublish\nkey Horizontal+ 120"));
		// The publish button is shown once the game is back on the publish screen after the won
		// run.
		g.Until(() => g.State is StateBuildPublish p && p.button_publish.activeSelf);
		Assert.True(level.runs > 0);
		// Publishing and confirming opens the diamond unlock dialog; the caller answers it with
		// BuyDialog_OK.
		g.Run("click OnClickPublish\nclick OnClickPublishYES");
		Assert.True(GameFlowService.instance.unlock_dialog.activeSelf);
	}

	/// <summary>
	/// The level's entry in the server's levels.json, or null when the file does not exist yet or
	/// lacks the id.
	/// </summary>
	static JsonNode OnServer(GameSession g, string id) => File.Exists(Path.Combine(g.ServerData, "levels.json")) ? JsonNode.Parse(File.ReadAllText(Path.Combine(g.ServerData, "levels.json")))[id] : null;

	static byte[] Get(GameSession g, JsonNode url)
	{
		using HttpClient http = new HttpClient();
		MemoryStream m = new MemoryStream();
		// Fetches a path relative to the session's server URL, fails on a non-success status, and
		// returns the body bytes.
		http.Send(new HttpRequestMessage(HttpMethod.Get, g.Url + "/" + url)).EnsureSuccessStatusCode().Content.ReadAsStream().CopyTo(m);
		return m.ToArray();
	}

	/// <summary>
	/// The status read from the LOCAL list file on disk.
	/// </summary>
	static PW_Level.STATUS Saved(string id) => PW_ListLevels.LoadFile(LIST_LEVEL_TYPE.LOCAL).FindLevel(id).status;

	[Fact]
	public void PublishAfterAWonTestPlayPaysSendsTheFilesAndShares()
	{
		using GameSession g = new GameSession();
		g.Start();
		PW_Level level = Build(g, "Hills");
		// Exactly the publish price is added, so the deduction can be checked.
		GameFlowService.instance.AddDiamonds(FirebaseInterface.publish_price, "test");
		int diamonds = GameFlowService.instance.GetDiamonds();
		ToPublish(g, level);
		string output = g.Run("click BuyDialog_OK\nidle");
		g.Until(() => g.State is StateListLevelsLocal);

		Assert.Equal(diamonds - FirebaseInterface.publish_price, GameFlowService.instance.GetDiamonds());
		// A paid publish leaves the level UNTESTED, both locally and on the server.
		Assert.Equal(PW_Level.STATUS.UNTESTED, Saved(level._id));
		JsonNode s = OnServer(g, level._id);
		Assert.Equal("UNTESTED", (string)s["status"]);
		Assert.Equal("Hills", (string)s["name"]);
		// Each uploaded file is byte-equal to the local one: page data, thumbnail and page
		// background.
		Assert.Equal(File.ReadAllBytes(Path.Combine(g.Data, "LOCAL", level._id + "_0.dat")), Get(g, s["pages"][0]["dataUrl"]));
		Assert.Equal(File.ReadAllBytes(Path.Combine(g.Data, "LOCAL", level._id + "s.png")), Get(g, s["thumb_url"]));
		Assert.Equal(File.ReadAllBytes(Path.Combine(g.Data, "LOCAL", level._id + "_0.png")), Get(g, s["pages"][0]["backgroundUrl"]));
		Assert.Contains("/" + level._id + "/Alice", output.Split('\n').First(l => l.StartsWith("Invite ")));
		Assert.Contains("CrewPanel_Status/Text] IN REVIEW...", g.Run("screen"));

		// another player finds it among the levels to rate
		g.Start(Path.Combine(Path.GetDirectoryName(g.Data), "other"));
		GameFlowService.instance.SetProgress(3, 1);
		g.Run("click OnClickPlay\nclick OnClickPlayCatalog\nclick OnClickUnrated\nidle");
		Assert.IsType<StateUnratedLevel>(g.State);
		Assert.Contains("Hills", g.Run("screen"));
	}

	[Fact]
	public void PublishWithoutDiamondsOrWithoutServerLeavesTheLevelLocal()
	{
		using GameSession g = new GameSession();
		g.Start();
		PW_Level level = Build(g, "Dunes");
		ToPublish(g, level);
		// With no diamonds, BuyDialog_OK opens the purchase dialog, nothing is uploaded and the
		// level stays LOCAL.
		g.Run("click BuyDialog_OK\nidle");
		Assert.True(IAPInterface.instance.gameObject_PurchaseDialog.activeSelf);
		Assert.Null(OnServer(g, level._id));
		Assert.Equal(PW_Level.STATUS.LOCAL, Saved(level._id));

		GameFlowService.instance.AddDiamonds(FirebaseInterface.publish_price, "test");
		// A server address at which the test expects no answer, so the publish ends in
		// PUBLISH_FAILED and nothing changes.
		GoogleCloudInterface.instance.serverUrl = "http://127.0.0.1:9";
		g.Run("click OnClickPublish\nclick OnClickPublishYES\nclick BuyDialog_OK\nidle");
		Assert.Equal(StateBuildPublish.State.PUBLISH_FAILED, ((StateBuildPublish)g.State).uploadingLevel);
		Assert.Equal(PW_Level.STATUS.LOCAL, Saved(level._id));
		Assert.Null(OnServer(g, level._id));
	}
}
