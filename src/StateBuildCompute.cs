/*
 * Turns a chosen background image into level shapes. Init resets the UI and reads the Scenario
 * passed in extra. Update builds a PW_LevelProcessing on its first frame and calls Compute on each
 * later one, then reacts to the step: it previews the source, sweeps a scan line while colours
 * parse, shows the parsed shapes with tuning sliders, and on DONE moves to StateBuildSetup. Slider
 * changes are debounced through timer and re-run the parse with new PW_Color thresholds.
 */
using UnityEngine;
using UnityEngine.UI;

public class StateBuildCompute : StateProcess {

	[SerializeField]
	bool debug;

	/// <summary>
	/// Time at which a pending slider recompute fires. A value of -1 means none is pending, and
	/// OnClickGO only proceeds in that case.
	/// </summary>
	private float timer = -1;
	private const float DELAY = 0.5f;

	PW_LevelProcessing levelProcessing;
	Scenario scenario;

	public RawImage rawImage;
	public GameObject buttonsList;
	public GameObject buttonDefault;
	public RectTransform scanLine;
	private float sizeScanLine;

	private float sizeProgressLine;

	public Slider sliderBlack;
	public Slider sliderSat;

	public Text textSliderBlack;
	public Text textSliderSat;

	public GameObject loadingDialog;
	public Text textLoading;
	public RectTransform barLoading;

	private Texture2D originalTexture;
	private Texture2D currentTexture;

	private string background_url;

	////////////////////////////////////////////////////////////////////
	///				PRIMARY
	////////////////////////////////////////////////////////////////////
	public override void Init()
	{
		scenario = extra as Scenario;
		if( scenario == null)
		{
			Debug.LogError("No Scenario");
		}

		// A scenario without a level gets a new local one for the processing to fill.
		if( scenario.level == null)
		{
			scenario.level = new PW_Level(LIST_LEVEL_TYPE.LOCAL);
		}
		background_url = scenario.filename;
		scenario.level.thumb = null;

		levelProcessing = null;

		if(debug)Debug.Log("filename = " + background_url);

		Game.instance.waitView.SetActive(false);
		buttonsList.SetActive(false);
		scanLine.gameObject.SetActive(false);
		rawImage.texture = null;
		loadingDialog.SetActive(false);
		timer = -1;
		// Travel width for the scan line: the parent's width less a 16-unit margin.
		sizeScanLine = scanLine.parent.GetComponent<RectTransform>().sizeDelta.x - 16;
		sizeProgressLine = barLoading.parent.GetComponent<RectTransform>().sizeDelta.x;
		GameFlowService.instance.HideStats();
	}
	//=====================================================================================
	public void Update()
	{
		if( Input.GetButtonDown("Cancel"))
		{
			OnClickClose();
		}

		if( levelProcessing == null)
		{
			levelProcessing = new PW_LevelProcessing(scenario.level, scenario.page, background_url);
			levelProcessing.Start();
		}
		else
		{
			levelProcessing.Compute();

			// The loading bar covers only the second half of progress. For example, 0.75 gives
			// (0.75 - 0.5) * 2 = 0.5, which shows as 50% and half the bar width.
			float value = (levelProcessing.progress - 0.5f) * 2;
			textLoading.text = value.ToString("0%");

			barLoading.sizeDelta = new Vector2(value * sizeProgressLine, barLoading.sizeDelta.y);

			barLoading.anchoredPosition = new Vector2(0, barLoading.anchoredPosition.y);
		}

		switch (levelProcessing.step)
		{
			case PW_LevelProcessing.STEP.CONVERT_IMAGE:
				originalTexture = levelProcessing.levelData.textureBackground;
				rawImage.texture = originalTexture;
				break;

			case PW_LevelProcessing.STEP.PARSE_COLOR:
				scanLine.gameObject.SetActive(true);
				// Progress is doubled, so 0.25 puts the line at half of sizeScanLine and 0.5 at
				// its far end.
				scanLine.anchoredPosition = new Vector2(levelProcessing.progress * 2.0f * sizeScanLine, 0);
				break;

			case PW_LevelProcessing.STEP.PARSE_COLOR_DONE:
				ShowImage();
				scanLine.gameObject.SetActive(false);
				buttonsList.SetActive(true);

				// The reset button shows only while a slider differs from the PW_Color defaults.
				if( sliderBlack.value != PW_Color.DEFAUTL_BLACK || sliderSat.value != PW_Color.DEFAUTL_SAT)
				{
					buttonDefault.SetActive(true);
				}
				else
				{
					buttonDefault.SetActive(false);
				}

				levelProcessing.step = PW_LevelProcessing.STEP.WAITING_ANALYSE;
				break;

			case PW_LevelProcessing.STEP.WAITING_ANALYSE:
				if (timer > 0 && timer < Time.time)
				{
					Recompute();
				}
				break;

			case PW_LevelProcessing.STEP.DONE:
				scenario.level.GenerateThumb(true);
				// A single-page level takes MARIO_LEAVE_SHEET when its first page has no blue
				// shapes. It takes MARIO_KILL_ALL_BLUE when it has blue shapes or when the page or
				// its data is missing. Levels with more pages keep their current mode.
				if (scenario.level.GetNumberOfPages() == 1)
				{
					PW_Page page = scenario.level.GetFirstPage();
					if (page != null && page.pageData != null && page.pageData.GetNumberOfShapes(PW_Shape.SHAPE_TYPE.BLUE) == 0)
					{
						scenario.level.config.SetMode(LEVEL_MODE.MARIO_LEAVE_SHEET);
					}
					else
					{
						scenario.level.config.SetMode(LEVEL_MODE.MARIO_KILL_ALL_BLUE);
					}
				}
				Process.SetState(typeof(StateBuildSetup), scenario.level);
				break;
		}
	}

	private void ShowImage()
	{
		int width = levelProcessing.background.GetLength(0);
		int height = levelProcessing.background.GetLength(1);

		Color[] colors = new Color[width * height];

		for (int i = 0; i < width; ++i)
		{
			for (int j = 0; j < height; ++j)
			{
				if (levelProcessing.background[i, j].shape == null)
				{
					// Flattened row by row, the order Texture2D.SetPixels expects: cell (3, 2) in
					// a 10-wide grid lands at 3 + 2 * 10 = 23.
					colors[i + j * width] = Color.white;
				}
				else if (levelProcessing.background[i, j].shape.type == PW_Shape.SHAPE_TYPE.BLUE)
				{
					colors[i + j * width] = new Color(0, 0.5f, 1);
				}
				else
				{
					colors[i + j * width] = levelProcessing.background[i, j].shape.GetColor();
				}
			}
		}

		// Unity does not free a texture when its reference is dropped, so the previous preview is
		// destroyed explicitly.
		if (currentTexture != null)
			Destroy(currentTexture);
		currentTexture = new Texture2D(width, height);
		currentTexture.SetPixels(colors);
		currentTexture.Apply();

		rawImage.texture = currentTexture;
	}

	//=====================================================================================
	public override void Exit()
	{
	
	}
		
	////////////////////////////////////////////////////////////////////
	///				 ACTIONS
	////////////////////////////////////////////////////////////////////
	public void OnClickClose()
	{
		if (scenario.level != null)
		{
			scenario.level.ClearData();
			levelProcessing = null;

			// Without a page, the level itself is discarded. With one, only that page is removed
			// and the rest of the level is kept.
			if (scenario.page == null)
			{
				scenario.level = null;
			}
			else
			{
				scenario.level.RemovePage(scenario.page);
				scenario.page = null;
			}
		}
		Process.SetState( typeof(StateBuildSelectSource), scenario );
	}
	//=====================================================================================
	public void OnClickGO()
	{
		// Ignored while a slider recompute is pending, so meshes are never built from thresholds
		// that differ from the sliders.
		if( timer < 0)
		{
			buttonsList.SetActive(false);
			loadingDialog.SetActive(true);
			levelProcessing.step = PW_LevelProcessing.STEP.COMPUTE_MESHES;
		}
	}
	//=====================================================================================
	public void Recompute()
	{
		timer = -1;
		buttonsList.SetActive(false);

		// These are static fields on PW_Color, so the new thresholds take effect in the parse
		// restarted below.
		PW_Color.precisionBlack = sliderBlack.value;
		PW_Color.precisionSaturation = sliderSat.value;

		rawImage.texture = originalTexture;

		levelProcessing.RemoveAllShapes();
		levelProcessing.RestartParse();
	}
	//=====================================================================================
	public void OnClickDefault()
	{
		sliderBlack.value = PW_Color.DEFAUTL_BLACK;
		sliderSat.value = PW_Color.DEFAUTL_SAT;
		buttonDefault.SetActive(false);
	}
	//=====================================================================================
	public void OnSliderChangeBlack()
	{
		textSliderBlack.text = Mathf.InverseLerp(sliderBlack.minValue, sliderBlack.maxValue, sliderBlack.value).ToString("0%");
		OnSliderChange();
	}
	//=====================================================================================
	public void OnSliderChangeSat()
	{
		// The percentage is inverted: on a 0 to 1 slider, 0.25 reads 75% and the maximum reads 0%.
		textSliderSat.text = (1 - Mathf.InverseLerp(sliderSat.minValue, sliderSat.maxValue, sliderSat.value)).ToString("0%");
		OnSliderChange();
	}
	//=====================================================================================
	public void OnSliderChange()
	{
		// Each change pushes the deadline DELAY seconds ahead, so a drag triggers only one
		// Recompute once the slider rests. Returning to the applied values cancels it.
		if (PW_Color.precisionBlack != sliderBlack.value || PW_Color.precisionSaturation != sliderSat.value)
		{
			timer = Time.time + DELAY;
		}
		else
		{
			timer = -1;
		}
	}
	//=====================================================================================
	public void OnClickDownOriginal()
	{
		if (rawImage.texture == originalTexture)
		{
			rawImage.texture = currentTexture;
		}
		else
		{
			rawImage.texture = originalTexture;
		}
	}
}
