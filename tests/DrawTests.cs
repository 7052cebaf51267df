using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 4: draw a level on screen (StateDraw), compute it and set it up.
public class DrawTests
{
	// The sheet spans screen pixels 190..610 x 55..475 (host/Prefabs.cs); the tool bar below it.
	static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
	static Color32[] Sheet(StateDraw draw) => ((Texture2D)draw.rawImage_sheet.texture).GetPixels32();

	static StateDraw OpenDraw(GameSession g)
	{
		g.Start();
		Process.SetState(typeof(StateBuildSelectSource));
		g.Run("run 0.1");
		GameFlowService.instance.AddDiamonds(50, "test");
		g.Run("click OnClickDraw\nclick BuyDialog_OK\nclick OnClickDraw");
		return Assert.IsType<StateDraw>(g.State);
	}

	[Fact]
	public void StrokesOfThreeColoursComputeIntoShapesOfThoseColours()
	{
		using GameSession g = new GameSession();
		g.Start();
		Process.SetState(typeof(StateBuildSelectSource));
		g.Run("run 0.1");
		StateBuildSelectSource source = Assert.IsType<StateBuildSelectSource>(g.State);
		Assert.False(source.go_Draw.activeSelf);
		g.Run("click OnClickDraw\nclick BuyDialog_OK");
		Assert.True(IAPInterface.instance.gameObject_PurchaseDialog.activeSelf);
		Assert.False(GameFlowService.instance.IsUnlocked(FLOW.DRAW));
		Assert.IsType<StateBuildSelectSource>(g.State);

		GameFlowService.instance.AddDiamonds(50, "test");
		int diamonds = GameFlowService.instance.GetDiamonds();
		g.Run("run 0.1\nclick OnClickDraw\nclick BuyDialog_OK");
		Assert.True(source.go_Draw.activeSelf);
		Assert.True(GameFlowService.instance.IsUnlocked(FLOW.DRAW));
		Assert.Equal(diamonds - Prices.GetPrice(FLOW.DRAW), GameFlowService.instance.GetDiamonds());
		g.Run("click OnClickDraw");
		StateDraw draw = Assert.IsType<StateDraw>(g.State);
		Assert.All(Sheet(draw), c => Assert.Equal(new Color32(255, 255, 255, 255), c));

		g.Run("click OnClickColorBlack\ndrag 220 100 580 100 20\nclick OnClickColorRed\ndrag 240 250 320 250\n" +
			"click OnClickColorGreen\ndrag 370 250 450 250\nclick OnClickColorBlue\ndrag 500 250 580 250\nrun 0.1");
		Color32[] px = Sheet(draw);
		foreach (Color32 c in new Color32[] { Color.black, Color.red, Color.green, Color.blue })
			Assert.Contains(c, px);

		g.Run("click OnClickCompute\nclick OnClickComputeYES");
		Assert.IsType<StateBuildCompute>(g.State);
		Scenario scenario = Field<Scenario>(draw, "scenario");
		Assert.True(File.Exists(scenario.filename) && scenario.filename.EndsWith("drawing.png"));
		g.Until(() => ((StateBuildCompute)g.State).buttonsList.activeSelf);
		g.Run("click OnClickGO");
		g.Until(() => g.State is StateBuildSetup);
		PW_PageData data = scenario.level.GetFirstPage().pageData;
		Assert.Equal(new[] { PW_Shape.SHAPE_TYPE.BLUE, PW_Shape.SHAPE_TYPE.RED, PW_Shape.SHAPE_TYPE.GREEN, PW_Shape.SHAPE_TYPE.BLACK },
			data.shapes.Select(s => s.type).Distinct().OrderBy(t => t));
	}

	[Fact]
	public void UndoRestoresTheSheetBeforeTheLastStroke()
	{
		using GameSession g = new GameSession();
		StateDraw draw = OpenDraw(g);
		g.Run("drag 250 150 550 150");
		Color32[] before = Sheet(draw);
		g.Run("click OnClickColorRed\ndrag 250 300 550 350");
		Assert.NotEqual(before, Sheet(draw));
		g.Run("click OnClickUndo\nrun 0.1");
		Assert.Equal(before, Sheet(draw));
	}
}
