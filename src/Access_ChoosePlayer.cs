/*
 * A character-selection dialog with a list page and a detail page, selected by the detailPage flag
 * that Refresh reads. The list page rebuilds a grid of Access_SelectPlayer entries, one for each
 * player type that PlayerInterface can find. Opening an entry moves it onto the detail page, where
 * Update animates it toward destSelectedPlayer. The detail page also binds every Access_ButtonSkin
 * button, and those buttons call back into Refresh and ClosePanels. Closing the dialog sets the
 * GUI camera mask and saves game data, and a debug OnGUI offers score, progress and reset
 * controls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Access_ChoosePlayer : MonoBehaviour {

    /// <summary>
    /// Parent of the grid entries, which Refresh clears and refills on the list page.
    /// </summary>
    public Transform dialog_choosePlayer;
    public GameObject prefabChoosePlayer;
    public GameObject dialog_PageList;
    public GameObject dialog_PageDetail;
    /// <summary>
    /// The entry currently on the detail page. It is reparented there and destroyed on close or OK.
    /// </summary>
    private Access_SelectPlayer player;

    /// <summary>
    /// World positions that Update interpolates between while the entry moves.
    /// </summary>
    public Vector3 sourcePositon;
    public Vector3 destPosition;
    public RectTransform destSelectedPlayer;
    /// <summary>
    /// Positive while the move animation runs; -1 stops it.
    /// </summary>
    public float time_startDisplace;
    public Access_ButtonSkin[] buttonSkins;

    public RectTransform destScore;

    private System.Collections.Generic.List<Access_SelectPlayer> playersList;

    private bool detailPage;

    public Text text_name;
    public Text text_title;

    void Start()
    {
    }

    /// <summary>
    /// Keeps at most one dropdown open by closing every panel except the caller's.
    /// </summary>
    public void ClosePanels(Access_ButtonSkin except)
    {
        foreach(Access_ButtonSkin access_ButtonSkin in buttonSkins)
        {
            if(access_ButtonSkin != except)
            {
                access_ButtonSkin.ClosePanel();
            }
        }
    }


    /// <summary>
    /// The entry is reparented under the detail page, out of dialog_choosePlayer, so the list-page
    /// clear in Refresh does not destroy it. Its position is captured before the move begins.
    /// </summary>
    public void OpenDetailPage(Access_SelectPlayer selectedPlayer)
    {
        this.time_startDisplace = Time.time;
        this.player = selectedPlayer;
        this.player.transform.SetParent(this.dialog_PageDetail.transform);
        this.sourcePositon = selectedPlayer.GetComponent<RectTransform>().position;
        this.destPosition = destSelectedPlayer.transform.position;

        // The buttons are bound before Refresh, because their POWER and FULL branches read
        // playerControlMario.
        foreach(Access_ButtonSkin access_ButtonSkin in buttonSkins)
        {
            access_ButtonSkin.Set(this, this.player.playerControlMario);
            access_ButtonSkin.ClosePanel();
        }

        this.detailPage = true;
        this.Refresh();

        foreach (Access_ButtonSkin access_ButtonSkin in buttonSkins)
        {
            access_ButtonSkin.Set(this, this.player.playerControlMario);
        }
    }

    public void OpenListPage()
    {
        this.detailPage = false;
        this.Refresh();

    }


    public void Refresh()
    {

        if (this.detailPage)
        {
            this.dialog_PageDetail.SetActive(true);

            this.text_name.text = this.player.playerControlMario.name;
            this.text_title.text = this.player.playerControlMario.title;

            // Skin selector

            int i = 0;
            // Buttons beyond the player's skin count get a null skin. A SKIN-mode button then
            // hides its container in its own Refresh.
            for (; i < this.player.playerControlMario.skins.Length && i < buttonSkins.Length; i++)
            {
                Skin s = this.player.playerControlMario.skins[i];
                buttonSkins[i].Set(s, this.player.playerControlMario.type);
                buttonSkins[i].Refresh();
            }
            for (; i < buttonSkins.Length; i++)
            {
                buttonSkins[i].Set(null, this.player.playerControlMario.type);
                buttonSkins[i].Refresh();
            }

        }
        else
        {
            // Visiting the list clears the "newPlayer" flag and hides its badge.
            PlayerPrefs.DeleteKey("newPlayer");
            GameFlowService.instance.gameObject_newPlayer.SetActive(false);
            this.dialog_PageList.SetActive(true);
            this.dialog_PageDetail.SetActive(false);
            // --------------- CLEAR -----------------

            for (int i = 0; i < this.dialog_choosePlayer.childCount; i++)
            {
                Transform choice = this.dialog_choosePlayer.GetChild(i);
                Destroy(choice.gameObject);
            }


            // The grid has 7 columns. x = column*200-600 spans -600 to 600, and y = 200-400*row.
            // For example, index 8 is row 1, column 1, at (-400, -200).
            const int width = 7;
            int current_row = 0;
            int current_index = 0;
            playersList = new List<Access_SelectPlayer>();

            for (PLAYER_TYPE playerType = PLAYER_TYPE.STICKMAN; playerType < PLAYER_TYPE.COUNT; playerType++)
            {
                PlayerControlMario playerControl = PlayerInterface.instance.FindPlayer(playerType);

                if(playerControl == null)
                {
                    continue;
                }


                // Create Prefab
                GameObject choice = Instantiate(prefabChoosePlayer, dialog_choosePlayer);
                // Set position
                if (current_index > 0 && current_index % width == 0)
                {
                    current_row++;
                }
                choice.transform.localPosition = new Vector3((current_index % width) * 200 - 600, 200 - 400 * current_row);
                Access_SelectPlayer selectPlayer = choice.GetComponent<Access_SelectPlayer>();
                // current_index is not advanced here, so the next entry takes the same grid slot.
                if (selectPlayer == null)
                {
                    Debug.LogError("NO script?");
                    continue;
                }
                playersList.Add(selectPlayer);
                selectPlayer.Set(playerControl);
                selectPlayer.Set(this);
                selectPlayer.Refresh();

                current_index++;
               
            }
        }
    }

    /// <summary>
    /// perCent is twice the elapsed time, so the move completes in 0.5 s. After 0.25 s it is 0.5:
    /// halfway, at scale 2. The other entries receive 1-perCent, plus a flag marking the selected
    /// type.
    /// </summary>
    private void Update()
    {
       if (time_startDisplace>0)
        {
            float perCent = 2f*(Time.time - time_startDisplace);
            perCent = Mathf.Clamp01(perCent);
            player.transform.position = Vector3.Lerp(sourcePositon, destPosition, perCent);
            player.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one*3f, perCent);

            foreach(Access_SelectPlayer p in playersList)
            {
                p.SetAnimate(1f - perCent, p.GetPlayerType() == player.GetPlayerType());
            }

            // Once the move completes, the animation is switched off.
            if (perCent >= 1f) time_startDisplace = -1f;
        }
        
    }



    #region buttonsDelegate

    /// <summary>
    /// On the detail page this rebuilds the list and destroys the moved entry. On the list page it
    /// hides the dialog, sets the GUI camera mask to 32 and saves game data.
    /// </summary>
    public void OnClick_Close()
    {
        if(detailPage)
        {
            OpenListPage();

            Destroy(player.gameObject);
            player = null;
            time_startDisplace = -1f;
        }
        else
        {
            this.gameObject.SetActive(false);
            Game.instance.mainCameraGUI.cullingMask = 32;
            Game.instance.gameData.Save();
        }
    }

    /// <summary>
    /// Expects a selected entry, since player is dereferenced without a check.
    /// </summary>
    public void OnClick_OK()
    {
        Destroy(player.gameObject);
        player = null;
        time_startDisplace = -1f;
        this.gameObject.SetActive(false);
        Game.instance.mainCameraGUI.cullingMask = 32;
        Game.instance.gameData.Save();
    }


    #endregion
    #region DEBUG
    /// <summary>
    /// Debug controls are drawn only when Game.IsDebugMode is true.
    /// </summary>
    private void OnGUI()
    {
        if (Game.IsDebugMode)
        {
            GUIStyle style = new GUIStyle();
            style.normal.textColor = Color.black;
            if (detailPage)
            {
                // Adds 0.1 to the score. It also backdates the animation start by 0.5 s, so the
                // next Update has perCent of 1, snaps the entry to its destination and stops.
                if (GUI.Button(Game.MyRect(10, 445, 95, 30), "SCORE++"))
                {
                    float score = GameFlowService.instance.GetPlayerScore(player.playerControlMario.type);
                    score += 0.1f;
                    GameFlowService.instance.SetPlayerScore(player.playerControlMario.type, score);
                    time_startDisplace = Time.time-0.5f;
                    Refresh();
                    if(player!=null)
                        player.Refresh();
                }
            }
            else
            {
                if (GUI.Button(Game.MyRect(10, 445, 95, 30), "PLAYER++"))
                {
                   
                    int unlockedSeason = GameFlowService.instance.GetUnlockedSeason();
                    // Advances the unlocked season by one, stopping once it reaches 14.
                    if (unlockedSeason < 14)
                        GameFlowService.instance.SetProgress(unlockedSeason + 1, 1);
                    Refresh();
                }
            }
       
            // On the detail page this resets each button, the full-unlock key, the score, the
            // power lock and the player lock. On the list page it relocks powers from BIG_JUMP up,
            // resets every player's skins, lock, score and full key, and then resets progress.
            if (GUI.Button(Game.MyRect(110, 445, 95, 30), "RESET"))
            {
                if(detailPage)
                {
                    foreach (Access_ButtonSkin access_ButtonSkin in buttonSkins)
                    {
                        access_ButtonSkin.Reset();
                    }
                    if (this.player!=null)
                    {
                        PlayerPrefs.DeleteKey(Unlocking.GetUnlockNameFull(this.player.playerControlMario.type));
                        GameFlowService.instance.SetPlayerScore(this.player.playerControlMario.type, 0f);
                        if(this.player.playerControlMario.playerPower != POWER_TYPE.NONE)
                        {
                            Debug.Log("Relock power:"+this.player.playerControlMario.playerPower);
                            GameFlowService.instance.Relock(this.player.playerControlMario.playerPower);
                        }
                        GameFlowService.instance.Relock(this.player.playerControlMario.type);
                        player.Refresh();
                    }

                }
                else
                {

                    for (POWER_TYPE powerType= POWER_TYPE.BIG_JUMP; powerType < POWER_TYPE.COUNT; powerType++)
                    {
                        GameFlowService.instance.Relock(powerType);
                    }

                    for (PLAYER_TYPE playerType = PLAYER_TYPE.STICKMAN; playerType < PLAYER_TYPE.COUNT; playerType++)
                    {
                        PlayerControlMario playerControl = PlayerInterface.instance.FindPlayer(playerType);
                        if (playerControl != null)
                        {
                            foreach(Skin s in playerControl.skins)
                            {
                                s.Reset();
                                s.Apply(0);
                            }
                        }
                        
                        GameFlowService.instance.Relock(playerType);
                        GameFlowService.instance.SetPlayerScore(playerType, 0f);
                        PlayerPrefs.DeleteKey(Unlocking.GetUnlockNameFull(playerType));
                    }

                    GameFlowService.instance.ResetProgress();
                }

                // Redraws whichever page is active after the reset.
                this.Refresh();
            }

            if (GUI.Button(Game.MyRect(210, 445, 95, 30), "CHECK")){
                // Logs the unlock state of every skin set from index 1 for each player that can be
                // found.
                for (PLAYER_TYPE playerType = PLAYER_TYPE.STICKMAN; playerType < PLAYER_TYPE.COUNT; playerType++)
                {
                    PlayerControlMario playerControl = PlayerInterface.instance.FindPlayer(playerType);
                    if (playerControl == null)
                    {
                        continue;
                    }
                    foreach (Skin s in playerControl.skins)
                    {
                        for (int i = 1; i < s.sets.Length; i++)
                        {
                            Debug.Log("----------------------> " +s.GetUnlockName(i) +" ===> "+ GameFlowService.instance.IsUnlocked(s.GetUnlockName(i)));
                        }
                    }
                }
            }


        }
    }
    #endregion
    #region SAVE


    #endregion




}
