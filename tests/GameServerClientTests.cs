using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

// The game's server client against the server stand-in on 127.0.0.1: accounts, publish, vote, catalogue, files.
public class GameServerClientTests : IDisposable
{
	readonly GameSession game = new GameSession();
	string serverData => game.ServerData;

	public void Dispose() => game.Dispose();

	void Pump(Func<bool> until) => game.Until(until);

	JsonObject Users() => JsonNode.Parse(File.ReadAllText(Path.Combine(serverData, "users.json"))).AsObject();

	string Difficulty(string id) => JsonNode.Parse(File.ReadAllText(Path.Combine(serverData, "levels.json")))[id]?["difficulty"]?.ToString();

	// Logs the device's account in through AuthenticateInterface, as the game does when the token is missing.
	void Login()
	{
		GoogleCloudInterface.accessToken = string.Empty;
		AuthenticateInterface.status = AuthenticateInterface.STATUS.READY;
		Pump(() => AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED && GoogleCloudInterface.working == 0);
	}

	[Fact]
	public void PublishedLevelIsRatedThenListedWithItsFiles()
	{
		global::Program.Start(game.Data, game.Url, null);

		// Login creates the account, then a new login reuses it.
		Game.instance.gameData.user.ID = "device-author";
		Login();
		Assert.Single(Users());
		string token = GoogleCloudInterface.accessToken;
		Login();
		Assert.Single(Users());
		Assert.Equal(token, GoogleCloudInterface.accessToken);

		// The author publishes a one-page level.
		PW_Level level = new PW_Level(LIST_LEVEL_TYPE.LOCAL) { name = "Hill", createdAt = DateTime.Now };
		PW_Page page = level.NewPage();
		page.pageData = new PW_PageData(page);
		page.pageData.textureBackground = new Texture2D(64, 48);
		level.thumb = new Texture2D(16, 16);
		Data.instance.AddNewLevel(level, LIST_LEVEL_TYPE.LOCAL);
		Game.instance.StartCoroutine(GoogleCloudInterface.instance.PublishLevel(level, true));
		Pump(() => GoogleCloudInterface.working == 0 && !string.IsNullOrEmpty(level.GetFirstPage().dataUrl));
		Assert.Equal("UNTESTED", Difficulty(level._id));

		// Another account gets it as unrated and votes it EASY.
		Game.instance.gameData.user.ID = "device-player";
		Login();
		Assert.Equal(2, Users().Count);
		global::Process.SetState(typeof(StateUnratedLevel));
		StateUnratedLevel unrated = (StateUnratedLevel)global::Process.stateProcess;
		FieldInfo shown = typeof(StateUnratedLevel).GetField("level", BindingFlags.NonPublic | BindingFlags.Instance);
		Pump(() => shown.GetValue(unrated) is PW_Level l && l._id == level._id);
		unrated.OnClickSetDifficultyEasy();
		Pump(() => Difficulty(level._id) == "EASY");

		// It is now in the easy catalogue, and its files download.
		global::Process.SetState(typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.CLOUD_EASY);
		Pump(() => Data.instance.FindListLevels(LIST_LEVEL_TYPE.CLOUD_EASY)?.FindLevel(level._id) != null);
		PW_Level cloud = Data.instance.FindListLevels(LIST_LEVEL_TYPE.CLOUD_EASY).FindLevel(level._id);
		Assert.Equal(PW_Level.STATUS.PUBLISHED, cloud.status);
		Assert.Equal(PW_Level.DIFFICULTY.EASY, cloud.difficulty);
		Assert.Equal("Hill", cloud.name);
		cloud.LoadData();
		Pump(() => cloud.progress >= 1f && GoogleCloudInterface.working == 0);
		Assert.Equal(File.ReadAllBytes(Path.Combine(serverData, "files", level._id, "data_0.dat")), File.ReadAllBytes(cloud.GetFileName(PW_Level.FILETYPE.PAGE_DATA, 0)));
		Assert.True(File.Exists(cloud.GetFileName(PW_Level.FILETYPE.PAGE_BACKGROUND, 0)));
	}
}
