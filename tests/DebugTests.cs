using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The debug screen recomputes saved pictures one after another through the level processing.
public class DebugTests
{
	// A drawing saved where the game keeps its pictures (as a photo or a drawing); without the green and blue blobs when bare.
	static string Picture(GameSession g, string path, bool bare = false)
	{
		Texture2D t = new Texture2D(4, 4);
		t.LoadImage(File.ReadAllBytes(g.Drawing("paper")));
		Color[] px = t.GetPixels();
		for (int i = 0; i < px.Length; i++)
			if (bare && i % 640 >= 240 && i / 640 >= 100) px[i] = Color.white;
		t.SetPixels(px);
		Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(g.Data, path)));
		File.WriteAllBytes(Path.Combine(g.Data, path), t.EncodeToPNG());
		return Path.Combine(g.Data, path);
	}

	static GameSession Debugging()
	{
		GameSession g = new GameSession();
		g.Start();
		Assert.Contains("STATE: StateDebug", g.Run("click SetNextState StateDebug"));
		return g;
	}

	static bool Idle() => GUIRecorder.Labels.Contains("[Compute LEVELS]");

	// Shape types by page (the page objects are named by their index).
	static string Shapes() => string.Join(" ", Object.FindObjectsOfType<ShapeAction>().GroupBy(s => s.transform.parent.name).OrderBy(p => p.Key)
		.Select(p => p.Key + ":" + string.Join(",", p.Select(s => s.shape.type).OrderBy(t => t))));

	[Fact]
	public void ComputeLevelsGivesTheShapesOfEachSavedPicture()
	{
		using GameSession g = Debugging();
		int from = g.Output.Length;
		Picture(g, "photo1234.png");
		Picture(g, "drawing.png", true);
		g.Run("gui Compute LEVELS\nrun 0.5");
		Assert.Contains("[CANCEL]", GUIRecorder.Labels);
		Assert.Matches("^[0-9]+%$", GUIRecorder.Labels[1]);
		g.Until(Idle);
		string[] order = Directory.GetFiles(g.Data, "*.png");
		Assert.Equal(string.Join(" ", order.Select((f, i) => i + ":" + (f.EndsWith("drawing.png") ? "RED,BLACK" : "BLUE,RED,GREEN,BLACK"))), Shapes());
		Assert.DoesNotContain("ERROR", g.Output.Substring(from));
		Assert.Contains("STATE: StateMainMenu", g.Run("gui BACK"));
	}

	[Fact]
	public void CropsAreSkippedCancelStopsTheBatchAndEachSourceHasItsFolder()
	{
		using GameSession g = Debugging();
		int from = g.Output.Length;
		Picture(g, "photo1_crop.png");
		string photo = Picture(g, "photo2.png");
		Picture(g, "drawing.png");
		g.Run("gui Compute LEVELS\nrun 0.2");
		Assert.Contains(GUIRecorder.Labels[0], new[] { photo, Path.Combine(g.Data, "drawing.png") });
		g.Run("gui CANCEL\nrun 30");
		Assert.True(Idle());
		Assert.Empty(Object.FindObjectsOfType<ShapeAction>());

		// No downloaded level yet: nothing to compute. A campaign level's page picture is computed, not its backscreen.
		g.Run("gui Compute CLOUD\nrun 0.2");
		Assert.True(Idle());
		g.Run("idle");
		foreach (string f in Directory.GetFiles(Path.Combine(g.Data, "CAMPAIGN"), "*_0.png")) File.Delete(f);	// the shipped campaign's pages cached meanwhile
		string page = Picture(g, "CAMPAIGN/c1_0.png");
		Picture(g, "CAMPAIGN/c1_0bs.png");
		g.Run("gui Compute CAMPAIGN\nrun 0.2");
		Assert.Equal(page, GUIRecorder.Labels[0]);
		g.Until(Idle);
		Assert.Single(Object.FindObjectsOfType<ShapeAction>().Select(s => s.transform.parent).Distinct());
		Assert.DoesNotContain("ERROR", g.Output.Substring(from));
	}

	[Fact]
	public void GameDataButtonsSaveAndLoadTheSettings()
	{
		using GameSession g = Debugging();
		Game.instance.gameData.followCamera = false;
		g.Run("gui GameData Save");
		Game.instance.gameData.followCamera = true;
		g.Run("gui GameData Load");
		Assert.False(Game.instance.gameData.followCamera);
	}
}
