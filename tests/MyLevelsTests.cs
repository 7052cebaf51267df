/*
 * Drives the local list of the player's levels through a GameSession's command script: play, edit,
 * delete with cancel and confirm, and the thumbnail check on a new start. It also covers buying an
 * extra creation slot with diamonds, and published levels whose status and reject reason come from
 * votes cast from a second data folder. Levels are built and published through PublishTests
 * helpers. Rows are addressed by a 1-based cell number looked up each time, because the list
 * changes as levels are added or removed.
 */
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// My levels: play, edit, delete, unpublish, share, statuses from the server, creation slots.
public class MyLevelsTests
{
	/// <summary>
	/// Reloads the LOCAL list through Data on each access.
	/// </summary>
	static PW_ListLevels Mine => Data.instance.LoadListLevels(LIST_LEVEL_TYPE.LOCAL);
	/// <summary>
	/// Buttons are pressed by 1-based cell, so the 0-based index is shifted by one.
	/// </summary>
	static int Cell(PW_Level level) => Mine.FindLevelIndex(level._id) + 1;
	/// <summary>
	/// Every file in the LOCAL folder whose name starts with the level id.
	/// </summary>
	static string[] Files(GameSession g, PW_Level level) => Directory.GetFiles(Path.Combine(g.Data, "LOCAL"), level._id + "*");

	[Fact]
	public void PlayEditThenDeleteALocalLevelAndItsFiles()
	{
		using GameSession g = new GameSession();
		g.Start();
		PW_Level a = PublishTests.Build(g, "Alps"), b = PublishTests.Build(g, "Bays");
		string screen = g.Run("screen");
		Assert.Contains("Button_Edit/Name] Alps", screen);
		Assert.Contains("Button_Edit/Name] Bays", screen);
		// A built level leaves three files: id_0.dat, id_0.png and ids.png.
		Assert.Equal(3, Files(g, b).Length);

		Assert.Contains("STATE: StateLoadLevel", g.Run("press Button_Play " + Cell(a)));
		g.Until(() => g.State is StatePlayLevel);
		// The Horizontal+ input plays the ESCAPE level through; the test waits until the local
		// list is back, and the run is then counted.
		g.Run("key Horizontal+ 120");
		g.Until(() => g.State is StateListLevelsLocal);
		Assert.True(Mine.FindLevel(a._id).runs > 0);
		Assert.Contains("STATE: StateBuildSetup", g.Run("press Button_Edit " + Cell(a)));
		g.Run("click OnClickClose");

		// Cancel first: the level must still be in the list file on disk.
		g.Run("press Button_Delete " + Cell(b) + "\nclick CancelDeleteLevel");
		Assert.NotNull(PW_ListLevels.LoadFile(LIST_LEVEL_TYPE.LOCAL).FindLevel(b._id));
		g.Run("press Button_Delete " + Cell(b) + "\nclick DeleteLevel");
		Assert.Null(PW_ListLevels.LoadFile(LIST_LEVEL_TYPE.LOCAL).FindLevel(b._id));
		// A confirmed delete removes b's entry and all its files, while a's three files stay.
		Assert.Empty(Files(g, b));
		Assert.Equal(3, Files(g, a).Length);

		// a thumbnail too small to be a picture (a blank 4x4) is dropped alone: the level's page files stay
		string dir = Path.Combine(g.Data, "LOCAL", a._id);
		File.WriteAllBytes(dir + "s.png", new Texture2D(4, 4).EncodeToPNG());
		// A new start on the same folder loads the list again and checks the thumbnails.
		g.Start();
		screen = g.Run("click OnClickBuild\nidle\nscreen");
		Assert.Contains("Button_Edit/Name] Alps", screen);
		// The deleted level stays gone after the restart.
		Assert.DoesNotContain("Bays", screen);
		Assert.False(File.Exists(dir + "s.png"));
		Assert.True(File.Exists(dir + "_0.dat") && File.Exists(dir + "_0.png"));
	}

	[Fact]
	public void CreationSlotIsBoughtWithEnoughDiamondsOnly()
	{
		using GameSession g = new GameSession();
		g.Start();
		PublishTests.Build(g, "Alps");
		PublishTests.Build(g, "Bays");
		// Diamonds and the slot price are read before any purchase so the checks below can compare
		// against them.
		int diamonds = GameFlowService.instance.GetDiamonds(), price = Prices.GetCreateSlotPrice();
		Assert.Equal(Prices.CREATE_SLOT_DEFAULT, GameFlowService.instance.GetUnlockedCreateSlot());

		g.Run("click OnClickAddLevel");
		Assert.True(GameFlowService.instance.unlock_dialog.activeSelf);
		g.Run("click BuyDialog_OK");
		// Without enough diamonds the buy opens the purchase dialog instead, and the slot count
		// (2) and diamonds stay as they were.
		Assert.True(IAPInterface.instance.gameObject_PurchaseDialog.activeSelf);
		Assert.Equal(2, GameFlowService.instance.GetUnlockedCreateSlot());
		Assert.Equal(diamonds, GameFlowService.instance.GetDiamonds());

		GameFlowService.instance.AddDiamonds(price, "test");
		g.Run("click OnClickAddLevel\nclick BuyDialog_OK\nidle");
		Assert.Equal(3, GameFlowService.instance.GetUnlockedCreateSlot());
		// With exactly the price added, the purchase takes it back: diamonds end where they began
		// and the count goes to 3.
		Assert.Equal(diamonds, GameFlowService.instance.GetDiamonds());
		// The third slot is free, so adding a level now opens the build tutorial.
		Assert.Contains("STATE: StateBuildTutorial", g.Run("click OnClickAddLevel"));
		g.Start();
		// The bought slot is still there after a restart.
		Assert.Equal(3, GameFlowService.instance.GetUnlockedCreateSlot());
	}

	[Fact]
	public void PublishedLevelsShareUnpublishAndShowTheServersStatus()
	{
		using GameSession g = new GameSession();
		g.Start();
		PW_Level a = PublishTests.Build(g, "Alps"), b = PublishTests.Build(g, "Bays");
		// Enough diamonds for both publishes.
		GameFlowService.instance.AddDiamonds(2 * FirebaseInterface.publish_price, "test");
		foreach (PW_Level level in new[] { a, b })
		{
			PublishTests.ToPublish(g, level);
			g.Run("click BuyDialog_OK\nidle");
		}
		string share = g.Run("press Button_Share " + Cell(a));
		Assert.Contains("Invite ", share);
		// The share output holds an invite line whose path contains the level id followed by the
		// user name.
		Assert.Contains("/" + a._id + "/Alice", share);

		// another player rates them: Alps easy, Bays rejected for personal content
		g.Start(Path.Combine(Path.GetDirectoryName(g.Data), "other"));
		// Votes are started as coroutines on Game.instance with stub levels carrying only the id
		// and the description, which holds the reason code.
		Game.instance.StartCoroutine(GoogleCloudInterface.instance.SetVote(new PW_Level(LIST_LEVEL_TYPE.UNRATED) { _id = a._id, description = "" }, PW_Level.DIFFICULTY.EASY));
		Game.instance.StartCoroutine(GoogleCloudInterface.instance.SetVote(new PW_Level(LIST_LEVEL_TYPE.UNRATED) { _id = b._id, description = "PERSONNAL_CONTENT" }, PW_Level.DIFFICULTY.REJECTED));
		// idle lets the vote coroutines reach the server.
		g.Run("idle");

		// Back on the author's folder, opening the list reads each level's status from the server.
		g.Start();
		string screen = g.Run("click OnClickBuild\nidle\nscreen");
		Assert.Contains("CrewPanel_Status/Text] PUBLISHED", screen);
		Assert.Contains("CrewPanel_Status/Text] REJECTED", screen);
		StateListLevelsLocal list = (StateListLevelsLocal)g.State;
		g.Run("press Button_Edit " + Cell(b));
		// Editing a rejected level first shows the reason dialog with the text for
		// PERSONNAL_CONTENT; its OK button then opens the editor.
		Assert.True(list.gameObject_dialogRejectReason.activeSelf);
		Assert.Equal("Some elements represent personal content", list.text_RejectReason.text);
		Assert.Contains("STATE: StateBuildSetup", g.Run("click OnClickRejectLevelOK"));
		g.Run("click OnClickClose\nidle");

		g.Run("press Button_Delete " + Cell(a));
		// For a published level the delete button asks to unpublish. Confirming removes the entry
		// from the server's levels.json and sets the local status back to LOCAL, while the three
		// files stay.
		Assert.Equal("Unpublish?", list.textAreYouSure.text);
		g.Run("click DeleteLevel\nidle");
		Assert.Equal(PW_Level.STATUS.LOCAL, PW_ListLevels.LoadFile(LIST_LEVEL_TYPE.LOCAL).FindLevel(a._id).status);
		Assert.Null(JsonNode.Parse(File.ReadAllText(Path.Combine(g.ServerData, "levels.json")))[a._id]);
		Assert.Equal(3, Files(g, a).Length);
	}
}
