using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Settings (profile to the server, sound, music, video size, clear cache) and credits (links, hidden debug mode).
public class SettingsTests
{
	static JsonNode ServerUser(GameSession g) =>
		JsonNode.Parse(File.ReadAllText(Path.Combine(g.ServerData, "users.json")))[Game.instance.gameData.user.ID];

	static void LoggedIn(GameSession g) =>
		g.Until(() => AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED && GoogleCloudInterface.working == 0);

	[Fact]
	public void ProfileTypedInSettingsReachesTheServerAndComesBackOnTheNextStart()
	{
		using GameSession g = new GameSession();
		g.Start();
		LoggedIn(g);
		Assert.Contains("STATE: StateConfig", g.Run("press No\nclick OnClickUser"));
		g.Run("click OnClickAudio\nclick OnClickMusic\nclick OnClickVideoSize 720\nclick OnClickPays\nclick OnClickOnePays FR");
		g.Run("type inputField_Login Painter\ntype inputField_Mail painter@mail.example\ntype inputField_Year 1990");
		Assert.Contains("STATE: StateMainMenu", g.Run("click OnClickClose\nidle"));
		JsonNode user = ServerUser(g);
		Assert.Equal(("Painter", "painter@mail.example", 1990, "FR"), ((string)user["fullname"], (string)user["email"], (int)user["year"], (string)user["country"]));

		// Credits: links printed; Landador and the title alternated until the count passes ten turn the debug mode on.
		g.Run("click OnClickCredits");
		StateCredits credits = Assert.IsType<StateCredits>(g.State);
		Assert.StartsWith("Version " + CurrentBundleVersion.version, credits.textVersion.text);
		g.Run("click OnClickTOS");
		Assert.True(credits.TOS.activeSelf);
		string links = g.Run("click OnClickTOS\nclick OnClickMail\nclick OnClickWebsite\nclick OnClickDiscord");
		Assert.False(credits.TOS.activeSelf);
		Assert.Equal(3, links.Split("OPEN URL: ").Length - 1);
		Assert.Contains("OPEN URL: mailto:", links);
		Assert.DoesNotContain("(gui) session =", g.Run("click OnClickClose\nclick OnClickUser\nscreen"));
		g.Run("click OnClickClose\nclick OnClickCredits");
		for (int i = 0; i < 5; i++) g.Run("click OnClickLandador\nclick OnClickTitle");
		Assert.False(Game.IsDebugMode);
		Assert.Contains("Toast: Debug Mode", g.Run("click OnClickLandador\nclick OnClickTitle"));
		Assert.True(Game.IsDebugMode);
		Assert.Contains("(gui) session =", g.Run("click OnClickClose\nclick OnClickUser\nscreen"));

		string campaign = Path.Combine(g.Data, "CAMPAIGN", "CAMPAIGN.llv");
		g.Run("click OnClickClose\nclick OnClickPlay\nidle\nclick OnClickClose\nclick OnClickUser");
		Assert.True(Data.instance.FindListLevels(LIST_LEVEL_TYPE.CAMPAIGN) != null && File.Exists(campaign));
		g.Run("click OnClick_ClearCache");
		Assert.True(Data.instance.FindListLevels(LIST_LEVEL_TYPE.CAMPAIGN) == null && !File.Exists(campaign));

		// A new start on the same folder: the profile comes back from the server, sound, music and video size stay; the campaign comes back bundled.
		foreach (string key in new[] { "userName", "mail", "year", "country" }) PlayerPrefs.DeleteKey(key);
		g.Start();
		LoggedIn(g);
		Assert.False(Game.IsDebugMode);
		Assert.True(File.Exists(campaign));
		g.Run("click OnClickUser");
		StateConfig config = Assert.IsType<StateConfig>(g.State);
		Assert.Equal(("Painter", "painter@mail.example", "1990"), (config.inputField_Login.text, config.inputField_Mail.text, config.inputField_Year.text));
		Assert.Equal("FR", Game.instance.gameData.user.country);
		Assert.False(AudioInterface.instance.audioEnable || AudioInterface.instance.musicEnable);
		Assert.False(config.image_Audio.gameObject.activeSelf);
		Assert.Equal(720, YoutubeInterface.instance.videoSize);
		Assert.True(config.gameObject_720p.activeSelf);
	}

	[Fact]
	public void MalformedYearOrMailIsNotSent()
	{
		using GameSession g = new GameSession();
		g.Start();
		LoggedIn(g);
		g.Run("press No");
		// Year left with its placeholder, a year that is not a number, one out of range; mails too short or without @.
		foreach (var (year, mail) in new[] { (null, "a@b.c"), ("19a0", "painter.mail.example"), ("1850", "p@x") })
		{
			g.Run("click OnClickUser\ntype inputField_Login Painter\ntype inputField_Mail " + mail + (year == null ? "" : "\ntype inputField_Year " + year));
			Assert.Contains("STATE: StateMainMenu", g.Run("click OnClickClose\nidle"));
			JsonNode user = ServerUser(g);
			Assert.Equal(("Painter", "", -1), ((string)user["fullname"], (string)user["email"], (int)user["year"]));
		}
	}
}
