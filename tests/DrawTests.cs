using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Draw a level on screen (StateDraw), compute it and set it up.
// The sheet (512x512 texels) spans screen pixels 190..610 x 55..475 (host/Prefabs.cs), the tool bar lies below it.
public class DrawTests
{
	static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	static Color32[] Sheet(StateDraw draw) => ((Texture2D)draw.rawImage_sheet.texture).GetPixels32();
	// Rows of the given colour in the sheet's middle column: a horizontal stroke's thickness.
	static int Thickness(Color32[] px, Color32 c) => Enumerable.Range(0, 512).Count(y => px[256 + y * 512].Equals(c));

	static StateBuildSelectSource OpenSource(GameSession g)
	{
		g.Start();
		Process.SetState(typeof(StateBuildSelectSource));
		g.Run("run 0.1");
		return Assert.IsType<StateBuildSelectSource>(g.State);
	}

	[Fact]
	public void StrokesOfThreeColoursComputeIntoShapesOfThoseColours()
	{
		using GameSession g = new GameSession();
		StateBuildSelectSource source = OpenSource(g);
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

		// The size dialog: the slider sets the stroke size; a touch outside closes it without drawing.
		g.Run("click OnClickSize\nset sizeSlider 8\ntap 700 400");
		Assert.False(draw.sliderDialog.activeSelf);
		Assert.All(Sheet(draw), c => Assert.Equal(new Color32(255, 255, 255, 255), c));
		g.Run("click OnClickColorBlack\ndrag 220 100 580 100 20\nclick OnClickColorRed\ndrag 240 250 320 250\n" +
			"click OnClickColorGreen\ndrag 370 250 450 250\nclick OnClickColorBlue\ndrag 500 250 580 250\nrun 0.1");
		Color32[] px = Sheet(draw);
		Assert.Equal(2 * (8 * 5 / 3) + 1, Thickness(px, Color.black));
		foreach (Color32 c in new Color32[] { Color.red, Color.green, Color.blue })
			Assert.Contains(c, px);

		g.Run("click OnClickCompute\nclick OnClickComputeYES");
		Assert.IsType<StateBuildCompute>(g.State);
		Scenario scenario = Field<Scenario>(draw, "scenario");
		Assert.EndsWith("drawing.png", scenario.filename);
		g.Until(() => ((StateBuildCompute)g.State).buttonsList.activeSelf);
		g.Run("click OnClickGO");
		g.Until(() => g.State is StateBuildSetup);
		Assert.Equal(new[] { PW_Shape.SHAPE_TYPE.BLUE, PW_Shape.SHAPE_TYPE.RED, PW_Shape.SHAPE_TYPE.GREEN, PW_Shape.SHAPE_TYPE.BLACK },
			scenario.level.GetFirstPage().pageData.shapes.Select(s => s.type).Distinct().OrderBy(t => t));

		// Redrawing the page from set-up (its edit button, then Draw) opens it with its image.
		g.Run("run 1");
		Vector3 edit = Camera.main.WorldToScreenPoint(scenario.level.GetFirstPage().gameObject.transform.Find("edit").position);
		g.Run($"tap {edit.x} {edit.y}\nclick OnClickDraw");
		Assert.Equal(px, Sheet(Assert.IsType<StateDraw>(g.State)));
	}

	[Fact]
	public void UndoRestoresTheSheetBeforeTheLastStroke()
	{
		using GameSession g = new GameSession();
		OpenSource(g);
		GameFlowService.instance.AddDiamonds(50, "test");
		g.Run("click OnClickDraw\nclick BuyDialog_OK\nclick OnClickDraw\ndrag 250 150 550 150");
		StateDraw draw = Assert.IsType<StateDraw>(g.State);
		Color32[] before = Sheet(draw);
		// A stroke before any use of the slider has the slider's size.
		int size = (int)draw.sizeSlider.value;
		Assert.Equal(2 * (size * 5 / 3) + 1, Thickness(before, Color.black));

		g.Run("click OnClickColorRed\ndrag 250 300 550 350");
		Assert.NotEqual(before, Sheet(draw));
		Assert.True(draw.gameObject_buttonUndo.activeSelf);
		g.Run("click OnClickUndo\nrun 0.1");
		Assert.Equal(before, Sheet(draw));

		// Saved, the drawing reopens as it was; cleared, the sheet is white again.
		g.Run("click OnClickSave\nclick OnClickSaveYES");
		Assert.IsType<StateBuildSelectSource>(g.State);
		g.Run("click OnClickDraw");
		draw = Assert.IsType<StateDraw>(g.State);
		Assert.Equal(before, Sheet(draw));
		g.Run("click OnClickClear\nclick OnClickClearYES");
		Assert.All(Sheet(draw), c => Assert.Equal(new Color32(255, 255, 255, 255), c));
	}
}
