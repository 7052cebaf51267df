/*
 * Shows a paginated grid of cloud levels (by difficulty, top-liked, favorites or a search result)
 * as one state of the menu state machine, with six cells per page. Init reads the list type and
 * start page from the state's extras, draws the list Data already holds, then starts a cloud
 * request whose result handlers reload the list and redraw it. Refresh fills eighteen cells as
 * three side-by-side pages (previous, current, next), and FixedUpdate eases the scrolling strip
 * toward one of three snap positions, turning the page once a swipe settles. For the three plain
 * difficulty lists a "Random" cell takes the first slot, shifting every real level index by one
 * through nbRandom.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// State programming pattern
/// Show the list of levels to play (paginated)
/// </summary>
public class StateListLevelsCloud : StateProcess
{
    /// <summary>
    /// Needs at least 18 cells: Refresh indexes levelBox[0..17] as the previous page (0-5), the
    /// current page (6-11) and the next page (12-17), in that order.
    /// </summary>
    public GameObject[] levelBox;
    public GameObject buttonLeft;
    public GameObject buttonRight;
    public GameObject buttonReload;
    public GameObject dialog_BestOf;
    /// <summary>
    /// Strip holding the three pages; FixedUpdate eases its anchored x toward a pageSnap value.
    /// </summary>
    public RectTransform scrolling;

    public Button button_News;
    public Button button_Best;

    /// <summary>
    /// Set from extra in Init; the News and Best handlers swap a plain difficulty type with its top
    /// variant and back.
    /// </summary>
    LIST_LEVEL_TYPE levelsType = LIST_LEVEL_TYPE.NONE;

    /// <summary>
    /// Zero-based page index. Init, FixedUpdate/OnClickNext and Refresh each clamp it with a
    /// slightly different upper bound.
    /// </summary>
    public int page = 0;
    /// <summary>
    /// Number of leading "Random" cells. Refresh sets it to 1 for CLOUD_EASY, CLOUD_NORMAL and
    /// CLOUD_HARD and to 0 otherwise; list entry k maps to level k - nbRandom.
    /// </summary>
    int nbRandom = 0;
    public string search = "";

    public Sprite    spriteButtonSelect;
    public Sprite    spriteButtonUnselect;
    public Sprite    spriteModeKillBlue;
    public Sprite    spriteModeEscape;
    public Texture2D texture2DRandom;

    /// <summary>
    /// Read only by Sort, and only for list types without a fixed order.
    /// </summary>
    public PW_ListLevels.SORT_BY sortBy = PW_ListLevels.SORT_BY.CREATE_DATE;

    /// <summary>
    /// Null until Data or a search result supplies a list; most methods return early while it is
    /// null.
    /// </summary>
    PW_ListLevels cloudListLevels = null;

    public Text textPager;
    public GameObject go_Bandeau;
    public Text text_All;
    public Text text_1month;
    public Text text_3months;

    const int NB_LEVEL_BY_PAGE = 6;

    /// <summary>
    /// Index into pageSnap that the strip is heading to: 0 previous, 1 current, 2 next.
    /// </summary>
    public int currentScrollPage = 0;
    /// <summary>
    /// Anchored x values that centre the previous, current and next page; the three pages sit 1500
    /// units apart.
    /// </summary>
    readonly float[] pageSnap = new float[3] { 1500, 0, -1500 };


    public override void Init()
    {
        // A list type is required; without one the state falls back to the main menu.
        if (extra != null)
        {
            levelsType = (LIST_LEVEL_TYPE)extra;
        }
        else
        {
            Process.SetState(typeof(StateMainMenu));
            return;
        }

        // extra2 carries the query string for a search and the start page for every other type.
        if (levelsType == LIST_LEVEL_TYPE.SEARCH)
        {
            if (extra2 != null)
            {
                search = extra2 as string;
            }
        }
        else
        {
            if (extra2 != null)
            {
                page = (int)extra2;
            }
        }

        // Untested and unset types are shown as the favorites list.
        if (levelsType == LIST_LEVEL_TYPE.UNTESTED || levelsType == LIST_LEVEL_TYPE.NONE)
            levelsType = LIST_LEVEL_TYPE.CLOUD_FAVORITES;

        cloudListLevels = Data.instance.LoadListLevels(levelsType, false);

        // Keeps the start page inside the cached list by integer division: with 20 levels, 20 / 6
        // = 3, so page is at most 3.
        if (cloudListLevels != null &&
            page >= (cloudListLevels.GetNumberOfLevels() / NB_LEVEL_BY_PAGE))
            page = (cloudListLevels.GetNumberOfLevels() / NB_LEVEL_BY_PAGE);

        buttonReload.SetActive(Game.IsDebugMode);

        // Favorites and search lists have no News/Best variants, so those buttons are hidden.
        if (levelsType == LIST_LEVEL_TYPE.CLOUD_FAVORITES
            || levelsType == LIST_LEVEL_TYPE.SEARCH)
        {
            button_News.gameObject.SetActive(false);
            button_Best.gameObject.SetActive(false);
        }
        else
        {
            button_News.gameObject.SetActive(true);
            button_Best.gameObject.SetActive(true);
        }

        // Resets the banner to full scale so ScaleFrom animates from a flat (0,1,0) scale back to
        // it.
        go_Bandeau.transform.localScale = Vector3.one;
        iTween.ScaleFrom(go_Bandeau, Vector3.up, 1.0f);

        dialog_BestOf.SetActive(false);

        // Draws the cached list right away; the cloud request below updates it when its result
        // arrives.
        Refresh();

        // Search fetches by query; other types fetch the current page with the last argument
        // false, whereas OnClickForceReload passes true.
        if (levelsType == LIST_LEVEL_TYPE.SEARCH)
        {
            Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetListLevelsSearch(search));
        }
        else
        {
            Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetListLevelsCloud(levelsType, page, false));
        }

        text_All.text = Local.Get("ALL");
        text_1month.text = Local.Get("1 month");
        text_3months.text = Local.Get("3 months");

        GameFlowService.instance.ShowStats(-1);
    }

    void Update()
    {
        if (Input.GetButtonDown("Cancel"))
        {
            OnClickClose();
        }
    }

    void FixedUpdate()
    {
        if (cloudListLevels == null)
            return;

        // Upper bound: with 13 levels, (13 + 1) / 6 = 2 is the last page.
        if (page > (cloudListLevels.GetNumberOfLevels() + 1) / NB_LEVEL_BY_PAGE)
            page = (cloudListLevels.GetNumberOfLevels() + 1) / NB_LEVEL_BY_PAGE;

        // Equals (page - 1) * 6, the same start as Refresh, so i from 6 to 11 addresses only the
        // current page's cells. Example: page 2 gives startLevel 6, and cells 6..11 map to k
        // 12..17.
        int startLevel = page * NB_LEVEL_BY_PAGE - NB_LEVEL_BY_PAGE;
        for (int i = NB_LEVEL_BY_PAGE; i < NB_LEVEL_BY_PAGE * 2; ++i)
        {
            int k = startLevel + i;

            // Cells past the end of the list are skipped; Refresh has already hidden them.
            if (k >= 0 && k < cloudListLevels.GetNumberOfLevels() + nbRandom)
            {
                PW_Level L = null;
                GameObject goCell = levelBox[i];

                if (goCell != null)
                {
                    Transform progress = goCell.transform.Find("progress");
                    if (progress != null)
                    {
                        // scale progress bar
                        if (k >= nbRandom)
                        {
                            // Real level at list index k - nbRandom; the Random cell (k <
                            // nbRandom) gets no bar.
                            L = cloudListLevels.GetLevel(k - nbRandom);
                            // Partial progress becomes horizontal scale (0.4 gives 40 % width); a
                            // finished level hides the bar.
                            if (L.progress < 1f)
                            {
                                progress.localScale = new Vector3(L.progress, 1, 1);
                            }
                            else
                            {
                                progress.localScale = Vector3.zero;
                            }
                        }
                        else
                        {
                            progress.localScale = Vector3.zero;
                        }
                    }
                }
            }
        }

        // While InputInterface.Clic() reports input, snapping and page turning are skipped for
        // this step.
        if (InputInterface.Clic())
            return;

        // Thresholds lie a tenth of the way toward each neighbour: (9*0 + -1500)/10 = -150 and
        // (9*0 + 1500)/10 = 150. Past -150 targets the next page unless already on the last, past
        // 150 targets the previous page unless on page 0.
        if (scrolling.anchoredPosition.x < ((9 * pageSnap[1] + pageSnap[2]) / 10) && page < ((cloudListLevels.GetNumberOfLevels() + 1) / NB_LEVEL_BY_PAGE))
            currentScrollPage = 2;
        else if (scrolling.anchoredPosition.x > ((9 * pageSnap[1] + pageSnap[0]) / 10) && page > 0)
            currentScrollPage = 0;
        else
            currentScrollPage = 1;

        // Moves 20 % of the remaining distance per fixed step, an exponential ease: at x = -400
        // heading for -1500, v = -220.
        float v = (pageSnap[currentScrollPage] - scrolling.anchoredPosition.x) * 0.2f;
        scrolling.anchoredPosition = new Vector3(scrolling.anchoredPosition.x + v, scrolling.anchoredPosition.y);

        // |v| < 2 means the strip is within 10 units of its target. At a neighbour snap the page
        // index changes, the strip jumps back to centre and Refresh refills the cells, so the
        // centre cells now hold the page that was scrolled in.
        if (Mathf.Abs(v) < 2)
        {
            if (currentScrollPage == 2)
            {
                // OnClickNext also plays a sound and, for non-search lists, requests the next page
                // from the cloud.
                OnClickNext();
                scrolling.anchoredPosition = new Vector3(pageSnap[1], scrolling.anchoredPosition.y);
                currentScrollPage = 1;
                Refresh();
            }
            if (currentScrollPage == 0)
            {
                OnClickPrevious();
                scrolling.anchoredPosition = new Vector3(pageSnap[1], scrolling.anchoredPosition.y);
                currentScrollPage = 1;
                Refresh();
            }
        }
    }

    public override void Exit()
    {
    }

    //---------------------------------------------------------------
    public void OnClickNext()
    {
        // The sound plays even when no list is loaded.
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

        if (cloudListLevels == null)
            return;

        page++;

        // Search lists request nothing here; the page only moves within the list already held.
        if (levelsType == LIST_LEVEL_TYPE.SEARCH)
        {
            //nothing more
        }
        else
        {
            Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetListLevelsCloud(levelsType, page, false));
        }

        // Same (count + 1) / 6 bound as FixedUpdate; the cloud request has already been sent with
        // the unclamped page.
        if (page > (cloudListLevels.GetNumberOfLevels() + 1) / NB_LEVEL_BY_PAGE)
            page = (cloudListLevels.GetNumberOfLevels() + 1) / NB_LEVEL_BY_PAGE;

        Refresh();
    }

    //---------------------------------------------------------------
    public void OnClickSelectNews()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_02_JUMP_1);

        // Switches a top-liked difficulty list back to its plain counterpart; other types are left
        // as they are.
        if (levelsType == LIST_LEVEL_TYPE.CLOUD_TOP_EASY)
            levelsType = LIST_LEVEL_TYPE.CLOUD_EASY;
        else if (levelsType == LIST_LEVEL_TYPE.CLOUD_TOP_NORMAL)
            levelsType = LIST_LEVEL_TYPE.CLOUD_NORMAL;
        else if (levelsType == LIST_LEVEL_TYPE.CLOUD_TOP_HARD)
            levelsType = LIST_LEVEL_TYPE.CLOUD_HARD;

        // Shows the cached list for the new type at page 0 first, then asks the cloud for its
        // first page.
        cloudListLevels = Data.instance.LoadListLevels(levelsType, false);
        page = 0;
        Refresh();
        Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetListLevelsCloud(levelsType, 0, false));
    }

    //---------------------------------------------------------------
    public void OnClickSelectBest()
    {
        // Only opens the period picker; OnClickBestOfDelay performs the switch.
        dialog_BestOf.SetActive(true);
        Game.Punch(dialog_BestOf);
    }

    //---------------------------------------------------------------
    public void OnClickSelectFavorites()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_02_JUMP_1);

        // Sort ignores sortBy for favorites, top and untested types, so this order applies only to
        // the other types.
        sortBy = PW_ListLevels.SORT_BY.FAVORITES;
        RefreshListLevels();
    }

    void RefreshListLevels()
    {
        // Takes the list Data holds for the type; when none is found the previous list is kept and
        // nothing is redrawn.
        cloudListLevels = Data.instance.FindListLevels(levelsType);

        if (cloudListLevels == null)
            return;

        Refresh();
    }

    //---------------------------------------------------------------
    public virtual void OnClickSortBy()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_02_JUMP_1);

        // Steps to the next SORT_BY value and wraps at COUNT: if COUNT were 4, value 3 would
        // become 0.
        sortBy = (PW_ListLevels.SORT_BY)(((int)sortBy + 1) % (int)PW_ListLevels.SORT_BY.COUNT);
        Refresh();
    }

    //---------------------------------------------------------------
    public void OnClickPrevious()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

        // Only clamps at 0; no cloud request is made for the previous page.
        page--;
        if (page < 0)
            page = 0;

        Refresh();
    }

    //---------------------------------------------------------------
    public void OnClickClose()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);

        // Favorites (and untested, which Init remaps) return to the play menu; every other type
        // returns to the catalog.
        switch (levelsType)
        {
            case LIST_LEVEL_TYPE.UNTESTED:
            case LIST_LEVEL_TYPE.CLOUD_FAVORITES:
                Process.SetState(typeof(StatePlayMenu));
                break;
            default:
                Process.SetState(typeof(StatePlayCatalog));
                break;
        }
    }

    //---------------------------------------------------------------
    public void OnGetListLevelsCloudResult(PWEvent evt)
    {
        // Re-sorts the list currently held, then re-reads the list for levelsType from Data and
        // redraws. On failure it only logs and keeps the current cells.
        if (evt.success)
        {
            Sort();
            RefreshListLevels();
        }
        else
        {
            Debug.LogError("OnGetParseListLevelsResult Failed");
        }
    }

    //---------------------------------------------------------------
    public void OnUpdateRemovedLevelResult(PWEvent evt)
    {
        if (evt.success)
        {
            // Redraws from Data's list after a removed-level update.
            RefreshListLevels();
        }
        else
        {
            Debug.LogError("Error retrieving files from cloud");
        }
    }

    void Refresh()
    {
        if (cloudListLevels == null)
            return;

        // Only plain difficulty lists get the Random cell in front.
        switch (levelsType)
        {
            case LIST_LEVEL_TYPE.CLOUD_EASY:
            case LIST_LEVEL_TYPE.CLOUD_NORMAL:
            case LIST_LEVEL_TYPE.CLOUD_HARD:
                nbRandom = 1;
                break;
            default:
                nbRandom = 0;
                break;
        }

        // The Random cell counts as an entry: 13 levels plus 1 gives 14, and 14 / 6 = 2 is the
        // highest page.
        if (page > (cloudListLevels.GetNumberOfLevels() + nbRandom) / NB_LEVEL_BY_PAGE)
            page = (cloudListLevels.GetNumberOfLevels() + nbRandom) / NB_LEVEL_BY_PAGE;

        Sort();

        // Starts one page back so cells 0-5 hold the previous page, 6-11 the current and 12-17 the
        // next. On page 0 the first six k are negative and those cells are hidden.
        int startLevel = (page - 1) * NB_LEVEL_BY_PAGE;


        for (int i = 0; i < NB_LEVEL_BY_PAGE * 3; ++i)
        {
            int k = startLevel + i;

            if (k >= 0 && k < cloudListLevels.GetNumberOfLevels() + nbRandom)
            {
                PW_Level level = null;
                GameObject goCell = levelBox[i];

                // The first nbRandom entries have no level; SetCellule draws a null level as the
                // Random cell.
                if (k >= nbRandom)
                {
                    level = cloudListLevels.GetLevel(k - nbRandom);
                }

                SetCellule(goCell, level);
            }
            else
            {
                // Out-of-range slots are hidden, such as the previous page when page is 0 or the
                // tail after the last level.
                levelBox[i].SetActive(false);
            }

        }

        // The left arrow shows only after the first page; the right arrow is always shown.
        buttonLeft.SetActive(!(page == 0));
        buttonRight.SetActive(true);

        string typeLevel = "PAGE";
        // Labels use the list's own levelType; types not listed here, such as search, keep "PAGE".
        // Top variants get a heart prefix.
        switch (cloudListLevels.levelType)
        {
            case LIST_LEVEL_TYPE.CLOUD_EASY:
                typeLevel = Local.Get("EASY");
                break;
            case LIST_LEVEL_TYPE.CLOUD_TOP_EASY:
                typeLevel = "♥ " + Local.Get("EASY");
                break;
            case LIST_LEVEL_TYPE.CLOUD_NORMAL:
                typeLevel = Local.Get("MEDIUM");
                break;
            case LIST_LEVEL_TYPE.CLOUD_TOP_NORMAL:
                typeLevel = "♥ " + Local.Get("MEDIUM");
                break;
            case LIST_LEVEL_TYPE.CLOUD_HARD:
                typeLevel = Local.Get("HARD");
                break;
            case LIST_LEVEL_TYPE.CLOUD_TOP_HARD:
                typeLevel = "♥ " + Local.Get("HARD");
                break;
            case LIST_LEVEL_TYPE.UNTESTED:
                typeLevel = "UNTESTED";
                break;
            case LIST_LEVEL_TYPE.CLOUD_FAVORITES:
                typeLevel = Local.Get("FAVORITES");
                break;
            case LIST_LEVEL_TYPE.CLOUD_TOP:
                typeLevel = Local.Get("TOP");
                break;
        }
        // Shows the page one-based: page 0 is displayed as "... 1".
        textPager.text = typeLevel + " " + (1 + page).ToString();

        UnlockAchievements();
    }

    void UnlockAchievements()
    {
        // Unlocks once a favorites list with ten or more levels is shown.
        if (cloudListLevels.levelType == LIST_LEVEL_TYPE.CLOUD_FAVORITES && cloudListLevels.GetNumberOfLevels() >= 10)
        {
            SteamInterface.Instance.UnlockAchievement((int)SteamInterface.ACHIEVEMENT.FAN_OF_PW);
        }
    }

    void SetCellule(GameObject cellule, PW_Level level)
    {
        // Cell objects are reused across pages, so every child is set for both the level case and
        // the Random case.
        cellule.SetActive(true);

        Image image = cellule.GetComponent<Image>();
        if (image != null)
        {
            // Blue for the Random cell and for cached levels, green for levels not in the cache.
            if (level == null || level.IsInCache())
            {
                image.color = Game.instance.PW_Blue;
            }
            else
            {
                image.color = Game.instance.PW_Green;
            }
        }

        RawImage rawImage = cellule.GetComponentInChildren<RawImage>();
        if (rawImage != null)
        {
            if (level == null)
            {
                rawImage.texture = texture2DRandom;
            }
            else
            {
                // Uses the first page's background when it is already loaded; otherwise LoadThumb
                // is handed rawImage to fill.
                PW_Page page = level.GetFirstPage();
                if (page != null
                    && page.pageData != null
                    && page.pageData.textureBackground != null)
                {
                    rawImage.texture = page.pageData.textureBackground;
                }
                else
                {
                    level.LoadThumb(rawImage);
                }
            }
        }

        Transform progress = cellule.transform.Find("progress");
        if (progress != null)
        {
            // Hidden here; FixedUpdate scales it for the current page's cells.
            progress.localScale = Vector3.zero;
        }

        Transform nbpages = cellule.transform.Find("nbpages");
        if (nbpages != null)
        {
            // The page-count badge appears only for multi-page levels, e.g. "x3".
            if (level != null && level.GetNumberOfPages() > 1)
            {
                nbpages.gameObject.SetActive(true);
                Text text = nbpages.GetComponentInChildren<Text>();
                text.text = "x" + level.GetNumberOfPages();
            }
            else
            {
                nbpages.gameObject.SetActive(false);
            }
        }

        Transform check = cellule.transform.Find("check");
        if (check != null)
        {
            if (level != null)
            {
                // The check mark shows whether ScoreInterface records a win for the level.
                check.gameObject.SetActive(ScoreInterface.instance.IsWin(level));
            }
            else
            {
                check.gameObject.SetActive(false);
            }
        }

        Transform mode = cellule.transform.Find("mode");

        if (mode != null)
        {
            if (level == null)
            {
                mode.gameObject.SetActive(false);
            }
            else
            {
                // Only the two modes that have a sprite show an icon; every other mode hides it.
                switch (level.config.mode)
                {
                    case LEVEL_MODE.MARIO_KILL_ALL_BLUE:
                        mode.gameObject.SetActive(true);
                        mode.GetComponent<Image>().sprite = spriteModeKillBlue;
                        break;

                    case LEVEL_MODE.MARIO_LEAVE_SHEET:
                        mode.gameObject.SetActive(true);
                        mode.GetComponent<Image>().sprite = spriteModeEscape;
                        break;

                    default:
                        mode.gameObject.SetActive(false);
                        break;
                }
            }
        }

        Transform title = cellule.transform.Find("mask");
        if (title != null)
        {
            Image itemDescriptionImage = title.GetComponent<Image>();
            // Grey by default, teal once the player has a best score, and red for rejected levels
            // (checked last, so it takes precedence). Alpha is then forced to 0.7 because the
            // three-argument teal Color has alpha 1.
            Color c = new Color(0.5f, 0.5f, 0.5f, 0.7f);
            if (level != null && level.myBestScore > 0)
            {
                c = new Color(0.1f, 0.3f, 0.4f);
            }
            if (level != null && level.status == PW_Level.STATUS.REJECTED)
            {
                c = Game.instance.PW_Red;
            }
            c.a = 0.7f;
            itemDescriptionImage.color = c;

            Transform maskSub = title.Find("title");
            Text textTitle = maskSub.GetComponent<Text>();
            // The Random cell shows the localized word "Random" instead of a level name.
            if (textTitle != null)
            {
                if (level == null)
                    textTitle.text = Local.Get("Random");
                else
                    textTitle.text = level.name;
            }

            Transform nbRun = title.transform.Find("Runs");
            if (nbRun != null)
            {
                // Run and like counters are hidden at zero and for the Random cell.
                if (level == null || level.runs < 1)
                {
                    nbRun.gameObject.SetActive(false);
                }
                else
                {
                    nbRun.gameObject.SetActive(true);
                    Text text = nbRun.GetComponentInChildren<Text>();
                    if (text != null)
                    {
                        text.text = level.runs.ToString();
                    }
                }
            }

            Transform nbLikes = title.transform.Find("Likes");
            if (nbLikes != null)
            {
                if (level == null || level.likes < 1)
                {
                    nbLikes.gameObject.SetActive(false);
                }
                else
                {
                    nbLikes.gameObject.SetActive(true);
                    Text text = nbLikes.GetComponentInChildren<Text>();
                    if (text != null)
                    {
                        text.text = level.likes.ToString();
                    }
                }
            }
        }
    }

    //---------------------------------------------------------------
    void OnClickLevel(int nbLevel)
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

        if (cloudListLevels == null)
            return;

        // nbLevel is the cell's index within the visible page, and k is the list index: page 1,
        // cell 2, nbRandom 1 gives 6 + 2 - 1 = 7, matching Refresh. k == -1 happens only for the
        // Random cell (page 0, cell 0, nbRandom 1).
        int k = page * NB_LEVEL_BY_PAGE + nbLevel - nbRandom;
        if (k == -1)
        {
            LoadRandomLevel();
        }
        else
        {
            PW_Level level = cloudListLevels.GetLevel(k);

            // A level with no pages yet triggers a forced reload of the page instead of opening
            // its details.
            if (level.GetNumberOfPages() > 0)
            {
                // Passes the level and the list type to the detail state as extras.
                Process.SetState(typeof(StateDetailLevel), level, levelsType);
            }
            else
            {
                OnClickForceReload();
            }
        }
    }

    //---------------------------------------------------------------
    void LoadRandomLevel()
    {
        // Asks the cloud for a random level of the list's type; GetRandomLevelResult handles the
        // reply. The achievement unlocks when the request starts, whatever the outcome.
        Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetRandomLevel(cloudListLevels.levelType));
        SteamInterface.Instance.UnlockAchievement((int)SteamInterface.ACHIEVEMENT.DISCOVER_NEW_CLOUD_LEVEL);
    }

    //---------------------------------------------------------------
    public void GetRandomLevelResult(PWEvent evt)
    {
        if (evt.success)
        {
            // On failure nothing happens and the list stays open.
            PW_Level level = evt.param1 as PW_Level;
            Process.SetState(typeof(StateLoadLevel), level);
        }
    }

    public void OnClickForceReload()
    {
        // Same request as Init, but with the last argument true.
        Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetListLevelsCloud(levelsType, page, true));
    }

    //-----------------------------------------------
    void OnGUI()
    {
        // Debug-only overlay showing the level count and the list type.
        if (Game.instance != null && Game.IsDebugMode)
        {
            GUIStyle style = new GUIStyle();
            style.normal.textColor = Color.black;

            if (cloudListLevels != null)
            {
                // offset += 15 runs before each label, placing them at 215 and 230.
                int offset = 200;

                GUI.Label(Game.MyRect(10, offset += 15, 500, 50), "NbLevels = " + cloudListLevels.GetNumberOfLevels(), style);
                GUI.Label(Game.MyRect(10, offset += 15, 500, 50), "Type = " + levelsType, style);
            }
        }
    }

    void Sort()
    {
        // Top lists always sort by likes, untested by reverse creation date and favorites by
        // update date; only the remaining types use sortBy.
        switch (levelsType)
        {
            case LIST_LEVEL_TYPE.CLOUD_TOP:
            case LIST_LEVEL_TYPE.CLOUD_TOP_EASY:
            case LIST_LEVEL_TYPE.CLOUD_TOP_NORMAL:
            case LIST_LEVEL_TYPE.CLOUD_TOP_HARD:
                cloudListLevels.Sort(PW_ListLevels.SORT_BY.LIKE);
                break;
            case LIST_LEVEL_TYPE.UNTESTED:
                cloudListLevels.Sort(PW_ListLevels.SORT_BY.REVERSE_CREATE_DATE);
                break;
            case LIST_LEVEL_TYPE.CLOUD_FAVORITES:
                cloudListLevels.Sort(PW_ListLevels.SORT_BY.UPDATE_DATE);
                break;
            default:
                cloudListLevels.Sort(sortBy);
                break;
        }
    }

    public void GetListLevelsSearchResult(PWEvent evt)
    {
        if (evt.success)
        {
            // A successful search replaces the held list and stores it in Data; a failed one
            // leaves for the catalog.
            cloudListLevels = evt.param1 as PW_ListLevels;
            Data.instance.SetListLevels(cloudListLevels);
            Refresh();
        }
        else
        {
            Process.SetState(typeof(StatePlayCatalog));
        }
    }

    public void OnClickBestOfDelay(string delay)
    {
        // Any delay string other than "all", "3" or "1" keeps the three-month default.
        var btype = GoogleCloudInterface.BEST_OF_DELAY.THREE_MONTHS;

        switch (delay)
        {
            case "all":
                btype = GoogleCloudInterface.BEST_OF_DELAY.ALL_TIME;
                break;
            case "3":
                btype = GoogleCloudInterface.BEST_OF_DELAY.THREE_MONTHS;
                break;
            case "1":
                btype = GoogleCloudInterface.BEST_OF_DELAY.ONE_MONTH;
                break;
        }

        //send log to GA
        GoogleAnalytics.LogEvent("BestOf", btype.ToString(), string.Empty, -33333);

        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_02_JUMP_1);

        // Mirror of OnClickSelectNews: a plain difficulty type becomes its top variant.
        if (levelsType == LIST_LEVEL_TYPE.CLOUD_EASY)
            levelsType = LIST_LEVEL_TYPE.CLOUD_TOP_EASY;
        else if (levelsType == LIST_LEVEL_TYPE.CLOUD_NORMAL)
            levelsType = LIST_LEVEL_TYPE.CLOUD_TOP_NORMAL;
        else if (levelsType == LIST_LEVEL_TYPE.CLOUD_HARD)
            levelsType = LIST_LEVEL_TYPE.CLOUD_TOP_HARD;

        // Draws the cached top list at page 0 and closes the dialog before requesting the top list
        // for the chosen period.
        cloudListLevels = Data.instance.LoadListLevels(levelsType, false);
        page = 0;
        Refresh();

        dialog_BestOf.SetActive(false);

        Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetListLevelsTop(levelsType, btype, false));
    }
}
