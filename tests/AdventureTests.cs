using System.Linq;
using UnityEngine;
using Xunit;

// The adventure on the shipped campaign: season list, detail, load, play, victory, skip; the rules it rests on.
public class AdventureTests
{
	static PW_Level Stage(string stage) => Data.instance.LoadListLevels(LIST_LEVEL_TYPE.CAMPAIGN).FindLevelByStage(stage, null);

	[Fact]
	public void FirstCampaignLevelPlayedToVictoryUnlocksTheNextEpisode()
	{
		using GameSession g = new GameSession();
		g.Start();
		int diamonds = GameFlowService.instance.GetDiamonds(), winsByDay = GameFlowService.instance.RemainingWinByDay();
		g.Run("click OnClickPlay\nidle\npress Level0");
		Assert.IsType<StateDetailLevel>(g.State);
		PW_Level level = Stage("S01E01");
		g.Run("click OnClickPlay");
		g.Until(() => g.State is StatePlayLevel && level.IsMeshesLoaded());
		// one object per shape under the page, the player at the start position
		Assert.Equal(level.GetFirstPage().pageData.shapes.Count, level.GetFirstPage().gameObject.GetComponentsInChildren<ShapeAction>().Length);
		Assert.Equal(level.startPosition.x, PlayerControl.instance.transform.position.x, 1);
		// the player lands on the black line and walks along it until the green stops it
		Transform body = PlayerControl.instance.transform;
		g.Run("run 0.5\nkey Horizontal+ 40");
		Assert.Equal(21f, PlayerControl.instance.transform.position.y, 0);
		Assert.InRange(PlayerControl.instance.transform.position.x, 330f, 340f);
		// back, then a jump that drifts onto the green, which throws the player higher than a jump goes, over it and off the sheet: the victory of ESCAPE
		g.Run("key Horizontal- 15\nrun 1\nkey Jump 6\nkey Horizontal+,Jump 10");
		Input.SetHeld("Horizontal+", true);
		g.Until(() => body.position.y > 65f, 30);
		g.Until(() => g.State is StateVictory);
		Input.SetHeld("Horizontal+", false);
		Assert.Equal(2, GameFlowService.instance.GetUnlockedEpisode());
		Assert.Equal(3, PlayerPrefs.GetInt(level._id));
		Assert.Equal(diamonds + Prices.GetLevelReward(3), GameFlowService.instance.GetDiamonds());

		// the win is counted (the cell's check), without using up one of the day's rewarded wins
		g.Run("run 1");
		Assert.True(ScoreInterface.instance.IsWin(level));
		Assert.Equal(winsByDay, GameFlowService.instance.RemainingWinByDay());
		g.Start();
		Assert.Equal("S01E02", GameFlowService.instance.GetUnlockedStage());
		Assert.Equal(diamonds + Prices.GetLevelReward(3), GameFlowService.instance.GetDiamonds());
		Assert.Equal(3, PlayerPrefs.GetInt(level._id));
	}

	[Fact]
	public void VictoryStarsAndRewardsFollowTheBestScore()
	{
		using GameSession g = new GameSession();
		g.Start();
		PW_Level level = Stage("S01E02");
		Assert.Equal(8f, level.bestScore);
		float xp = GameFlowService.instance.GetPlayerScore(GameFlowService.instance.GetCurrentPlayerType());
		int Win(float time, PW_Level l = null)
		{
			int before = GameFlowService.instance.GetDiamonds();
			Process.SetState(typeof(StateVictory), l ?? level, time);
			return GameFlowService.instance.GetDiamonds() - before;
		}
		// 10 s against 8: two stars, their reward; the next stage (season 2) is unlocked
		Assert.Equal(Prices.GetLevelReward(2), Win(10f));
		Assert.Equal(2, PlayerPrefs.GetInt(level._id));
		Assert.Equal("S02E01", GameFlowService.instance.GetUnlockedStage());
		Assert.True(GameFlowService.instance.GetPlayerScore(GameFlowService.instance.GetCurrentPlayerType()) > xp);
		// slower (no star): the rating stays, no reward; faster: three stars, only the difference is paid
		Assert.Equal(0, Win(20f));
		Assert.Equal(2, PlayerPrefs.GetInt(level._id));
		Assert.Equal(Prices.GetLevelReward(3) - Prices.GetLevelReward(2), Win(5f));
		Assert.Equal(3, PlayerPrefs.GetInt(level._id));
		Assert.Equal(5f, level.myBestScore);
		// too short a time is not a victory; a level without best score gives three stars
		Win(0.1f);
		Assert.IsType<StateListLevelsCampaign>(g.State);
		PW_Level first = Stage("S01E01");
		first.bestScore = -1;
		Assert.Equal(Prices.GetLevelReward(3), Win(60f, first));
	}

	[Fact]
	public void ProgressOnlyMovesOnAndStagesFollowInOrder()
	{
		using GameSession g = new GameSession();
		g.Start();
		GameFlowService flow = GameFlowService.instance;
		flow.SetProgress(1, 4);
		Assert.Equal(3f / 7f, flow.PercentTo(2, 1), 3);
		flow.SetProgress(3, 2);
		flow.SetProgress(2, 5);
		Assert.Equal("S03E02", flow.GetUnlockedStage());
		Assert.Equal(1f, flow.PercentTo(2, 1));
		Assert.Equal(0f, flow.PercentTo(5, 1, 4, 1));

		PW_ListLevels campaign = Data.instance.LoadListLevels(LIST_LEVEL_TYPE.CAMPAIGN);
		Assert.Equal("S01E02", campaign.NextStage("S01E01"));
		Assert.Equal("S02E01", campaign.NextStage("S01E02"));
		Assert.Equal("S04E01", campaign.NextStage("S03E05"));
		Assert.Null(campaign.NextStage("S05E01"));
	}

	[Fact]
	public void SkipAfterFiveTriesCostsDiamondsOrOpensThePurchasePage()
	{
		using GameSession g = new GameSession();
		g.Start();
		GameFlowService.instance.SetProgress(2, 1);
		PW_Level level = Stage("S02E01");
		PlayerPrefs.SetInt("retry", 4);
		Process.SetState(typeof(StateDetailLevel), level);
		Assert.False(((StateDetailLevel)g.State).gameObjectSkipButton.activeSelf);
		StatePlayLevel.retryCount = 5;
		Process.SetState(typeof(StateDetailLevel), level);
		Assert.True(((StateDetailLevel)g.State).gameObjectSkipButton.activeSelf);

		g.Run("click OnClickSkip\nclick BuyDialog_OK");
		Assert.True(IAPInterface.instance.gameObject_PurchaseDialog.activeSelf);
		Assert.Equal("S02E01", GameFlowService.instance.GetUnlockedStage());

		GameFlowService.instance.AddDiamonds(Prices.Inflation(30) + 5, "test");
		int diamonds = GameFlowService.instance.GetDiamonds();
		g.Run("click BuyDialog_OK");
		Assert.Equal("S03E01", GameFlowService.instance.GetUnlockedStage());
		Assert.Equal(diamonds - Prices.Inflation(30), GameFlowService.instance.GetDiamonds());
		Assert.IsType<StateListLevelsCampaign>(g.State);
	}

	[Fact]
	public void CollisionsKillBounceAndAwakeTheBlueUntilNoneIsLeft()
	{
		using GameSession g = new GameSession();
		g.Start();
		GameFlowService.instance.SetProgress(2, 1);
		PW_Level level = Stage("S02E01");
		Assert.Equal(LEVEL_MODE.MARIO_KILL_ALL_BLUE, level.config.mode);
		// the start moved down into the red (its top at 37.6): the player touches it from the first step, the injury at once, the level starts again
		Vector2Serializer start = level.startPosition;
		level.startPosition = new Vector2Serializer(start.x, 40f);
		Process.SetState(typeof(StateLoadLevel), level);
		g.Until(() => g.State is StatePlayLevel && level.IsMeshesLoaded() && PlayerControl.instance != null);
		PlayerControl player = PlayerControl.instance;
		int tries = StatePlayLevel.retryCount;
		g.Run("run 0.1");
		Assert.True(player.dead);
		level.startPosition = start;
		g.Until(() => StatePlayLevel.retryCount > tries && PlayerControl.instance != null && PlayerControl.instance != player);
		// the player starts above the red: landing on it is the injury, the level starts again
		player = PlayerControl.instance;
		tries = StatePlayLevel.retryCount;
		g.Until(() => player.dead);
		g.Until(() => StatePlayLevel.retryCount > tries && PlayerControl.instance != null && PlayerControl.instance != player);

		// put beside a floating blue, the player jumps into it: it awakes, falls and is pushed into the red, which destroys it
		ShapeAction Blue(float x) => Object.FindObjectsOfType<ShapeAction>().First(s => s.shape.type == PW_Shape.SHAPE_TYPE.BLUE && Mathf.Abs(s.transform.position.x - x) < 20);
		foreach ((float x, float from, string toward) in new[] { (335.7f, 346.5f, "Horizontal-"), (262.6f, 251.5f, "Horizontal+") })
		{
			ShapeAction blue = Blue(x);
			player = PlayerControl.instance;
			player.transform.position = new Vector3(from, 21f, player.transform.position.z);
			player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			g.Run("run 0.2\nkey Jump 8\nrun 0.5");
			Assert.NotNull(blue.GetComponent<Rigidbody2D>());
			Assert.InRange(blue.transform.position.y, 25f, 32f);
			g.Run("key " + toward + " 30");
			Assert.True(blue.killed);
			Assert.False(player.dead);
		}
		g.Until(() => g.State is StateVictory);
		Assert.Equal(0, level.CountShapeRecon(PW_Shape.SHAPE_TYPE.BLUE));
	}
}
