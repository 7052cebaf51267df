using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Invitations: a level published by one account is shared; its deep link, opened on another device, leads to that level being loaded.
public class InviteTests
{
	static void LoggedIn(GameSession g) => g.Until(() => AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED && GoogleCloudInterface.working == 0);

	// Published through the game's own client (the test play and price of publishing are not tested here).
	static PW_Level Publish(GameSession g, PW_Level level)
	{
		Game.instance.StartCoroutine(GoogleCloudInterface.instance.PublishLevel(level, true));
		g.Until(() => GoogleCloudInterface.working == 0 && !string.IsNullOrEmpty(level.GetFirstPage().dataUrl));
		return level;
	}

	// A blank one-page level under that id.
	static PW_Level Blank(string id)
	{
		PW_Level level = new PW_Level(LIST_LEVEL_TYPE.LOCAL) { _id = id, name = "Blank", createdAt = DateTime.Now };
		PW_Page page = level.NewPage();
		page.pageData = new PW_PageData(page);
		page.pageData.textureBackground = new Texture2D(64, 48);
		level.thumb = new Texture2D(16, 16);
		Data.instance.AddNewLevel(level, LIST_LEVEL_TYPE.LOCAL);
		return level;
	}

	// A new device (its own data folder, so its own account) opens the link on the main menu.
	static StateMainMenu Open(GameSession g, string device, string url)
	{
		g.Start(Path.Combine(Path.GetDirectoryName(g.Data), device));
		LoggedIn(g);
		g.Run("link " + url);
		g.Until(() => GoogleCloudInterface.working == 0 && g.State is StateMainMenu m && m.gameObject_MessageInvite.activeSelf);
		g.Run("idle");
		return (StateMainMenu)g.State;
	}

	[Fact]
	public void SharedLevelsDeepLinkLoadsItOnAnotherDevice()
	{
		using GameSession g = new GameSession();
		g.Start();
		LoggedIn(g);
		PW_Level level = Publish(g, BuildTests.BuildLevel(g, "Hill"));

		// The author shares it from his levels.
		string output = g.Run("click OnClickShareLevel 0");
		string url = Regex.Match(output, @"Invite \w+: .*""Hill"".* (https://\S+)").Groups[1].Value;
		Assert.EndsWith("/" + level._id + "/Alice", url);

		StateMainMenu menu = Open(g, "bob", url);
		Assert.Equal("Accept invitation of Alice?", menu.text_invite.text);
		Assert.Contains(level._id, Game.instance.gameData.user.favorites);
		PW_Level invited = Data.instance.FindListLevels(LIST_LEVEL_TYPE.CLOUD_FAVORITES).FindLevel(level._id);
		Assert.Equal(1, invited.likes);

		Assert.Contains("STATE: StateLoadLevel", g.Run("click PlayInvite"));
		g.Until(() => g.State is StatePlayLevel);
		Assert.True(invited.IsLoaded() && invited.GetNumberOfShape(PW_Shape.SHAPE_TYPE.ALL) > 0);
		Assert.True(File.Exists(invited.GetFileName(PW_Level.FILETYPE.PAGE_DATA, 0)));
	}

	[Fact]
	public void LinkWithAnUnencodedIdIsFoundAsHexAndAnUnknownOneLoadsNothing()
	{
		using GameSession g = new GameSession();
		g.Start();
		LoggedIn(g);
		PW_Level level = Blank(PW_Level.ToHex("Hill"));
		level.description = "youtube=vid";
		Publish(g, level);

		// The first search of "Hill" fails; its hex form is the level's id.
		StateMainMenu menu = Open(g, "bob", "https://dyg.example/Hill/Alice");
		Assert.Contains(level._id, Game.instance.gameData.user.favorites);
		Assert.Contains("STATE: StateLoadLevel", g.Run("click PlayInvite"));
		// Its help video is offered behind a rewarded video, and none is ready.
		PW_Level invited = Data.instance.FindListLevels(LIST_LEVEL_TYPE.CLOUD_FAVORITES).FindLevel(level._id);
		Assert.Equal("youtube=vid", invited.description);
		Process.SetState(typeof(StateDetailLevel), invited);
		Assert.False(((StateDetailLevel)g.State).gameObject_sosButton.activeSelf);

		// Neither form exists: the box offers it, accepting closes it and stays on the menu.
		menu = Open(g, "carol", "https://dyg.example/Nowhere/Alice");
		Assert.Equal("Accept invitation of Alice?", menu.text_invite.text);
		Assert.Empty(Game.instance.gameData.user.favorites);
		g.Run("click PlayInvite\nrun 1");
		Assert.False(menu.gameObject_MessageInvite.activeSelf);
		Assert.IsType<StateMainMenu>(g.State);
	}
}
