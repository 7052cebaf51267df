/*
 * Campaign map screen that shows one season at a time on a three-page horizontal strip: previous,
 * current and next season, held in campaignDef entries 0, 1 and 2. Refresh fills every page with
 * that season's level panels (lock state, cache colour, thumbnail, star fill) and sets the target
 * width of the center progress bar. FixedUpdate eases that bar toward its target and snaps the
 * dragged strip to a page. Landing on a side page shifts season by one, jumps the strip back to
 * the center and calls Refresh. Update maps Cancel, Submit and the horizontal axis onto the same
 * actions as the buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StateListLevelsCampaign : StateProcess
{
	bool debug = false;
    /// <summary>
    /// One page of the strip; index 0 shows season-1, index 1 the selected season and index 2
    /// season+1.
    /// </summary>
    [Serializable]
    public struct CampaignDef
    {
        public Image serpentFull;
        public Image serpentVoid;
        public Text seasonNumber;
        public Image seasonNextIcon;
        public Transform[] levelPanelList;
    }

    public GameObject buttonLeft;
    public GameObject buttonRight;
    public Text bandeauRouge;
    public GameObject gameObjectPerfectSeason;
    public RectTransform scrolling;
    public CampaignDef[] campaignDef;
    public GameObject go_Bandeau;

    /// <summary>
    /// Stays null until Data finds a campaign list; Refresh and the snapping logic skip their work
    /// while it is null.
    /// </summary>
    private PW_ListLevels campaignListLevels = null;

    /// <summary>
    /// One-based season shown on the center page; Refresh caps it at the latest season in the list.
    /// </summary>
    private int season = 1;
    /// <summary>
    /// Target width in pixels of the center serpentFull bar, set by Refresh and approached
    /// gradually in FixedUpdate.
    /// </summary>
    public float campaignDest;

    /// <summary>
    /// Anchored x positions of the strip for the previous, center and next page; a positive offset
    /// moves the content right and reveals the previous season.
    /// </summary>
    private readonly float[] pageSnap = { 1600.0f, 0.0f, -1600.0f };
    private int previsousUnlockSeason = 0;
    /// <summary>
    /// Time of the last axis-driven page change, used to allow at most one change every 0.5
    /// seconds.
    /// </summary>
    private float previousAxisTime;

    /// <summary>
    /// Index into pageSnap picked on every FixedUpdate from the current drag position.
    /// </summary>
    public int currentScrollPage;

    public float pas;

    // Use this for initialization
    public override void Init()
    {
        // A season passed in by the caller wins, floored at 1. Otherwise the unlocked season is
        // used, moved one further when its unlocked episode index is above 7. For example,
        // unlocked season 3 with episode 8 opens on season 4, which Refresh later caps at the
        // latest season available.
        if (extra != null)
        {
            season = (int)extra;
            if (season < 1)
            {
                season = 1;
            }
        }
        else
        {
            season = GameFlowService.instance.GetUnlockedSeason();

            int unlockedStarIndex = GameFlowService.instance.GetUnlockedEpisode();

            if (unlockedStarIndex > 7)
            {
                season++;
            }
        }

        campaignListLevels = Data.instance.FindListLevels(LIST_LEVEL_TYPE.CAMPAIGN);
        if (campaignListLevels != null)
        {
            Refresh();
        }

        go_Bandeau.transform.localScale = Vector3.one;
        // Scaling from (0,1,0) makes the banner grow sideways from nothing to full width over one
        // second.
        iTween.ScaleFrom(go_Bandeau, Vector3.up, 1.0f);

        // Refresh above uses whatever list Data already holds; this starts a fetch without forcing
        // it, and GetListLevelsCampaignResult redraws once new data arrives.
        Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetListLevelsCampaign(false));

        GameFlowService.instance.ShowStats(-1);
        previsousUnlockSeason = GameFlowService.instance.GetUnlockedSeason();
    }

    void FixedUpdate()
    {
        // Eases the bar 10% of the remaining gap per step. For example, from 0 toward 400 the
        // width goes 40, then 76, then 108.4.
        campaignDef[1].serpentFull.rectTransform.sizeDelta = new Vector2((campaignDest + 9f * campaignDef[1].serpentFull.rectTransform.sizeDelta.x) / 10f, 256f);

        // While the pointer is held down the strip follows the drag freely; snapping only starts
        // after release.
        if (InputInterface.Clic())
        {
            return;
        }

        pas = scrolling.transform.position.x;
        // The thresholds sit one tenth of the way to each side page: (0*9 - 1600)/10 = -160 and
        // (0*9 + 1600)/10 = 160. The next page is accepted only while season is below levels/4 -
        // 1; with 40 levels that means season must be under 9. The previous page is accepted only
        // when season is above 1.
        if (scrolling.anchoredPosition.x < (pageSnap[1] * 9f + pageSnap[2]) / 10f && campaignListLevels != null && season < campaignListLevels.GetNumberOfLevels() / 4 - 1)
        {
            currentScrollPage = 2;
        }
        else if (scrolling.anchoredPosition.x > (pageSnap[1] * 9f + pageSnap[0]) / 10f && season > 1)
        {
            currentScrollPage = 0;
        }// 1600 0 -1600
        else
        {
            currentScrollPage = 1;
        }

        float page = pageSnap[currentScrollPage];
        // Moves the strip 20% of the way to the chosen page per step, so it slows as it nears the
        // target.
        float diff = (page - scrolling.anchoredPosition.x) * 0.2f;
        scrolling.anchoredPosition = new Vector3(scrolling.anchoredPosition.x + diff, scrolling.anchoredPosition.y);
        
        // A page change takes effect only once the strip is within one pixel of its snap point.
        if (Mathf.Abs(diff) < 1)
        {

            if (season == 0)
            {
                season = 1;
            }
            // After landing on the next page, season advances and the strip jumps back to center
            // without animating. The bar is emptied so that Refresh's new target grows it from
            // zero.
            if (currentScrollPage == 2)
            {
                season++;

                scrolling.anchoredPosition = new Vector3(pageSnap[1], scrolling.anchoredPosition.y);
                currentScrollPage = 1;
                campaignDef[1].serpentFull.rectTransform.sizeDelta = new Vector2(0, 256);
                campaignDest = 0;
                Refresh();
            }

            if (currentScrollPage == 0)
            {
                season--;

                scrolling.anchoredPosition = new Vector3(pageSnap[1], scrolling.anchoredPosition.y);
                currentScrollPage = 1;
                // After going back a season, a bar that had any fill (target above the locked
                // value 1) starts full instead of growing from its current width.
                if (campaignDest > 1)
                {
                    campaignDef[1].serpentFull.rectTransform.sizeDelta = new Vector2(1600, 256);
                    campaignDest = 1600;
                }
                Refresh();
            }

        }
    }

    /// <summary>
    /// Rebuilds all three pages for the current season. It returns early when there is no list or
    /// the list is empty.
    /// </summary>
    public void Refresh()
    {
        if (campaignListLevels == null || campaignListLevels.GetNumberOfLevels() < 1)
        {
            return;
        }

	    // Sorting in campaign order comes before the latest-season lookup and the per-season lists
	    // taken from it.
	    campaignListLevels.Sort(PW_ListLevels.SORT_BY.CAMPAIGN);

        int latestSeason = campaignListLevels.FindLatestSeason();
        if (season > latestSeason)
        {
            season = latestSeason;
        }
        buttonLeft.SetActive(season > 1);
        buttonRight.SetActive(season < latestSeason);
        // There is no page before season 1, so its empty bar is hidden there.
        campaignDef[0].serpentVoid.gameObject.SetActive(season > 1);
        campaignDef[1].serpentVoid.gameObject.SetActive(true);
        campaignDef[2].serpentVoid.gameObject.SetActive(true);
        int unlockedLevel = GameFlowService.instance.GetUnlockedEpisode();
        int unlockedSeason = GameFlowService.instance.GetUnlockedSeason();

        // Bar targets by season: on the unlocked season the bar is 200 pixels per unlocked episode
        // (episode 3 gives 600), earlier seasons are full at 1600 and later seasons get 1. In all
        // three cases the previous page shows full and the next page shows empty.
        if (season == unlockedSeason)
        {
            campaignDef[0].serpentFull.rectTransform.sizeDelta = new Vector2(1600, 256);
            campaignDef[2].serpentFull.rectTransform.sizeDelta = new Vector2(0, 256);
            campaignDest = 200 * unlockedLevel;
        }
        else
        {
            if (season < unlockedSeason && season >= 0)
            {
                campaignDef[0].serpentFull.rectTransform.sizeDelta = new Vector2(1600, 256);
                campaignDef[2].serpentFull.rectTransform.sizeDelta = new Vector2(0, 256);
                campaignDest = 1600;
            }
            else
            {
                campaignDef[0].serpentFull.rectTransform.sizeDelta = new Vector2(0, 256);
                campaignDef[2].serpentFull.rectTransform.sizeDelta = new Vector2(0, 256);
                campaignDest = 1;
            }
        }

        int scoreCumulated = 0;
        int scoreMaxCumulated = 0;
        // Only the center page's first seven panels are put back at their fixed layout positions;
        // the side pages keep theirs.
        campaignDef[1].levelPanelList[0].transform.localPosition = new Vector3(-620, 214);
        campaignDef[1].levelPanelList[1].transform.localPosition = new Vector3(-440, -137);
        campaignDef[1].levelPanelList[2].transform.localPosition = new Vector3(-260, 86);
        campaignDef[1].levelPanelList[3].transform.localPosition = new Vector3(-80, -249);
        campaignDef[1].levelPanelList[4].transform.localPosition = new Vector3(100, 39);
        campaignDef[1].levelPanelList[5].transform.localPosition = new Vector3(280, -201);
        campaignDef[1].levelPanelList[6].transform.localPosition = new Vector3(460, 177);

        for (int x = 0; x < 3; x++)
        {
            // x = 0, 1, 2 maps to season-1, season and season+1, so with season 1 the first page
            // gets season 0 and its header is hidden below.
            int cSeason = season + (x - 1);
            PW_ListLevels listLevels = campaignListLevels.GetCustomListLevels(PW_ListLevels.SORT_BY.CAMPAIGN, PW_ListLevels.SCOPE.CAMPAIGN_SEASON, cSeason);
            Transform[] levelPanelList = campaignDef[x].levelPanelList;

            if (cSeason > 0)
            {
                if (cSeason < 15)
                {
                    PLAYER_TYPE sPlayerType = GameFlowService.instance.GetPlayerType(cSeason);

                    PlayerControlMario player = PlayerInterface.instance.FindPlayer(sPlayerType);

                    // The next-season icon, taken from the player type of that season, appears
                    // only on the page of the unlocked season and only when that season is below
                    // 14.
                    if (GameFlowService.instance.GetUnlockedSeason() == cSeason && cSeason < 14)
                    {
                        campaignDef[x].seasonNextIcon.gameObject.SetActive(true);
                        campaignDef[x].seasonNextIcon.sprite = player.icon;
                    }
                    else
                    {
                        campaignDef[x].seasonNextIcon.gameObject.SetActive(false);
                    }
                }
                else
                {
                    campaignDef[x].seasonNextIcon.gameObject.SetActive(false);
                }

                campaignDef[x].seasonNumber.gameObject.SetActive(true);
                campaignDef[x].seasonNumber.text = cSeason.ToString();
                campaignDef[x].serpentFull.gameObject.SetActive(true);
            }
            else
            {
                campaignDef[x].seasonNextIcon.gameObject.SetActive(false);
                campaignDef[x].seasonNumber.gameObject.SetActive(false);
                campaignDef[x].serpentFull.gameObject.SetActive(false);
            }

            for (int j = 0; j < levelPanelList.Length; ++j)
            {
                Transform panel = levelPanelList[j];
                if(panel == null)
	            {
		            continue;
	            }

                // Panels beyond this season's level count are hidden, so a short or still-loading
                // season shows fewer panels.
                if (listLevels.GetNumberOfLevels() <= j)
                {
                    panel.gameObject.SetActive(false);
                    continue;
                }

                panel.gameObject.SetActive(true);

                PW_Level level = listLevels.GetLevel(j);

                // A score of -1 means no value is stored under the level id; below it counts as 0
                // toward the total and hides the stars.
                int score = PlayerPrefs.GetInt(level._id, -1);

                // Only the center page feeds the perfect-season check, at three points per shown
                // level.
                if (x == 1)
                {
                    scoreCumulated += Mathf.Max(score, 0);
                    scoreMaxCumulated += 3;
                }

                Image image = panel.GetComponent<Image>();
                if (image != null)
                {
                    if (level.IsInCache())
                        image.color = Game.instance.PW_Blue;
                    else
                        image.color = Game.instance.PW_Green;
                }

                RawImage thumb = panel.GetComponentInChildren<RawImage>();
                if (thumb != null)
                {
                    level.LoadThumb(thumb);
                }

                string strCurrentLevel = GameFlowService.instance.GetUnlockedStage();
                // A level is locked when its campaign string sorts after the unlocked stage under
                // culture-sensitive string comparison, so stage codes have to sort in play order.
                bool locked = string.Compare(level.campaign, strCurrentLevel) > 0;

                Transform locked_transform = panel.Find("locked");
                Transform progress_transform = panel.Find("progress");
                Transform pointFull_transform = panel.Find("PointFull");//etoile a remplir

                // Lock visuals are applied only when the panel has both a locked and a PointFull
                // child; otherwise the panel is treated as open.
                if (locked_transform != null && pointFull_transform != null)
                {
                    GameObject locked_object = locked_transform.gameObject;
                    if (locked)
                    {
                        locked_object.SetActive(true);
                        pointFull_transform.gameObject.SetActive(false);
                        progress_transform.localScale = Vector3.zero;//zero      
                        Transform scoreTransform = panel.Find("score");

                        if (scoreTransform != null)
                        {
                            scoreTransform.gameObject.SetActive(false);
                        }

                        // A locked panel only shakes when clicked, and continue skips both the
                        // open-level listener and the star display.
                        Button button = panel.GetComponent<Button>();
                        if (button != null)
                        {
                            button.onClick.RemoveAllListeners();
                            button.onClick.AddListener(() =>
                            {
                                iTween.ShakePosition(button.gameObject, 0.2f * Vector3.one, 0.5f);
                            });
                        }
                        continue;
                    }
                    else
                    {
                        locked_object.SetActive(false);
                        pointFull_transform.gameObject.SetActive(true);
                        Transform image_star_full = pointFull_transform.GetChild(0);

                        // The full point image shows once any score is stored locally or the level
                        // reports a positive best score.
                        if (score >= 0 || level.myBestScore > 0.0f)
                        {
                            image_star_full.gameObject.SetActive(true);
                        }
                        else
                        {
                            image_star_full.gameObject.SetActive(false);

                        }

                        progress_transform.localScale = Vector3.zero;
                    }
                }

                Button button_panel = panel.GetComponent<Button>();
                if (button_panel != null)
                {
                    // Panels are reused on every Refresh, so old listeners are removed first;
                    // otherwise one click would fire several stacked handlers.
                    button_panel.onClick.RemoveAllListeners();
                    // The id is copied into a local so each closure keeps its own level. The level
                    // is looked up in that season's list at click time.
                    string levelId = level._id;
                    button_panel.onClick.AddListener(() =>
                    {
                        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
                        PW_Level l = listLevels.FindLevel(levelId);
                        Process.SetState(typeof(StateDetailLevel), l);
                    });
                }

                Transform score_transform = panel.Find("score");
                if (score_transform != null)
                {
                    score_transform.gameObject.SetActive(true);

                    Image[] star = new Image[3];

                    star[0] = score_transform.Find("Star0").Find("ImageFull").
                            GetComponent<Image>();
                    star[1] = score_transform.Find("Star1").Find("ImageFull").
                            GetComponent<Image>();
                    star[2] = score_transform.Find("Star2").Find("ImageFull").
                            GetComponent<Image>();

                    float scoreImageStar = score;
                    if (scoreImageStar >= 0)
                    {
                        score_transform.Find("Star0").gameObject.SetActive(true);
                        score_transform.Find("Star1").gameObject.SetActive(true);
                        score_transform.Find("Star2").gameObject.SetActive(true);

                        for (int i = 0; i != 3; ++i)
                        {
                            // Each star takes up to one point of the score, decremented after use.
                            // A score of 2.5 gives fills of 1, 1 and 0.5, or widths of 38, 38 and
                            // 19.
                            star[i].rectTransform.sizeDelta = new Vector2(Mathf.Clamp01(scoreImageStar--) * 38.0f, 38.0f);
                        }
                    }
                    else
                    {
                        score_transform.Find("Star0").gameObject.SetActive(false);
                        score_transform.Find("Star1").gameObject.SetActive(false);
                        score_transform.Find("Star2").gameObject.SetActive(false);
                    }
                }
            }
        }
        // A zero maximum means the center season had no levels, so it is treated as still loading
        // and its header and bars are hidden.
        if (scoreMaxCumulated > 0)
        {
            bandeauRouge.text = Local.Get("SEASON") + " " + season.ToString() + "/" + latestSeason;
            // The perfect-season marker shows when the summed scores equal three per shown level
            // on the center page.
            gameObjectPerfectSeason.SetActive(scoreCumulated == scoreMaxCumulated);
        }
        else
        {
            bandeauRouge.text = Local.Get("LOADING IN PROGRESS");
            gameObjectPerfectSeason.SetActive(false);
            campaignDef[1].seasonNumber.gameObject.SetActive(false);
            campaignDef[1].serpentFull.gameObject.SetActive(false);
            campaignDef[1].serpentVoid.gameObject.SetActive(false);
        }
    }

	public void Update()
	{
		if (Input.GetButtonDown("Cancel"))
		{
            OnClickClose();
		}
        if (Input.GetButtonDown("Submit"))
        {
                // Submit opens the level at the unlocked stage when viewing the unlocked season or
                // a later one. It falls back to the latest level of the shown season when that
                // finds nothing, and does nothing if neither lookup finds a level.
                PW_Level level = null;
                if (campaignListLevels != null)
                {
                    if (GameFlowService.instance.GetUnlockedSeason() <= season)
                    {
                        string strCurrentLevel = GameFlowService.instance.GetUnlockedStage();
                        level = campaignListLevels.FindLevelByStage(strCurrentLevel, null);
                    }
                    if (level == null)
                    {
                        level = campaignListLevels.FindLatestLevel(season);
                    }
                }
                if (level != null)
                {
                    AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
                    Process.SetState(typeof(StateDetailLevel), level);
                }
       }


        // Holding the stick past 0.5 turns one page at most every half second instead of once per
        // frame.
        if (Time.time - previousAxisTime > 0.5f && Input.GetAxis("Horizontal") > 0.5f)
        {
            previousAxisTime = Time.time;
            OnClickNext();
        }
        if (Time.time - previousAxisTime > 0.5f && Input.GetAxis("Horizontal") < -0.5f)
        {
            previousAxisTime = Time.time;
            OnClickPrevious();
        }
	}

    public override void Exit()
    {
    }

    public void OnClickClose()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        // The play menu is used only when the FLOW.CREATE key exists and the player is past season
        // 1 or has the silver version unlocked; every other case goes to the main menu.
        if (PlayerPrefs.HasKey(FLOW.CREATE.ToString()) && 
             (GameFlowService.instance.GetUnlockedSeason() > 1 || GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION) ))
        {
            Process.SetState(typeof(StatePlayMenu));
        }
        else
        {
            Process.SetState(typeof(StateMainMenu));
        }
    }

    public void OnClickNext()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        // Paging forward stops at the latest season in the list, and paging back stops at season
        // 1.
        if (campaignListLevels != null && season < campaignListLevels.FindLatestSeason())
        {
            season++;

            Refresh();
        }
    }

    public void OnClickPrevious()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        if (season > 1)
        {
            season--;

            Refresh();
        }
    }

    /// <summary>
    /// On success the list is fetched again from Data, because the object held before the download
    /// may not be the one now stored. On failure the error text in param1 is logged.
    /// </summary>
    public void GetListLevelsCampaignResult(PWEvent evt)
    {
        if (evt.success == true)
        {
            RefreshListLevels();
        }
        else
        {
            Debug.LogError("GetListLevelsCampaignResult Failed (" + (string)evt.param1 + ")");
        }
    }

    private void RefreshListLevels()
    {
        campaignListLevels = Data.instance.FindListLevels(LIST_LEVEL_TYPE.CAMPAIGN);
        Refresh();
    }

    private void OnGUI()
    {
        if (Game.IsDebugMode)
        {
            GUIStyle style = new GUIStyle();
            style.normal.textColor = Color.black;

            // Each debug label is drawn 15 pixels above the previous one, because ORD is
            // decremented before use.
            int ORD = 430;

            if (campaignListLevels != null)
            {
                if (campaignListLevels.GetNumberOfLevels() > 0)
                {
                    var level = campaignListLevels.GetLevel(0);

                    // Cache age is taken from the first level's local cache time and compared with
                    // the cache delay in minutes.
                    var date1 = level.cacheLocal;
                    var date2 = DateTime.Now;
                    var diff = date2 - date1;
                    if (diff.TotalMinutes < FirebaseInterface.cache_delay)
                    {
                        GUI.Label(Game.MyRect(10, ORD -= 15, 500, 50), "Cache valid for " + (FirebaseInterface.cache_delay - 1 - diff.Minutes) + ":" + (59 - diff.Seconds).ToString("00") + " more => do not download", style);
                    }
                    else
                    {
                        GUI.Label(Game.MyRect(10, ORD -= 15, 500, 50), "Cache invalid " + (diff.Minutes - FirebaseInterface.cache_delay) + ":" + diff.Seconds.ToString("00") + " => DOWNLOAD required", style);
                    }

                    if (GUI.Button(Game.MyRect(10, 445, 100, 30), "RESET CAMPAIGN"))
                    {
                        // Clears the best score, rating and both stored keys of every level, then
                        // resets overall progress and redraws.
                        for (int i = 0; i < campaignListLevels.GetNumberOfLevels(); ++i)
                        {
                            var level_to_reset = campaignListLevels.GetLevel(i);
                            level_to_reset.myBestScore = -1.0f;
                            level_to_reset.myRating = -1.0f;
                            PlayerPrefs.DeleteKey(level_to_reset._id);
                            PlayerPrefs.DeleteKey(level_to_reset.campaign);
                        }

                        GameFlowService.instance.ResetProgress();
                        Refresh();
                    }

                    if (GUI.Button(Game.MyRect(115, 445, 100, 30), "FORCE RELOAD"))
                    {
                        // Setting the first level's cache time to the default DateTime makes the
                        // cache read as expired. The fetch is then started with its flag set to
                        // true.
                        level.cacheLocal = new DateTime();
                        Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetListLevelsCampaign(true));
                    }
                    if (GUI.Button(Game.MyRect(220, 445, 100, 30), "UNLOCK"))
                    {
                        // Sets progress to episode 1 of the season after the one shown and redraws
                        // the map.
                        GameFlowService.instance.SetProgress(season + 1, 1);
                        Refresh();
                    }
                }

                GUI.Label(Game.MyRect(10, ORD -= 15, 500, 50), "NbLevels = " + campaignListLevels.GetNumberOfLevels(), style);
                GUI.Label(Game.MyRect(10, ORD -= 15, 500, 50), "Unlocked campaign " + GameFlowService.instance.GetUnlockedStage(), style);
            }
        }
    }
}
