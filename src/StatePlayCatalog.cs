/*
 * Shows the catalog of cloud level lists by difficulty. Init draws the medium and hard entries
 * unlocked when the unlocked season reported by GameFlowService is above 3 or above 4, and dimmed
 * with a lock and a percentage otherwise. Each entry is marked new until its PlayerPrefs key
 * exists, and opening that list writes the key. Too low a season makes the click handlers shake
 * the lock and open the unlock dialog instead of switching to StateListLevelsCloud.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StatePlayCatalog:StateProcess {
	public GameObject buttonEasy;
	public GameObject buttonNormal;
	public GameObject buttonHard;
	public GameObject buttonUnrated;
	public GameObject buttonSearch;
	public GameObject go_Bandeau;
	public GameObject go_messageBox;
	
	public InputField input_levelName;

	public Image flowMediumImage0;
	public Image flowMediumImage1;
	public Text flowMediumText;
	public Text flowMediumLockText;
	public GameObject flowMediumLock;
	public GameObject flowMediumLockNew;

	public Image flowHardImage0;
	public Image flowHardImage1;
	public Text flowHardText;
	public Text flowHardLockText;
	public GameObject flowHardLock;
	public GameObject flowHardLockNew;

	public override void Init () {
		go_messageBox.SetActive (false);


		bool medium = GameFlowService.instance.GetUnlockedSeason () > 3;
		bool isNew = false;
		if(medium) {
			if(!PlayerPrefs.HasKey(FLOW.NORMAL.ToString())) {
				isNew = true;
			}
		}

		// A copy of the theme color at one third alpha draws locked entries.
		Color c = Game.instance.PW_Orange;
		c.a = 0.33f;
		flowMediumImage0.color = medium ? Color.white : c;
		flowMediumImage1.color = medium ? Game.instance.PW_Orange : c;
		flowMediumText.color = medium ? Game.instance.PW_Orange : c;
		flowMediumLock.SetActive (!medium);
		// The returned fraction is formatted as a percent, so 0.5 shows "50%".
		float p = GameFlowService.instance.PercentTo (4, 1, 3, 1);
		flowMediumLockText.text = p.ToString ("0%");
		flowMediumLockNew.SetActive (isNew);


		bool hard = GameFlowService.instance.GetUnlockedSeason () > 4;
		isNew = false;
		if(hard) {
			if(!PlayerPrefs.HasKey(FLOW.HARD.ToString())) {
				isNew = true;
			}
		}

		Color d = Game.instance.PW_Red;
		d.a = 0.33f;
		flowHardImage0.color = hard ? Color.white : d;
		flowHardImage1.color = hard ? Game.instance.PW_Red : d;
		flowHardText.color = hard ? Game.instance.PW_Red : d;
		flowHardLock.SetActive (!hard);
		p = GameFlowService.instance.PercentTo (5, 1, 3, 1);
		flowHardLockText.text = p.ToString ("0%");
		flowHardLockNew.SetActive (isNew);
	}

	public void Refresh () {
	}

	public void Update () {
		if (Input.GetButtonDown ("Cancel")) {
			OnClickClose ();
		}
	}
	
	public override void Exit () {
	}

	public void OnClickClose () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		Process.SetState(typeof(StatePlayMenu));
	}

	public void OnClickEasy () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Process.SetState(typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.CLOUD_EASY, 0);
	}
	public void OnClickNormal () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

		// Below 4 is the complement of the "above 3" test in Init.
		if(GameFlowService.instance.GetUnlockedSeason() < 4) {
			Game.Shake(flowMediumLock);
			GameFlowService.instance.OpenUnlockDialog(FLOW.NORMAL);
			return;
		}
		// Only the key's presence is read back, through HasKey in Init. The stored random value
		// between 1 and 199 is not used.
		PlayerPrefs.SetInt(FLOW.NORMAL.ToString(), Random.Range(1,200));
		Process.SetState(typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.CLOUD_NORMAL, 0);
	}

	public void OnClickHard () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

		if(GameFlowService.instance.GetUnlockedSeason() < 5) {
			Game.Shake(flowHardLock);
			GameFlowService.instance.OpenUnlockDialog(FLOW.HARD);
			return;
		}
		PlayerPrefs.SetInt(FLOW.HARD.ToString(), Random.Range(1,200));
		Process.SetState(typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.CLOUD_HARD, 0);
	}

	public void OnClickTop () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Process.SetState(typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.CLOUD_TOP, 0);
	}

	public void OnClickUnrated () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Process.SetState(typeof(StateUnratedLevel));
	}

	/// <summary>
	/// Opens the search box with a punch animation. OnClickSearch reads its field.
	/// </summary>
	public void OnClickOpenSearch () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Game.Punch(go_messageBox);
		go_messageBox.SetActive(true);
	}

	public void OnClickSearch () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		// Needs more than two characters and text other than "Name". "ab" is ignored and "abc"
		// starts a search.
		if (input_levelName.text.Length > 2 && input_levelName.text != "Name")
			Process.SetState(typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.SEARCH, input_levelName.text);
	}
}
