/*
 * Settings screen state. Init reads the country list from a text resource once, hides the picker
 * and key dialog, hooks the native keyboard height listener, and then Refresh copies the stored
 * user profile, country flag, video quality and key-button visibility into the widgets. Edits stay
 * in the input fields and in currentGeoCode until OnClickClose checks them, writes the accepted
 * values to the user data, saves and switches to the main menu. The country picker cells are built
 * the first time OnClickPays opens the list, and each cell reports its code back through
 * OnClickOnePays. OnGUI draws an immediate-mode debug panel whose visibility starts from the
 * debug-mode flag read in Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using AdvancedInputFieldPlugin;

public class StateConfig : StateProcess
{
    /// <summary>
    /// Scroll offset of the debug panel, passed back into GUI.BeginScrollView on every OnGUI call
    /// so the scroll position carries over between frames.
    /// </summary>
    public Vector2 scrollPosition = Vector2.zero;
    /// <summary>
    /// Running vertical cursor for the debug labels; OnGUI resets it to 0 and advances it by the
    /// font size before each label.
    /// </summary>
    int labelY = 1000;
    /// <summary>
    /// Init overwrites this with the debug-mode flag, so the initial true only applies before Init
    /// runs.
    /// </summary>
    private bool showPanel = true;

    public Text text_ClearCache;

    public Text text_Pays;
    public RawImage image_PaysFlag;

    public InputField inputField_Login;
    public InputField inputField_Mail;
    public InputField inputField_Year;

    /// <summary>
    /// One selectable country: a code and a display name read from the countries resource; the "Not
    /// set" entry has an empty code.
    /// </summary>
    public class Pays
    {
        public string geoCode;
        public string name;
        public Pays(string _geoCode, string _name)
        {
            this.geoCode = _geoCode;
            this.name = _name;
        }
    }
    /// <summary>
    /// Sorts by name but puts an entry with an empty code ahead of the others, so "Not set" ends up
    /// at index 0, which OnClickPays relies on.
    /// </summary>
    public class ComparePays : IComparer<Pays>
    {
        public int Compare(Pays x, Pays y)
        {
            if (x.geoCode == String.Empty)
            {
                return -1;
            }

            if(y.geoCode == String.Empty)
            {
                return 1;
            }

            // String.Compare with two strings uses the current culture's ordering.
            return String.Compare(x.name, y.name);
        }
    }

    public GameObject gameObject_paysScrollRect;
    public GameObject gameObject_paysCellulePrefab;
    /// <summary>
    /// Null until the first Init; it is kept afterwards, so later visits skip the file parse.
    /// </summary>
    List<Pays> listPays;
    /// <summary>
    /// Country chosen on this screen: copied from user data in Init, changed by OnClickOnePays, and
    /// written back only by OnClickClose.
    /// </summary>
    String currentGeoCode = String.Empty;

    /// <summary>
    /// Set when the picker cells are first created so reopening the list reuses them instead of
    /// adding a second set.
    /// </summary>
    bool paysLoaded;

    public Image image_Audio;
    public Image image_Music;

    public GameObject button_Push;

    public Text textAudio;
    public Text textMusic;
    public Texture defaultFlag;
    public GameObject gameObject_scrollBar;

    public GameObject gameObject_360p;
    public GameObject gameObject_720p;
    public GameObject videoQualityContainer;

    public AdvancedInputField advancedInputField_Key;

    public GameObject keyCodeButton;
    public GameObject gameObject_DialogKey;

    /// <summary>
    /// Runs on each entry to this state.
    /// </summary>
    public override void Init()
    {
        // Build list country
        showPanel = Game.IsDebugMode;
        if(listPays == null)
        {
            listPays = new List<Pays>();

            // First choice
            Pays unknown = new Pays(String.Empty, "Not set");
            listPays.Add(unknown);

            // Read file
            TextAsset countries = (TextAsset)Resources.Load("countries", typeof(TextAsset));
            // The resource holds one "code:name" pair per line; empty lines and lines starting
            // with '#' are skipped.
            System.IO.StringReader reader = new System.IO.StringReader(countries.text);
            if (reader != null)
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length < 1)
                    {
                        continue;
                    }
                    if (line[0] == '#')
                    {
                        continue;
                    }
                    // A count of 2 keeps any later colons in the name: "AB:Name: Extra" gives code
                    // "AB" and name "Name: Extra". A line with no colon gives one part and is
                    // skipped.
                    String[] split = line.Split(new char[] { ':' }, 2);
                    if (split == null || split.Length < 2)
                    {
                        continue;
                    }

                    listPays.Add(new Pays(split[0], split[1]));
                }
            }

            // Alpha order min->max
            ComparePays comparePays = new ComparePays();
            // Sorting after every line is added moves the empty-code "Not set" entry to the front.
            listPays.Sort(comparePays);
        }
        

        gameObject_DialogKey.SetActive(false);

        // OnClickClose compares this copy with the stored country to decide whether anything
        // changed.
        currentGeoCode = Game.instance.gameData.user.country;
        gameObject_paysScrollRect.SetActive(false);
        gameObject_scrollBar.SetActive(false);

        textAudio.text = Local.Get("AUDIO");
        textMusic.text = Local.Get("MUSIC");

        text_ClearCache.text = Local.Get("CLEAR CACHE");

        // The check images mirror the current audio and music switches.
        image_Audio.gameObject.SetActive(AudioInterface.instance.audioEnable);
        image_Music.gameObject.SetActive(AudioInterface.instance.musicEnable);

        // Subscribe to next time it appears
        if (NativeKeyboardManager.Keyboard != null)
            NativeKeyboardManager.Keyboard.AddKeyboardHeightChangedListener(OnKeyboardHeightChanged);

        // Refresh comes last because it reads currentGeoCode, which is set just above.
        Refresh();
    }

    /// <summary>
    /// Copies user data and settings into the widgets. It is called from Init, from
    /// OnClickVideoSize and after a key is accepted.
    /// </summary>
    public void Refresh()
    {
        // The key-entry button shows only while the silver version is still locked and the remote
        // key_button_enable flag is on.
        if (GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION) == false && FirebaseInterface.key_button_enable == true)
        {
            keyCodeButton.SetActive(true);
        }
        else
        {
            keyCodeButton.SetActive(false);
        }

        if (String.IsNullOrEmpty( Game.instance.gameData.user.name))
        {
            inputField_Login.text = String.Empty;
        }
        else
        {
            inputField_Login.text = Game.instance.gameData.user.name;
        }

        // The mail is shown only when it is set and does not contain the fixed domain checked
        // here; otherwise the field keeps whatever text it had.
        if (Game.instance.gameData.user.mail != null
            && Game.instance.gameData.user.mail.Contains("@game.example") == false)
        {
            inputField_Mail.text = Game.instance.gameData.user.mail;
        }

        // -1 means no birth year is stored, and the field then shows the localized prompt.
        if (Game.instance.gameData.user.year != -1)
        {
            inputField_Year.text = Game.instance.gameData.user.year.ToString();
        }
        else
        {
            inputField_Year.text = Local.Get("Year of birth");
        }
        

        // Only two-letter codes are looked up. The flag path is "flags/" plus the lowercase code,
        // so "AB" loads "flags/ab". If no entry matches or the texture is missing, the flag and
        // label keep their previous values.
        if (    (currentGeoCode != null)
            &&  (currentGeoCode.Length == 2))
        {
            // Search country geoCode
            for (int i = 0; i < listPays.Count; i++)
            {
                Pays pys = listPays[i];

                if (pys.geoCode == currentGeoCode)
                {
                    Texture texflag = Resources.Load("flags/" + pys.geoCode.ToLower(), typeof(Texture)) as Texture;
                    if(texflag != null)
                    {
                        image_PaysFlag.texture = texflag;
                        text_Pays.text = pys.name;
                    }
                }
            }
        }
        else
        {
            image_PaysFlag.texture = defaultFlag;
            text_Pays.text = Local.Get("Country");
        }

        // At most one quality marker is active: for 360 or 720 the matching one shows, and any
        // other value hides both.
        gameObject_360p.SetActive(YoutubeInterface.instance.videoSize == 360);
        gameObject_720p.SetActive(YoutubeInterface.instance.videoSize == 720);
    }

    /// <summary>
    /// Closes the picker and removes the keyboard listener Init added, so repeated visits do not
    /// stack handlers.
    /// </summary>
    public override void Exit()
    {
        gameObject_paysScrollRect.SetActive(false);
        gameObject_scrollBar.SetActive(false);

        if (NativeKeyboardManager.Keyboard != null)
            NativeKeyboardManager.Keyboard.RemoveKeyboardHeightChangedListener(OnKeyboardHeightChanged);
    }

    /// <summary>
    /// Cancel first closes an open country picker and leaves the screen only when the picker is
    /// already closed.
    /// </summary>
    public void Update()
    {
        // Return
        if (Input.GetButtonDown("Cancel") == true)
        {
            if(gameObject_paysScrollRect.activeInHierarchy == true)
            {
                // Close list
                gameObject_paysScrollRect.SetActive(false);
                gameObject_scrollBar.SetActive(false);
            }
            else
            {
                OnClickClose();
            }
        }
    }

    /// <summary>
    /// Leaves the screen. Values are checked and stored only when at least one field differs from
    /// the user data, but the local save and the switch to the main menu always happen.
    /// </summary>
    public void OnClickClose()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);

        // Check value
        if    ( (Game.instance.gameData.user.country != currentGeoCode)
             || (Game.instance.gameData.user.year.ToString() != inputField_Year.text)
             || (Game.instance.gameData.user.name != inputField_Login.text)
             || (Game.instance.gameData.user.mail != inputField_Mail.text)
             )
        {
            // The login must have at least 3 characters; with a shorter one, every edit, the
            // country included, is dropped.
            if (inputField_Login.text.Length > 2)
            {
                Game.instance.gameData.user.name = inputField_Login.text;

                // Check mail
                if (inputField_Mail.text.Length > 5 && inputField_Mail.text.Contains("@"))
                {
                    Game.instance.gameData.user.mail = inputField_Mail.text;
                }

                // Check year of birth
                int year;
                // "1985" is stored and sent to analytics. "1900" or the current year parses but
                // fails the range, which leaves the old year. Text that is not 4 digits or not a
                // number resets the year to -1.
                if (inputField_Year.text.Length == 4 && Int32.TryParse(inputField_Year.text, out year))
                {
                    if (year < DateTime.Now.Year && year > 1900)
                    {
                        Game.instance.gameData.user.year = year;

                        // Send it to UnityAnalytics
                        UnityEngine.Analytics.Analytics.SetUserBirthYear(year);
                    }
                }
                else
                {
                    Game.instance.gameData.user.year = -1;
                }

                Game.instance.gameData.user.country = currentGeoCode;
                // The upload coroutine runs on Game.instance rather than on this component.
                Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUser());
            }
        }
        // Saved on every close, including when nothing changed or the login was too short.
        Game.instance.gameData.Save();

        Process.SetState(typeof(StateMainMenu));
    }

    /// <summary>
    /// Toggles the country picker and its scrollbar.
    /// </summary>
    public void OnClickPays()
    {
        if (gameObject_paysScrollRect.activeInHierarchy == true)
        {
            // Close list
            gameObject_paysScrollRect.SetActive(false);
            gameObject_scrollBar.SetActive(false);
        }
        else
        {
            // Open list
            gameObject_paysScrollRect.SetActive(true);
            gameObject_scrollBar.SetActive(true);

            if (paysLoaded == false)
            {
                // Create list
                paysLoaded = true;
                // The cells go under the child named "Scrolling"; Find returns null if there is no
                // such child.
                Transform paysParentTransform = this.gameObject_paysScrollRect.transform.Find("Scrolling");

                RectTransform paysParentRectTransform = paysParentTransform.GetComponent<RectTransform>();
                RectTransform paysRectTransform = this.gameObject_paysCellulePrefab.GetComponent<RectTransform>();

                float pays_size_y = paysRectTransform.sizeDelta.y;

                // Modify RectTransform size
                paysParentRectTransform.sizeDelta = new Vector2
                (
                    paysParentRectTransform.sizeDelta.x,
                    // fixe height
                    listPays.Count * pays_size_y
                );

                for (int i = 0; i < listPays.Count; i++)
                {
                    Pays pys = listPays[i];

                    GameObject gameObject_paysCellule = GameObject.Instantiate(gameObject_paysCellulePrefab);
                    gameObject_paysCellule.transform.SetParent(paysParentTransform);

                    RectTransform rectTransform_cellule = gameObject_paysCellule.GetComponent<RectTransform>();
                    // Fix a BUG in 5.X
                    rectTransform_cellule.localScale = new Vector3(1, 1, 1);
                    // Cell i sits i cell-heights below the top: with a height of 40, index 3 is at
                    // -120.
                    rectTransform_cellule.anchoredPosition = new Vector2(0, -i * pays_size_y);

                    // Set name
                    Text t = gameObject_paysCellule.GetComponentInChildren<Text>();

                    // Set image flag
                    RawImage ri = gameObject_paysCellule.GetComponentInChildren<RawImage>();

                    // First is unknown country
                    if (i == 0)
                    {
                        t.text = Local.Get("Not set");
                        ri.texture = defaultFlag;
                    }
                    else
                    {
                        t.text = pys.name;
                        ri.texture = Resources.Load("flags/" + pys.geoCode.ToLower(), typeof(Texture)) as Texture;
                    }


                    // Callback
                    Button b = gameObject_paysCellule.GetComponent<UnityEngine.UI.Button>();
                    // Each cell is a fresh prefab instance, so clearing first leaves exactly one
                    // handler per button.
                    b.onClick.RemoveAllListeners();

                    // The code is copied into a local declared inside the loop and captured by the
                    // lambda, so each cell passes its own country code.
                    String geo = pys.geoCode;
                    b.onClick.AddListener(() => OnClickOnePays(geo));
                }
            }
        }
    }

    /// <summary>
    /// Closes the picker and shows the chosen country. Nothing is saved until OnClickClose. The
    /// "Not set" entry passes an empty code, which falls to the default-flag branch.
    /// </summary>
    public void OnClickOnePays(String pays)
    {
        gameObject_paysScrollRect.SetActive(false);
        gameObject_scrollBar.SetActive(false);

        this.currentGeoCode = pays;

        if (currentGeoCode.Length == 2)
        {
            // Search country geoCode
            for (int i = 0; i < listPays.Count; i++)
            {
                Pays pys = listPays[i];

                if (pys.geoCode == currentGeoCode)
                {
                    Texture texflag = Resources.Load("flags/" + pys.geoCode.ToLower(), typeof(Texture)) as Texture;
                    if (texflag != null)
                    {
                        image_PaysFlag.texture = texflag;
                        text_Pays.text = pys.name;
                    }
                }
            }
        }
        else
        {
            image_PaysFlag.texture = defaultFlag;
            text_Pays.text = Local.Get("Country");
        }
    }

    /// <summary>
    /// Redrawn on every GUI event. Labels are drawn inside a scroll view and the debug buttons
    /// outside it, and the OPEN/CLOSE toggle is shown to moderators, in debug mode, or while the
    /// panel is open.
    /// </summary>
    void OnGUI()
    {
        GUIStyle noir = new GUIStyle();
        noir.normal.textColor = Color.black;
        noir.fontSize = 18;
        noir.wordWrap = true;
        int size = noir.fontSize;

        int w = 700;
        int h = 700;

        if(showPanel == true)
        {
            // Debug
            scrollPosition = GUI.BeginScrollView(Game.MyRect(40, 40, 720, 400), scrollPosition, Game.MyRect(0, 0, 1000, h));

            // Each "labelY += size" moves the next label down one font height (18), and the bare
            // additions leave blank gaps between groups.
            labelY = 0;

            GUI.DrawTexture(Game.MyRect(0, 0, 920, h), Game.instance.textureWhite);
            GUI.Label(Game.MyRect(5, labelY += size, w, 40), "gameFlow = " + GameFlowService.instance, noir);

            labelY += (size * 3);

            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "session = " + Game.instance.gameData.user.session, noir);
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "uniqueIdentifier = " + NativeInterface.instance.GetAndroidID(), noir);
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "user = " + Game.instance.gameData.user, noir);
            labelY += size;
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "deviceModel/deviceName/deviceType = " + SystemInfo.deviceModel + "/" + SystemInfo.deviceName + "/" + SystemInfo.deviceType, noir);

            labelY += size;
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "AuthenticateInterface = " + AuthenticateInterface.status, noir);

            labelY += size;
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "IAPInterface = " + IAPInterface.status + " (" + IAPInterface.instance.GetInternalStatus() + ")", noir);
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "IAPInterface.error = " + IAPInterface.instance.error, noir);
            labelY += size;
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "PushInterface = " + PushInterface.status, noir);
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "PushInterface.pushToken = " + PushInterface.pushToken, noir);

            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "FirebaseInterface = " + FirebaseInterface.status, noir);
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "FirebaseInterface.video_delay = " + FirebaseInterface.video_delay, noir);
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "FirebaseInterface.monetary_inflation = " + FirebaseInterface.monetary_inflation, noir);

            labelY += size;
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "UnityAdsInterface.TimeToWait = " + UnityAdsInterface.instance.TimeToWait(), noir);

            labelY += size;
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "GoogleCloudInterface.working = " + GoogleCloudInterface.working, noir);
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "GoogleCloudInterface.accessToken = " + GoogleCloudInterface.accessToken, noir);

            labelY += size;
            GUI.Label(Game.MyRect(5, labelY += size, w, 30), "winByDay = " + GameFlowService.instance.RemainingWinByDay(), noir);

            GUI.EndScrollView();

            // counter is post-incremented, so the left-hand buttons stack at y 60 and 100.
            int counter = 0;
            
            if (GUI.Button(Game.MyRect(0, 60 + (40 * counter++), 40, 30), "NONE"))
            {
                // Both buttons choose which no-advert dialog StateVictory will show.
                StateVictory.popup_dialog_noadvert = StateVictory.DIALOG_ADVERT.DIALOG_NOADVERT_NONE;
            }
            if (GUI.Button(Game.MyRect(0, 60 + (40 * counter++), 40, 30), "FV"))
            {
                StateVictory.popup_dialog_noadvert = StateVictory.DIALOG_ADVERT.DIALOG_NOADVERT_FULL_VERSION;
            }


            if (GUI.Button(Game.MyRect(50, 420, 95, 30), "Reset Prefs"))
            {
                // Wipes all PlayerPrefs and reloads game data from them. "Random ID" below does
                // the same, then assigns a new GUID and saves.
                PlayerPrefs.DeleteAll();
                Game.instance.gameData.Load();
            }

            if (GUI.Button(Game.MyRect(150, 420, 95, 30), "Random ID"))
            {
                PlayerPrefs.DeleteAll();
                Game.instance.gameData.Load();
                Game.instance.gameData.user.ID = Guid.NewGuid().ToString();
                Game.instance.gameData.Save();
            }

            if (GUI.Button(Game.MyRect(350, 420, 95, 30), "LOAD Local"))
            {
                Debug.Log("LOAD Local");

                // Sets the "pureColor" pref to 30, then loads the local level list into Data and
                // writes it back to file.
                PlayerPrefs.SetInt("pureColor", 30);

                PW_ListLevels localLevels = PW_ListLevels.LoadFile(LIST_LEVEL_TYPE.LOCAL);
                Data.instance.SetListLevels(localLevels);
                localLevels.SaveFile();
            }

            // The role moves between USER_FREE and USER only when it currently holds the other of
            // the two, and only that change is uploaded.
            if (GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION) == true)
            {
                if (GUI.Button(Game.MyRect(450, 420, 95, 30), "Remove FV"))
                {
                    GameFlowService.instance.Relock(FLOW.SILVER_VERSION);

                    // Back to user
                    if (Game.instance.gameData.user.role == USER_ROLE.USER)
                    {
                        Game.instance.gameData.user.role = USER_ROLE.USER_FREE;
                        Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUserType());
                    }
                }
            }
            else
            {
                if (GUI.Button(Game.MyRect(450, 420, 95, 30), "SILVER VERSION"))
                {
                    GameFlowService.instance.Unlock(FLOW.SILVER_VERSION);

                    // Upgrade
                    if (Game.instance.gameData.user.role == USER_ROLE.USER_FREE)
                    {
                        Game.instance.gameData.user.role = USER_ROLE.USER;
                        Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUserType());
                    }
                }
            }
            
            if (GameFlowService.instance.IsUnlocked(FLOW.GOLD_VERSION) == true)
            {
                // Works like the silver pair above, at a different height.
                if (GUI.Button(Game.MyRect(450, 220, 95, 30), "Remove GV"))
                {
                    GameFlowService.instance.Relock(FLOW.GOLD_VERSION);

                    // Back to user
                    if (Game.instance.gameData.user.role == USER_ROLE.USER)
                    {
                        Game.instance.gameData.user.role = USER_ROLE.USER_FREE;
                        Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUserType());
                    }
                }
            }
            else
            {
                if (GUI.Button(Game.MyRect(450, 220, 95, 30), "GOLD VERSION"))
                {
                    GameFlowService.instance.Unlock(FLOW.GOLD_VERSION);

                    // Upgrade
                    if (Game.instance.gameData.user.role == USER_ROLE.USER_FREE)
                    {
                        Game.instance.gameData.user.role = USER_ROLE.USER;
                        Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUserType());
                    }
                }
            }

            if (GUI.Button(Game.MyRect(450, 320, 95, 30), "SAVE USER"))
            {
                // Forces the USER role and uploads the whole user record.
                Game.instance.gameData.user.role = USER_ROLE.USER;
                Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUser());
            }

            if (GUI.Button(Game.MyRect(550, 420, 95, 30), "Send Notif 0 in 30s"))
            {
                // Schedules native alarm id 0 to fire after 30 seconds; the button below cancels
                // the same id.
                NativeInterface.instance.setAlarm(0, "Notification 0", "Click Here 0", 30);
            }
            if (GUI.Button(Game.MyRect(550, 380, 95, 30), "Remove Notif 0"))
            {
                NativeInterface.instance.removeAlarm(0);
            }

            if (GUI.Button(Game.MyRect(650, 420, 95, 30), (Game.IsDebugMode == true) ? "Debug OFF" : "Debug ON"))
            {
                // Flips the stored debug flag and keeps the panel open.
                showPanel = true;
                Game.instance.gameData.debugMode = !Game.IsDebugMode;
            }

            h = labelY + (size * 3);
        }

        // Button SHOW/HIDE
        if (Game.instance.gameData.user.IsModerator() == true || Game.IsDebugMode == true || showPanel == true)
        {
            // Toggles showPanel, which takes effect on the next GUI pass.
            if (GUI.Button(Game.MyRect(700, 40, 60, 50), (showPanel == true) ? "CLOSE" : "OPEN"))
            {
                showPanel = !showPanel;
            }
        }
    }

    public void OnClickAudio()
    {
        // The switch returns the new state, which drives the check image.
        image_Audio.gameObject.SetActive(AudioInterface.instance.SwitchAudio());
    }
    public void OnClickMusic()
    {
        image_Music.gameObject.SetActive(AudioInterface.instance.SwitchMusic());
    }

    public void OnClickPush()
    {
    }

    // 720 or 360
    public void OnClickVideoSize(int videoSize)
    {
        // Stores the size in YoutubeInterface and in the "videoSize" pref, then Refresh updates
        // the 360/720 markers.
        YoutubeInterface.instance.videoSize = videoSize;
        PlayerPrefs.SetInt("videoSize", videoSize);

        Refresh();
    }

    public void OnClick_ClearCache()
    {
        Data.instance.ClearCache();
    }

    public void OnClickKey()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        // Opens the key dialog with a punch animation.
        gameObject_DialogKey.SetActive(true);

        Game.Punch(gameObject_DialogKey);
    }

    // Use this to custom UIs that depend on a native keyboard's height
    public void OnKeyboardHeightChanged(int height)
    {
        // (Re)Adjust our custom UI when it's needed
        RectTransform rt = gameObject_DialogKey.GetComponent<RectTransform>();
        RectTransform pt = gameObject_DialogKey.transform.parent.GetComponent<RectTransform>();

        // original (bottom-)anchored position for our custom UI outside the screen
        // now it's easy to calculate how far up it should stand by a simple formula keyboardTopPos + (height-rt.rect.height)/2
        //
        //      -----_pt_h/2---------    <- screenTopPos
        //
        //         rt_h/2 <- height
        //               v
        //        _____________________  <- keyboardTopPos
        // finalPos.y :::::::::::::::::
        //                    _________..._   <- rt_anchoredPosition (identity is (0,0))
        //                   |         ...|
        //                   |         ...| <- rt_h
        //                   |_________...|
        //
        //      -----0----------------     <- pt_worldY (new relative position of rt in pt)
        //
        //      ---------_pt_h/2---------   <- screenBottomPos
        //

        // Convert `height` from pixels to points
        Vector2 heightPointsDiff;
        // Converts the screen point (0, height) into the parent's local space using the canvas
        // camera, so pixels become canvas units.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(pt, Vector2.up * height, pt.GetComponentInParent<Canvas>().worldCamera, out heightPointsDiff);

        // See formula in the diagram above
        float finalPos = 0.5f * pt.rect.height + heightPointsDiff.y;
        // Clamping at 0 stops the dialog from dropping below its resting place when the keyboard
        // is low or hidden.
        float offsetY = Mathf.Max(0, finalPos - 0.5f * (pt.rect.height - rt.rect.height));

        rt.anchoredPosition = Vector2.up * offsetY;
    }

    /// <summary>
    /// Callback for KeysInterface.CheckKey. On success it closes the dialog, confirms the silver
    /// purchase through IAPInterface and refreshes the screen; on failure it shows a toast and
    /// punches the dialog.
    /// </summary>
    private void CheckKeyResult(bool success)
    {
        if(success == true)
        {
            AndroidNativeFunctions.ShowToast("OK! Full Version activated.");
            gameObject_DialogKey.SetActive(false);

            // In game purchase
            IAPInterface.instance.PurchaseConfirmed(IapProduct.SILVER_VERSION);

            Refresh();
        }
        else
        {
            AndroidNativeFunctions.ShowToast("Incorrect key");
            Game.Punch(gameObject_DialogKey);
        }
    }

    public void OnClickKeyOK()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        String key = this.advancedInputField_Key.Text;
        // The typed key is normalized by FormatKey before it is checked.
        key = StringUtil.FormatKey(key);

        // The check runs as a coroutine on this component, and the dialog is hidden right away
        // without waiting for the result.
        StartCoroutine(KeysInterface.CheckKey(key, CheckKeyResult));
        gameObject_DialogKey.SetActive(false);
    }
}
