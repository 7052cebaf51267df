/*
 * Tests PW_Color's pixel classification against its two static thresholds. It then builds a filled
 * rectangle shape inside a PW_LevelProcessing sheet to run the outline, smoothing and
 * triangulation chain, and saves a PW_PageData to a temporary folder to read it back. Both shape
 * tests run the steps in the order ConcaveHullWindowed, Smooth, Triangulate. The thresholds are
 * static, so the colour test restores their defaults for the tests that follow.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The level model: pixel classification, shape outline to faces, page data file.
public class ModelTests
{
	/// <summary>
	/// Classifies an opaque colour through PW_Color.GetShapeColor.
	/// </summary>
	static PW_Shape.SHAPE_TYPE Classify(byte r, byte g, byte b) => new PW_Color(new Color32(r, g, b, 255)).GetShapeColor();

	[Fact]
	public void ColorClassificationAndThresholds()
	{
		// precisionBlack and precisionSaturation are static and shared by every PW_Color. The
		// finally block puts the defaults back even when an assertion fails.
		try
		{
			PW_Color.precisionBlack = PW_Color.DEFAUTL_BLACK;
			PW_Color.precisionSaturation = PW_Color.DEFAUTL_SAT;
			Assert.Equal(PW_Shape.SHAPE_TYPE.BLACK, Classify(10, 10, 12));
			Assert.Equal(PW_Shape.SHAPE_TYPE.BLUE, Classify(20, 40, 220));
			Assert.Equal(PW_Shape.SHAPE_TYPE.RED, Classify(220, 30, 20));
			Assert.Equal(PW_Shape.SHAPE_TYPE.GREEN, Classify(30, 200, 40));
			Assert.Equal(PW_Shape.SHAPE_TYPE.INVALID, Classify(250, 248, 240));

			// A dark grey becomes black when the black threshold rises
			Assert.Equal(PW_Shape.SHAPE_TYPE.INVALID, Classify(100, 100, 100));
			PW_Color.precisionBlack = 0.5f;
			Assert.Equal(PW_Shape.SHAPE_TYPE.BLACK, Classify(100, 100, 100));

			// A pale blue counts as blue only when the saturation threshold is low enough
			Assert.Equal(PW_Shape.SHAPE_TYPE.INVALID, Classify(180, 190, 240));
			PW_Color.precisionSaturation = 0.2f;
			Assert.Equal(PW_Shape.SHAPE_TYPE.BLUE, Classify(180, 190, 240));
			// IsColor checks one given type with a factor of 1: under the lowered saturation
			// threshold the pale blue passes for BLUE and fails for RED.
			Assert.True(new PW_Color(new Color32(180, 190, 240, 255)).IsColor(PW_Shape.SHAPE_TYPE.BLUE, 1f));
			Assert.False(new PW_Color(new Color32(180, 190, 240, 255)).IsColor(PW_Shape.SHAPE_TYPE.RED, 1f));
		}
		finally
		{
			PW_Color.precisionBlack = PW_Color.DEFAUTL_BLACK;
			PW_Color.precisionSaturation = PW_Color.DEFAUTL_SAT;
		}
	}

	// A processing holding a blank sheet with a filled rectangle of one shape
	static PW_Shape Rectangle(int x0, int y0, int w, int h, out PW_LevelProcessing proc)
	{
		// Constructed with null arguments; the helper fills only width, height and the background
		// grid.
		proc = new PW_LevelProcessing(null, null, null);
		proc.width = 120;
		proc.height = 100;
		proc.background = new PW_LevelProcessing.Pixel[proc.width, proc.height];
		PW_Shape shape = new PW_Shape(new Vector2(x0, y0), PW_Shape.SHAPE_TYPE.BLUE, null);
		for (int i = 0; i < proc.width; i++)
			for (int j = 0; j < proc.height; j++)
			{
				// Every pixel starts near-white, and those inside the rectangle get the shape and
				// become its points. Rectangle(20, 15, 60, 40) covers x 20..79 and y 15..54, which
				// is 2400 pixels.
				proc.background[i, j] = new PW_LevelProcessing.Pixel(new PW_Color(new Color32(250, 250, 250, 255)));
				if (i >= x0 && i < x0 + w && j >= y0 && j < y0 + h)
				{
					proc.background[i, j].shape = shape;
					shape.AddPoint(new Point2D(i, j));
				}
			}
		return shape;
	}

	[Fact]
	public void RectangleOutlineTriangulatesOverItsArea()
	{
		PW_Shape shape = Rectangle(20, 15, 60, 40, out PW_LevelProcessing proc);
		shape.ConcaveHullWindowed(proc);
		shape.Smooth(-1, -1);
		shape.Triangulate(true);

		Assert.NotNull(shape.faces);
		// faces holds index triples into surfacePt, so its length is a multiple of 3.
		Assert.Equal(0, shape.faces.Length % 3);
		float area = 0;
		for (int i = 0; i < shape.faces.Length; i += 3)
		{
			Point2D a = shape.surfacePt[shape.faces[i]], b = shape.surfacePt[shape.faces[i + 1]], c = shape.surfacePt[shape.faces[i + 2]];
			// Half the absolute cross product of two edges is the triangle's area; the sum is
			// compared with the 60 x 40 rectangle.
			area += Math.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2f;
			float cx = (a.x + b.x + c.x) / 3f, cy = (a.y + b.y + c.y) / 3f;
			// Each centroid must lie in the rectangle widened by two pixels on every side: x
			// 20..79 becomes 18..81, and y 15..54 becomes 13..56.
			Assert.InRange(cx, 18f, 81f);
			Assert.InRange(cy, 13f, 56f);
		}
		// The outline runs through the border pixels (and a pixel around them): about 60 x 40
		Assert.InRange(area, 0.93f * 60 * 40, 1.07f * 60 * 40);
	}

	[Fact]
	public void PageDataFileLoadsBackWithItsShapes()
	{
		PW_Shape shape = Rectangle(30, 20, 40, 30, out PW_LevelProcessing proc);
		shape.ConcaveHullWindowed(proc);
		shape.Smooth(-1, -1);
		shape.Triangulate(true);
		// Set before saving so the action can be checked on the loaded shape.
		shape.SetAction(PW_Shape.SHAPE_ACTION.TRANSLATE, false);

		PW_PageData data = new PW_PageData(new PW_Page());
		data.shapes.Add(shape);
		// A second shape with only a type and no points; the counts below include it under ALL but
		// not under BLUE.
		data.shapes.Add(new PW_Shape(PW_Shape.SHAPE_TYPE.RED));
		data.textureBackground = new Texture2D(8, 8);
		data.textureBackground.SetPixel(3, 5, Color.red);

		// A unique folder under the system temp path, with a trailing slash because file names are
		// joined to it by concatenation.
		string dir = Path.Combine(Path.GetTempPath(), "model-test-" + Guid.NewGuid().ToString("N")) + "/";
		try
		{
			// SaveFile writes lvl_0.dat with the shapes and lvl_0.png with the background texture,
			// and both are read back below.
			Assert.True(data.SaveFile(dir, "lvl_0"));
			PW_PageData back = Serializer.LoadFile<PW_PageData>(dir + "lvl_0.dat");

			Assert.Equal(2, back.shapes.Count);
			Assert.Equal(1, back.GetNumberOfShapes(PW_Shape.SHAPE_TYPE.BLUE));
			Assert.Equal(2, back.GetNumberOfShapes(PW_Shape.SHAPE_TYPE.ALL));
			PW_Shape s = back.shapes[0];
			Assert.Equal(PW_Shape.SHAPE_ACTION.TRANSLATE, s.action);
			Assert.Equal(shape.value1, s.value1);
			Assert.Equal(shape.surfacePt, s.surfacePt);
			Assert.Equal(shape.faces, s.faces);
			// The scene object does not come back from the file.
			Assert.Null(s.gameObject);

			Texture2D png = new Texture2D(4, 4);
			Assert.True(png.LoadImage(File.ReadAllBytes(dir + "lvl_0.png")));
			Assert.Equal(8, png.width);
			// The red pixel set at (3, 5) survives the PNG encoding, and the image keeps its
			// 8-pixel width.
			Assert.Equal(new Color(1, 0, 0, 1), png.GetPixel(3, 5));
		}
		finally
		{
			// The folder is removed even when an assertion fails.
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
		}
	}
}
