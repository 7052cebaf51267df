/*
 * Shows the build intro banner with a scale-in animation and routes the user onward: OK goes to
 * source selection, the tutorial button goes to the slides with takePictureNow set, and close or
 * Cancel goes to the main menu. Init records the local level count, so a later list result can
 * jump to the local list when levels appear where there were none.
 */
using UnityEngine;
using UnityEngine.UI;

public class StateBuildTutorial : StateProcess
{
	public GameObject go_Bandeau;
	int previousNbLevels = -1;

	public override void Init()
	{
		PW_ListLevels listLevels = Data.instance.FindListLevels(LIST_LEVEL_TYPE.LOCAL);
		if (listLevels != null)
		{
			previousNbLevels = listLevels.GetNumberOfLevels();
		}
		else
		{
			previousNbLevels = 0;
		}

		go_Bandeau.transform.localScale = Vector3.one;
		// Starts from zero width and full height, so the banner grows sideways.
		iTween.ScaleFrom(go_Bandeau, Vector3.up, 1);
    }

	public void Update()
	{
		if (Input.GetButtonDown("Cancel"))
		{
			OnClickClose();
		}
	}

	public override void Exit()
	{
	}

	public void OnClickClose()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		Process.SetState(typeof(StateMainMenu));
	}

	public void OnClickOK()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

		Process.SetState(typeof(StateBuildSelectSource));
	}

	public void OnClickTutorial()
	{
		// true becomes extra for the slides, so finishing them leads to source selection.
		Process.SetState(typeof(StateBuildSlides), true);
	}

	public void OnGetParseListLevelsResult(PWEvent evt)
	{
		if (evt.success)
		{
			// check if some local level is here !
			PW_ListLevels listLevels = Data.instance.FindListLevels(LIST_LEVEL_TYPE.LOCAL);
			// Jumps only if the count was zero at Init and is now positive.
			if ( listLevels != null && previousNbLevels == 0 && listLevels.GetNumberOfLevels() > 0)
			{
				Process.SetState(typeof(StateListLevelsLocal));
			}
		}
		else
		{

			Debug.LogError("OnGetParseListLevelsResult Failed");
		}
	}
}
