/*
 * Shows a paged tutorial of slides. Init resets to the first page and reads two optional flags
 * from the state's extra arguments. Each frame, Update shows only the current slide, toggles the
 * navigation buttons, and sets the localized tip and the page counter. The click handlers move the
 * page. Stepping past the last slide records that the tutorial was seen and leaves for source
 * selection or the local level list, while stepping before the first page returns to the main
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class StateBuildSlides : StateProcess
{
	/// <summary>
	/// Zero-based index into Slides; Update reads it every frame, so a change made in a click
	/// handler shows on the next frame.
	/// </summary>
	int page;
	public GameObject[] Slides;
	public Text text_tip;
	public Text text_page;
	public GameObject GameObject_button_Next;
	public GameObject GameObject_button_Previous;
	public GameObject GameObject_button_Back;
	/// <summary>
	/// Set from extra in Init; decides where OnClickNext goes after the last slide.
	/// </summary>
	bool takePictureNow;
	/// <summary>
	/// Set from extra2 in Init; when true, Update jumps to the local level list as soon as that
	/// list holds at least one level.
	/// </summary>
	bool checkLocalLevel;

	public override void Init()
	{
		page = 0;
		// The arguments are boxed, so a missing one reads as false instead of failing on the cast.
		takePictureNow = extra != null && (bool)extra;
		checkLocalLevel = extra2 != null && (bool)extra2;
	}

	public void Update()
	{
		if (Input.GetButtonDown("Cancel"))
		{
			OnClickPrevious();
		}

		for (int i = 0; i < Slides.Length; i++)
		{
			GameObject slide = Slides[i];
			// Null entries are skipped but still count toward Slides.Length and the page total.
			if (slide == null)
			{
				continue;
			}
			slide.SetActive(i == page);
		}
		GameObject_button_Back.SetActive(page == 0);
		GameObject_button_Previous.SetActive(page != 0);
		// Next is hidden only on the last slide; with 9 slides it disappears when page is 8.
		GameObject_button_Next.SetActive(page != Slides.Length - 1);

		// Pages with no case keep whatever tip text was set before.
		switch (page)
		{
			case 0:
				text_tip.text = Local.Get("PREPARE 4 MARKERS AND A SHEET OF PAPER");
				break;
			case 1:
				text_tip.text = Local.Get("DRAW GROUNDS AND WALLS IN BLACK");
				break;
			case 2:
				text_tip.text = Local.Get("DRAW PHYSIC OBJECTS IN BLUE");
				break;
			case 3:
				text_tip.text = Local.Get("DRAW TRAMPOLINES IN GREEN");
				break;
			case 4:
				text_tip.text = Local.Get("DRAW DANGEROUS OBJECTS IN RED");
				break;
			case 5:
				text_tip.text = Local.Get("CAPTURE");
				break;
			case 6:
				text_tip.text = Local.Get("PLACE PLAYER");
				break;
			case 7:
				text_tip.text = Local.Get("PLAY");
				break;
			case 8:
				text_tip.text = Local.Get("SHARE");
				break;
		}

		// Shown one-based: page 0 of 9 slides reads "1/9".
		text_page.text = (page + 1) + "/" + Slides.Length;

		if (checkLocalLevel)
		{
			// check if some local level is here !
			PW_ListLevels listLevelsLocal = Data.instance.FindListLevels(LIST_LEVEL_TYPE.LOCAL);
			if (listLevelsLocal != null && listLevelsLocal.GetNumberOfLevels() > 0)
			{
				Process.SetState(typeof(StateListLevelsLocal));
			}
		}
        GameFlowService.instance.HideStats();
    }

	public override void Exit()
	{
	}

	public void OnClickNext()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

		page++;
		// Reaching one past the last index ends the tutorial instead of showing a slide.
		if (page == Slides.Length)
		{
			// Stores the seen flag in PlayerPrefs under seeTuto.
			PlayerPrefs.SetInt("seeTuto", 1);

			if (takePictureNow)
			{
				Process.SetState(typeof(StateBuildSelectSource));
			}
			else
			{
				Process.SetState(typeof(StateListLevelsLocal), LIST_LEVEL_TYPE.LOCAL);
			}
		}
	}

	public void OnClickPrevious()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);

		page--;
		// Cancel in Update also comes here, so pressing it on the first page closes to the main
		// menu.
		if (page < 0)
		{
			OnClickClose();
		}
	}

	public void OnClickClose()
	{
		Process.SetState(typeof(StateMainMenu));
	}
}
