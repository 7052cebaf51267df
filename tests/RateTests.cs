/*
 * Publishes levels from a second data folder that acts as another account, then plays them from
 * the unrated catalog on the first folder and votes. A difficulty vote moves a level to PUBLISHED
 * and into the matching cloud list. A refusal moves it to REJECTED, with a reason only when the
 * voter's account has the MODERATOR role on the server. The server's levels.json and users.json
 * are read, and edited, directly, and the author's folder is started again to see the reason.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Untested levels of another account are played and voted (a difficulty, or refused with a moderator's reason) on the game server.
public class RateTests
{
	/// <summary>Another device (its own data folder, so its own account, named Anna) builds levels from a drawing (escape mode, default start on the sheet) and publishes them; then this device starts again.</summary>
	public static PW_Level[] PublishAsAnother(GameSession g, params string[] names)
	{
		// The author folder is the test's data path with a suffix, so it keeps its own account
		// across restarts; the refusal test opens it again at the end.
		g.Start(g.Data + "-author");
		Game.instance.gameData.user.name = "Anna";
		// The renamed user is saved to the server, where voters read the author's name.
		Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUser());
		PW_Level[] levels = names.Select(name =>
		{
			PW_Level level = new PW_Level(LIST_LEVEL_TYPE.LOCAL) { name = name };
			// Processing runs directly on the session's drawing for that name, without the build
			// screens.
			PW_LevelProcessing p = new PW_LevelProcessing(level, null, g.Drawing(name));
			p.Start();
			g.Until(() =>
			{
				p.Compute();
				// Compute is called on each poll until DONE, waiting up to 20000. Moving from
				// PARSE_COLOR_DONE straight to COMPUTE_MESHES passes over the steps in between.
				if (p.step == PW_LevelProcessing.STEP.PARSE_COLOR_DONE) p.step = PW_LevelProcessing.STEP.COMPUTE_MESHES;
				return p.step == PW_LevelProcessing.STEP.DONE;
			}, 20000);
			level.GenerateThumb(true);
			Data.instance.AddNewLevel(level, LIST_LEVEL_TYPE.LOCAL);
			level.SaveAll();
			Game.instance.StartCoroutine(GoogleCloudInterface.instance.PublishLevel(level, true));
			// The wait ends when no server call is pending and the first page has its uploaded
			// data URL.
			g.Until(() => GoogleCloudInterface.working == 0 && !string.IsNullOrEmpty(level.GetFirstPage().dataUrl));
			// Set UNTESTED and saved locally, the status a paid publish leaves.
			level.status = PW_Level.STATUS.UNTESTED;
			level.SaveLevel();
			return level;
		}).ToArray();
		// Restarts on the test's own folder, so the caller acts as a different account.
		g.Start();
		return levels;
	}

	static JsonNode Server(GameSession g, string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(g.ServerData, file)));

	/// <summary>
	/// One field of a level on the server as text, or null when the level or the key is missing.
	/// </summary>
	static string Field(GameSession g, string id, string key) => Server(g, "levels.json")[id]?[key]?.ToString();

	static StateUnratedLevel Unrated(GameSession g) => Assert.IsType<StateUnratedLevel>(g.State);

	/// <summary>
	/// Reads StateUnratedLevel's private level field by reflection to know which level is on
	/// screen.
	/// </summary>
	static PW_Level Shown(GameSession g) => (PW_Level)typeof(StateUnratedLevel).GetField("level", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(g.State);

	[Fact]
	public void UntestedLevelOfAnotherIsPlayedVotedEasyThenListed()
	{
		using GameSession g = new GameSession();
		PW_Level level = PublishAsAnother(g, "Hill")[0];
		Assert.Equal("UNTESTED", Field(g, level._id, "status"));
		GameFlowService.instance.SetProgress(3, 1);

		g.Run("click OnClickPlay\nclick OnClickPlayCatalog\nclick OnClickUnrated\nidle");
		StateUnratedLevel unrated = Unrated(g);
		Assert.True(unrated.gameObject_dialogFirst.activeSelf);
		// With one untested level the counter reads 1, and the first dialog shows the title,
		// author and thumbnail.
		Assert.Equal("1 levels remaining", unrated.text_Remaining.text);
		Assert.Equal("Hill", unrated.text_Title.text);
		Assert.Equal("Anna", unrated.text_Author.text);
		Assert.NotNull(unrated.rawImage_levelThumb.texture);

		string played = g.Run("click OnClickFirstDialogOK\nclick OnClickPlay\nidle\nkey Horizontal+ 120");
		g.Until(() => g.State is StateUnratedLevel u && u.gameObject_dialogSelectDifficulty.activeSelf);
		Assert.Contains("STATE: StatePlayLevel", played);
		// The play is counted on the server before any vote.
		Assert.Equal("1", Field(g, level._id, "runs"));

		g.Run("click OnClickSetDifficultyEasy\nidle");
		Assert.Equal("PUBLISHED", Field(g, level._id, "status"));
		Assert.Equal("EASY", Field(g, level._id, "difficulty"));
		// After the vote no level is left to rate.
		Assert.True(unrated.gameObject_dialogNoLevelToTest.activeSelf);

		g.Run("click DialogNoLevelOK\nclick OnClickEasy\nidle");
		StateListLevelsCloud list = Assert.IsType<StateListLevelsCloud>(g.State);
		// The voted level appears in the EASY cloud list, in box 7.
		Assert.Equal("Hill", list.levelBox[7].transform.Find("mask/title").GetComponent<Text>().text);
	}

	[Fact]
	public void RefusalsAreVotedRejectedAndTheModeratorsReasonReachesTheAuthor()
	{
		using GameSession g = new GameSession();
		PW_Level[] levels = PublishAsAnother(g, "Cave", "Lake");
		GameFlowService.instance.SetProgress(3, 1);

		// A user refuses at once: the level is REJECTED without a reason.
		g.Run("click OnClickPlay\nclick OnClickPlayCatalog\nclick OnClickUnrated\nidle");
		// Which level comes first is not fixed, so the shown one is read from the state and the
		// other is found by id.
		PW_Level first = Shown(g), second = levels.First(l => l._id != first._id);
		Assert.Equal("2 levels remaining", Unrated(g).text_Remaining.text);
		// An account without the moderator role refuses at once, with no reason dialog.
		g.Run("click OnClickRefuse\nidle");
		Assert.Equal("REJECTED", Field(g, first._id, "status"));
		Assert.Equal(second._id, Shown(g)._id);

		// A moderator (role set on the server) chooses a reason, which travels with the REJECTED vote.
		JsonNode users = Server(g, "users.json");
		// Every account except the author's gets MODERATOR in users.json; the restart below loads
		// the role from the server.
		foreach (var u in users.AsObject().Where(u => u.Value["fullname"].ToString() != "Anna")) u.Value["role"] = "MODERATOR";
		File.WriteAllText(Path.Combine(g.ServerData, "users.json"), users.ToJsonString());
		g.Start();
		Assert.True(Game.instance.gameData.user.IsModerator());
		g.Run("click OnClickPlay\nclick OnClickPlayCatalog\nclick OnClickUnrated\nidle\nclick OnClickRefuse");
		Assert.True(Unrated(g).gameObject_dialogSelectRejectReason.activeSelf);
		// The chosen reason code is stored as the level's description on the server.
		g.Run("click OnClickRejectReason TOO_EASY\nidle");
		Assert.Equal("REJECTED", Field(g, second._id, "status"));
		Assert.Equal("TOO_EASY", Field(g, second._id, "description"));
		Assert.True(Unrated(g).gameObject_dialogNoLevelToTest.activeSelf);

		// The author's list shows it refused, with the reason.
		g.Start(g.Data + "-author");
		// Sets progress on the author's folder; opening the build list then loads the statuses
		// from the server.
		GameFlowService.instance.SetProgress(2, 1);
		g.Run("click OnClickBuild\nidle");
		StateListLevelsLocal local = Assert.IsType<StateListLevelsLocal>(g.State);
		Assert.Equal(PW_Level.STATUS.REJECTED, Data.instance.FindListLevels(LIST_LEVEL_TYPE.LOCAL).FindLevel(second._id).status);
		int index = Data.instance.FindListLevels(LIST_LEVEL_TYPE.LOCAL).FindLevelIndex(second._id);
		g.Run("press Button_Edit " + (index + 1));
		Assert.True(local.gameObject_dialogRejectReason.activeSelf);
		// The author sees the text for TOO_EASY.
		Assert.Equal("Your world is too easy to play", local.text_RejectReason.text);
	}
}
