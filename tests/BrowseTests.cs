/*
 * Publishes levels under another account, votes them easy, then drives the catalogue through
 * `GameSession` script lines (click, press, type, key, idle) and checks both what the screens show
 * and what the server stored. `Published` waits out each vote before the next one starts. `Cell`
 * reads a catalogue cell's title. `Server` reads the server's JSON files from `g.ServerData`, so
 * assertions see what was stored rather than what the client holds.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The levels published by another account and voted: catalogue, detail, like, play and reward, random, search, top, favourites.
public class BrowseTests
{
	/// <summary>Levels published by another account, then voted EASY on this device.</summary>
	static PW_Level[] Published(GameSession g, params string[] names)
	{
		PW_Level[] levels = RateTests.PublishAsAnother(g, names);
		foreach (PW_Level level in levels)
		{
			Game.instance.StartCoroutine(GoogleCloudInterface.instance.SetVote(level, PW_Level.DIFFICULTY.EASY));
			// Each vote is waited out until no request is working, so every level has its vote on
			// the server before the catalogue is opened.
			g.Until(() => GoogleCloudInterface.working == 0);
		}
		return levels;
	}

	/// <summary>
	/// A hidden cell gives null, which lets assertions mark where a page of the list ends.
	/// </summary>
	static string Cell(GameSession g, int i) => ((StateListLevelsCloud)g.State).levelBox[i].activeSelf ? ((StateListLevelsCloud)g.State).levelBox[i].transform.Find("mask/title").GetComponent<Text>().text : null;

	static JsonNode Server(GameSession g, string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(g.ServerData, file)));

	[Fact]
	public void EasyLevelIsListedOpenedLikedAndPlayedForItsReward()
	{
		using GameSession g = new GameSession();
		PW_Level[] levels = Published(g, "Hill", "Dune");
		// At season 2 the catalogue stays shut: the state remains the play menu, and the lock
		// title names season 3.
		GameFlowService.instance.SetProgress(2, 1);
		g.Run("click OnClickPlay\nclick OnClickPlayCatalog");
		Assert.IsType<StatePlayMenu>(g.State);
		Assert.Equal("Unlock at season 3", GameFlowService.instance.unlockAuto_title.text, true);

		GameFlowService.instance.SetProgress(3, 1);
		// Season 3 opens the catalogue and its easy list, but the normal list still asks for
		// season 4.
		g.Run("click OnClickPlayCatalog\nclick OnClickNormal");
		Assert.Equal("Unlock at season 4", GameFlowService.instance.unlockAuto_title.text, true);
		g.Run("click OnClickEasy\nidle");
		// The cells checked start at index 6: the Random entry, then the published levels newest
		// first, with the next cell hidden.
		Assert.Equal(new[] { "Random", "Dune", "Hill", null }, new[] { Cell(g, 6), Cell(g, 7), Cell(g, 8), Cell(g, 9) });
		Texture thumb = ((StateListLevelsCloud)g.State).levelBox[7].GetComponentInChildren<RawImage>().texture;
		Assert.Equal(levels[1].thumb.width, thumb.width);

		g.Run("press levelBox7\nidle");
		StateDetailLevel detail = Assert.IsType<StateDetailLevel>(g.State);
		Assert.Equal("Anna", detail.text_Author.text);
		g.Run("click OnClickLike\nidle");
		// The like is stored on the server twice: in the favourites of the one user who has any,
		// and in the level's like count.
		Assert.Equal(levels[1]._id, Server(g, "users.json").AsObject().Select(u => u.Value["favorites"].AsArray()).Single(f => f.Count > 0)[0].ToString());
		Assert.Equal("1", Server(g, "levels.json")[levels[1]._id]["likes"].ToString());

		int diamonds = GameFlowService.instance.GetDiamonds();
		g.Run("click OnClickPlay\nidle\nkey Horizontal+ 120");
		g.Until(() => g.State is StateVictory);
		g.Run("idle");
		// A published level's win pays 10 diamonds, and the day's remaining rewarded wins then
		// read 4. The level's run count on the server rises too.
		Assert.Equal(diamonds + 10, GameFlowService.instance.GetDiamonds());
		Assert.Equal(4, GameFlowService.instance.RemainingWinByDay());
		Assert.Equal("1", Server(g, "levels.json")[levels[1]._id]["runs"].ToString());
		Assert.Contains("STATE: StateLoadLevel", g.Run("click OnClickRandom\nidle\nkey Horizontal+ 120"));
		g.Until(() => g.State is StateVictory);

		// Three closes lead back to the play menu; favourites then list only the liked level.
		g.Run("click OnClickClose\nclick OnClickClose\nclick OnClickClose\nclick OnClickFavorites\nidle");
		Assert.Equal(new[] { "Dune", null }, new[] { Cell(g, 6), Cell(g, 7) });
	}

	[Fact]
	public void SearchFindsByNameOrAuthorAndIgnoresATwoLetterQuery()
	{
		using GameSession g = new GameSession();
		Published(g, "Hill", "Dune");
		GameFlowService.instance.SetProgress(3, 1);
		// A two-letter query runs no search, so the catalogue screen stays.
		g.Run("click OnClickPlay\nclick OnClickPlayCatalog\nclick OnClickOpenSearch\ntype input_levelName Hi\nclick OnClickSearch");
		Assert.IsType<StatePlayCatalog>(g.State);
		g.Run("type input_levelName hil\nclick OnClickSearch\nidle");
		Assert.Equal(new[] { "Hill", null }, new[] { Cell(g, 6), Cell(g, 7) });
		// Three letters of the author's name match both of that author's levels.
		g.Run("click OnClickClose\nclick OnClickOpenSearch\ntype input_levelName ann\nclick OnClickSearch\nidle");
		Assert.Equal(new[] { "Dune", "Hill" }, new[] { Cell(g, 6), Cell(g, 7) });
	}

	[Fact]
	public void TopShowsTheMostLikedWithinTheChosenDelay()
	{
		using GameSession g = new GameSession();
		PW_Level[] levels = Published(g, "Hill", "Dune");
		JsonNode all = Server(g, "levels.json");
		// Hill is backdated two months and given 3 likes in the server file, before the client
		// asks for the top list.
		all[levels[0]._id]["createdAt"] = System.DateTime.UtcNow.AddMonths(-2).ToString("o");
		all[levels[0]._id]["likes"] = 3;
		File.WriteAllText(Path.Combine(g.ServerData, "levels.json"), all.ToJsonString());
		GameFlowService.instance.SetProgress(3, 1);

		g.Run("click OnClickPlay\nclick OnClickPlayCatalog\nclick OnClickEasy\nidle\nclick OnClickSelectBest\nclick OnClickBestOfDelay all\nidle");
		Assert.Equal(new[] { "Hill", "Dune" }, new[] { Cell(g, 6), Cell(g, 7) });
		g.Run("click OnClickSelectBest\nclick OnClickBestOfDelay 1\nidle");
		// With a delay of 1, Hill, dated two months back, falls out of the top list, leaving Dune
		// alone.
		Assert.Equal(new[] { "Dune", null }, new[] { Cell(g, 6), Cell(g, 7) });
	}

	[Fact]
	public void CataloguePagesShowSixCellsTheRandomOneFirst()
	{
		using GameSession g = new GameSession();
		Published(g, "L1", "L2", "L3", "L4", "L5", "L6", "L7");
		GameFlowService.instance.SetProgress(3, 1);
		g.Run("click OnClickPlay\nclick OnClickPlayCatalog\nclick OnClickEasy\nidle");
		// Seven levels fill the first page's six cells: Random, then the five newest.
		Assert.Equal(new[] { "Random", "L7", "L6", "L5", "L4", "L3" }, Enumerable.Range(6, 6).Select(i => Cell(g, i)));
		g.Run("click OnClickNext\nidle");
		// The next page holds the two oldest levels, and the cell after them is hidden.
		Assert.Equal(new[] { "L2", "L1", null }, Enumerable.Range(6, 3).Select(i => Cell(g, i)));
		g.Run("click OnClickPrevious");
		Assert.Equal("Random", Cell(g, 6));
	}

	[Fact]
	public void CatalogueFollowsTheChosenSortOrder()
	{
		using GameSession g = new GameSession();
		g.Start();
		GameFlowService.instance.SetProgress(3, 1);
		g.Run("click OnClickPlay\nclick OnClickPlayCatalog\nclick OnClickEasy\nidle");
		PW_ListLevels list = Data.instance.FindListLevels(LIST_LEVEL_TYPE.CLOUD_EASY);
		// The levels go straight into the local list. Going to the previous page shows them,
		// newest first.
		list.AddOrReplace(new PW_Level(LIST_LEVEL_TYPE.CLOUD_EASY) { name = "Old", createdAt = new System.DateTime(2020, 1, 1) });
		list.AddOrReplace(new PW_Level(LIST_LEVEL_TYPE.CLOUD_EASY) { name = "New", createdAt = new System.DateTime(2024, 1, 1) });
		g.Run("click OnClickPrevious");
		Assert.Equal("New", list.GetLevel(0).name);
		// The sort button switches to reverse creation date, which puts the oldest level first.
		g.Run("click OnClickSortBy");
		Assert.Equal(PW_ListLevels.SORT_BY.REVERSE_CREATE_DATE, ((StateListLevelsCloud)g.State).sortBy);
		Assert.Equal("Old", list.GetLevel(0).name);
	}
}
