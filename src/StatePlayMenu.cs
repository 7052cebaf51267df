/*
 * Sets up the play menu and sends the player to the campaign, the catalog or cloud favourites.
 * Init locks and dims the catalog section until the unlocked season passes 2. It also shows a new
 * marker until a PlayerPrefs key exists; OnClickPlayCatalog writes that key. Update maps Cancel to
 * the main menu and Submit to the campaign.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatePlayMenu: StateProcess
{
    public GameObject catalogButton;
    public GameObject aventureButton;
    public GameObject buttonFavorites;
    public GameObject go_Bandeau;
    public Image flowBuildImage0;
    public Image flowBuildImage1;
    public Text flowBuildTitle;
    public GameObject flowBuildLock;
    public GameObject flowBuildLockNew;
    public Text flowBuildText;

    public override void Init()
    {
        bool inFlowBuild = GameFlowService.instance.GetUnlockedSeason() > 2;
        bool displayBubleButton = false;
        if (inFlowBuild)
        {
            if (!PlayerPrefs.HasKey(FLOW.EASY.ToString()))
            {
                displayBubleButton = true;
            }
        }
        // Locked elements use the game green at one-third alpha.
        Color color = Game.instance.PW_Green;
        color.a = 0.33f;
        flowBuildImage0.color = inFlowBuild ? Color.white : color;
        flowBuildImage1.color = inFlowBuild ? Game.instance.PW_Green : color;
        flowBuildTitle.color = inFlowBuild ? Game.instance.PW_Green : color;
        flowBuildLock.SetActive(!inFlowBuild);
        buttonFavorites.SetActive(inFlowBuild);
        float percent = GameFlowService.instance.PercentTo(3, 1, 2, 1);
        // Formatted as a whole percent: 0.42 shows as "42%".
        flowBuildText.text = percent.ToString("0%");
        flowBuildLockNew.SetActive(displayBubleButton);
        Data.instance.CleanMemory();
    }
	public void Update()
	{
        if (Input.GetButtonDown("Cancel"))
        {
            OnClickClose();
        }
        if (Input.GetButtonDown("Submit"))
        {
            OnClickPlayCampaign();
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

    public void OnClickPlayCampaign()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        Process.SetState(typeof(StateListLevelsCampaign));
    }

    public void OnClickPlayCatalog()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        if (GameFlowService.instance.GetUnlockedSeason() < 3)
        {
            Game.Shake(flowBuildLock);
            GameFlowService.instance.OpenUnlockDialog(FLOW.EASY);
            return;
        }
        // Only the key's presence is checked by Init, so once it is set the new marker no longer
        // shows.
        PlayerPrefs.SetInt(FLOW.EASY.ToString(), Random.Range(1, 200));
        Process.SetState(typeof(StatePlayCatalog));
    }

    public void OnClickFavorites()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        // Opens the cloud list on the favourites type with a second argument of 0.
        Process.SetState(typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.CLOUD_FAVORITES, 0);
    }
}
