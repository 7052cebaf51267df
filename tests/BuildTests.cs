using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// A level built from a photo of a drawing: select source, gallery, crop, compute, set up, test play, save.
public class BuildTests
{
	/// <summary>From the main menu, builds a LOCAL level from a drawing (the gallery's answer, a generated one by default) through
	/// the build screens (with the cropper commands given), names it, runs the set-up commands given, closes the set-up; returns the saved level.</summary>
	public static PW_Level BuildLevel(GameSession g, string name, string picture = null, string setup = null, string cropper = null)
	{
		g.Run("click OnClickBuild");
		if (g.State is StateMainMenu && !PlayerPrefs.HasKey(FLOW.CREATE.ToString())) g.Run("click OnClickSkipTutorial\nclick OnClickBuild");
		if (g.State is StateMainMenu) g.Run("type inputField_Login Alice\nclick OnClickChangePseudo");
		while (g.State is StateBuildSlides) g.Run("click OnClickNext");
		if (g.State is StateListLevelsLocal) g.Run("click OnClickAddLevel\nclick OnClickOK");
		Assert.IsType<StateBuildSelectSource>(g.State);
		g.Run("click OnClickGalery\npick " + (picture ?? g.Drawing(name)) + "\n" + cropper + "\nclick OnClickCrop");
		g.Until(() => g.State is StateBuildCompute c && c.buttonsList.activeSelf);
		g.Run("click OnClickGO");
		g.Until(() => g.State is StateBuildSetup);
		g.Run("type inputFieldTitle " + name + "\n" + setup + "\nclick OnClickClose");
		Assert.IsType<StateListLevelsLocal>(g.State);
		return Data.instance.LoadListLevels(LIST_LEVEL_TYPE.LOCAL).FindLevelByName(name);
	}

	static string Kinds(PW_PageData d) => string.Join(",", d.shapes.Select(s => s.type).OrderBy(t => t));

	[Fact]
	public void DrawingBecomesASavedLocalLevelThatLoadsBack()
	{
		using GameSession g = new GameSession();
		g.Start();
		PW_Level level = BuildLevel(g, "Blobs", null, "set sliderZoom 1.2\nrun 1\nclick OnClickNextMode\nclick OnModeLeave\nclick OnClickPlay\nkey Horizontal+ 120");
		Assert.Equal(1, level.runs);
		string id = level._id, dir = Path.Combine(g.Data, "LOCAL", id);
		Assert.True(File.Exists(dir + "s.png") && File.Exists(dir + "_0.png") && File.Exists(dir + "_0.dat"));

		g.Start();
		Assert.Contains("Blobs", g.Run("click OnClickBuild\nscreen"));
		level = Data.instance.LoadListLevels(LIST_LEVEL_TYPE.LOCAL).FindLevel(id);
		Assert.Equal(PW_Level.STATUS.LOCAL, level.status);
		Assert.Equal(LEVEL_MODE.MARIO_LEAVE_SHEET, level.config.mode);
		Assert.True(level.LoadData());
		Assert.Equal("BLUE,RED,GREEN,BLACK", Kinds(level.GetFirstPage().pageData));
	}

	[Fact]
	public void AQuarterTurnBeforeTheCropKeepsTheShapes()
	{
		using GameSession g = new GameSession();
		g.Start();
		PW_Level level = BuildLevel(g, "Turned", cropper: "click Rotate true\nrun 1");
		Assert.True(level.LoadData());
		Assert.Equal("BLUE,RED,GREEN,BLACK", Kinds(level.GetFirstPage().pageData));
	}

	// Runs the processing of a picture as the compute screen does, up to the meshes; returns the shapes found by the parse and those kept
	static (string parsed, string kept) Process(string file, float black = PW_Color.DEFAUTL_BLACK, float saturation = PW_Color.DEFAUTL_SAT)
	{
		PW_Color.precisionBlack = black;
		PW_Color.precisionSaturation = saturation;
		PW_LevelProcessing p = new PW_LevelProcessing(new PW_Level(LIST_LEVEL_TYPE.LOCAL), null, file);
		p.Start();
		while (p.step != PW_LevelProcessing.STEP.PARSE_COLOR_DONE) p.Compute();
		string parsed = Kinds(p.levelData);
		p.step = PW_LevelProcessing.STEP.COMPUTE_MESHES;
		while (p.step != PW_LevelProcessing.STEP.GROW_MESHES) p.Compute();
		return (parsed, Kinds(p.levelData));
	}

	[Fact]
	public void ThresholdsAndCleaningDecideTheShapes()
	{
		using GameSession g = new GameSession();
		g.Start();
		try
		{
			Assert.Equal(("BLUE,RED,GREEN,BLACK", "BLUE,RED,GREEN,BLACK"), Process(g.Drawing("png")));
			// Off-white paper in a JPEG: the same shapes, the paper is none of them
			Assert.Equal(("BLUE,RED,GREEN,BLACK", "BLUE,RED,GREEN,BLACK"), Process(g.Drawing("jpg", true, 0.93f)));
			// Saturation threshold at its top: only the black ground is left; black threshold at zero: no ground
			Assert.Equal("BLACK", Process(g.Drawing("sat"), saturation: 1f).kept);
			Assert.Equal("BLUE,RED,GREEN", Process(g.Drawing("dark"), black: 0f).kept);

			// A red speck: found by the parse, dropped by the cleaning (too few outline points)
			string file = g.Drawing("speck");
			Texture2D t = new Texture2D(4, 4);
			t.LoadImage(File.ReadAllBytes(file));
			for (int i = 0; i < 9; i++) t.SetPixel(100 + i % 3, 400 + i / 3, new Color(0.9f, 0.1f, 0.1f));
			File.WriteAllBytes(file, t.EncodeToPNG());
			Assert.Equal(("BLUE,RED,RED,GREEN,BLACK", "BLUE,RED,GREEN,BLACK"), Process(file));
		}
		finally
		{
			PW_Color.precisionBlack = PW_Color.DEFAUTL_BLACK;
			PW_Color.precisionSaturation = PW_Color.DEFAUTL_SAT;
		}
	}
}
