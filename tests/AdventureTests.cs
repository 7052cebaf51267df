using System.Linq;
using UnityEngine;
using Xunit;

// Job 2: the adventure on the shipped campaign: season list, detail, load, play, victory, skip; the rules it rests on.
public class AdventureTests
{
	static PW_Level Stage(string stage) => Data.instance.LoadListLevels(LIST_LEVEL_TYPE.CAMPAIGN).FindLevelByStage(stage, null);

	[Fact]
	public void FirstCampaignLevelPlayedToVictoryUnlocksTheNextEpisode()
	{
		using GameSession g = new GameSession();
		g.Start();
		int diamonds = GameFlowService.instance.GetDiamonds();
		g.Run("click OnClickPlay\nidle\npress Level0");
		Assert.IsType<StateDetailLevel>(g.State);
		PW_Level level = Stage("S01E01");
		g.Run("click OnClickPlay");
		g.Until(() => g.State is StatePlayLevel && level.IsMeshesLoaded());
		// one object per shape under the page, the player at the start position
		Assert.Equal(level.GetFirstPage().pageData.shapes.Count, level.GetFirstPage().gameObject.GetComponentsInChildren<ShapeAction>().Length);
		Assert.Equal(level.startPosition.x, PlayerControl.instance.transform.position.x, 1);
		// no collisions here: the player leaves the sheet, the victory of ESCAPE
		g.Run("key Horizontal+ 5");
		g.Until(() => g.State is StateVictory);
		Assert.Equal(2, GameFlowService.instance.GetUnlockedEpisode());
		Assert.Equal(3, PlayerPrefs.GetInt(level._id));
		Assert.Equal(diamonds + Prices.GetLevelReward(3), GameFlowService.instance.GetDiamonds());

		g.Run("run 1");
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
		Process.SetState(typeof(StateLoadLevel), level);
		g.Until(() => g.State is StatePlayLevel && level.IsMeshesLoaded() && PlayerControl.instance != null);
		// falling below the pages is the injury: the level starts again
		int tries = StatePlayLevel.retryCount;
		g.Until(() => StatePlayLevel.retryCount > tries && PlayerControl.instance != null);

		PlayerControl player = PlayerControl.instance;
		ShapeAction Shape(PW_Shape.SHAPE_TYPE t) => Object.FindObjectsOfType<ShapeAction>().First(s => s.shape.type == t && !s.killed && s.awakeAlarm < 0);
		// the player on green bounces up
		ShapeAction green = new GameObject("green").AddComponent<ShapeAction>();
		green.shape = new PW_Shape(PW_Shape.SHAPE_TYPE.GREEN);
		green.level = level;
		player.PW_OnCollisionEnter(green, Vector2.zero, Vector2.up);
		Assert.True(player.GetComponent<Rigidbody2D>().velocity.y > 0);
		// red kills: the level starts again
		player.PW_OnCollisionEnter(Shape(PW_Shape.SHAPE_TYPE.RED), Vector2.zero, Vector2.up);
		Assert.True(player.dead);
		g.Until(() => PlayerControl.instance != null && PlayerControl.instance != player);

		// standing on the ground (held, as a collision would), the player touches each blue: it awakes, falls off and is gone
		player = PlayerControl.instance;
		player.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition;
		g.Run("run 0.2");
		Assert.Equal(2, level.CountShapeRecon(PW_Shape.SHAPE_TYPE.BLUE));
		ShapeAction blue = Shape(PW_Shape.SHAPE_TYPE.BLUE);
		player.PW_OnCollisionEnter(blue, Vector2.zero, Vector2.down);
		player.PW_OnCollisionEnter(Shape(PW_Shape.SHAPE_TYPE.BLUE), Vector2.zero, Vector2.down);
		g.Run("run 0.5");
		Assert.NotNull(blue.GetComponent<Rigidbody2D>());
		g.Until(() => g.State is StateVictory);
		Assert.Equal(0, level.CountShapeRecon(PW_Shape.SHAPE_TYPE.BLUE));
	}
}
