/*
 * A menu button on a character's detail page that works in one of three modes: skin, power or full
 * unlock. Access_ChoosePlayer binds it with both Set overloads and then calls Refresh. Refresh
 * fills in the labels, sprites and price tags for the mode. It then colours the button and its
 * dropdown panel blue or red, depending on unlock state and on whether the player's score reaches
 * unlockValue. Clicks toggle the dropdown, asking the owner to close sibling panels. They also
 * record a PlayerPrefs key named by GetUnlockName as "seen", then either apply a choice or open an
 * unlock dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class Access_ButtonSkin : MonoBehaviour
{
    /// <summary>
    /// Selects which branch runs in Refresh, GetUnlockName and OnClick_ButtonSkin(int).
    /// </summary>
    public enum MODE{
        SKIN, POWER, FULL
    };
    
    /// <summary>
    /// Used for the score lookup and for log text.
    /// </summary>
    private PLAYER_TYPE playerType; // set

    public Skin skin; // set
    public GameObject panel;

    public Image imagePanel;
    public Image imagePanelTriangle;

    /// <summary>
    /// Each entry's parent object is shown or hidden according to how many sets the skin has.
    /// </summary>
    public Image[] imageChoices;

    /// <summary>
    /// Entry i marks set i+1 as locked. OnClick_ButtonSkin(int) reads this active state back to
    /// choose between applying the set and opening the unlock dialog.
    /// </summary>
    public GameObject[] imageCoins;

    public Image imageMainChoice;

    public Text textSkinName; // child
    public Text text_unlockPrice;
    public Text text_unlockPowerTitle;
    public Text text_unlockPowerDesc;

    public GameObject gameObject_new;
    public GameObject gameObject_locked;

    /// <summary>
    /// Compared with the player's score in Refresh. A score below it shows the lock overlay and
    /// forces red.
    /// </summary>
    public float unlockValue; // set
    public MODE mode;

    public GameObject gameObject_container;
    
    public Text textUnlock;
    public Image imageMainButton;

    private Access_ChoosePlayer access_ChoosePlayer;
    private PlayerControlMario playerControlMario;

    void Start()
    {
        // The dropdown starts hidden.
        ClosePanel();
    }

    public void ClosePanel()
    {
        panel.SetActive(false);
    }

    public void Set(Skin skin, PLAYER_TYPE playerType)
    {
        this.skin = skin;
        this.playerType = playerType;
    }

    /// <summary>
    /// Must run before Refresh in POWER or FULL mode and before any click, because those paths
    /// dereference both fields.
    /// </summary>
    public void Set(Access_ChoosePlayer access_ChoosePlayer, PlayerControlMario playerControlMario)
    {
        this.access_ChoosePlayer = access_ChoosePlayer;
        this.playerControlMario = playerControlMario;
    }

    /// <summary>
    /// unlocked starts true and any branch can clear it. The final colour after the score check
    /// depends only on this flag.
    /// </summary>
    public void Refresh()
    {
        bool unlocked = true;
        // Score of the player
        PLAYER_TYPE playerType = this.playerType;
        float score = GameFlowService.instance.GetPlayerScore(playerType);

        // ---- BUILD SKIN:
        if (mode == MODE.SKIN)
        {
            // Without a skin the container is hidden and the method returns early, so the lock
            // check and colouring are skipped.
            if(skin==null)
            {
                this.gameObject_container.SetActive(false);
                return;
            }
            this.gameObject_container.SetActive(true);
            // Set Title
            textSkinName.text = skin.GetName();

            // Set Choices
            int i = 0;
            // The first loop fills slots up to the smaller of the set count and the slot count.
            // The second loop continues from the same i to hide the remaining slots. For example,
            // 3 sets and 5 slots show slots 0–2 and hide slots 3–4.
            for (; i < skin.sets.Length && i < imageChoices.Length; i++)
            {
                imageChoices[i].sprite = skin.sets[i].sprite_menu;
                imageChoices[i].transform.parent.gameObject.SetActive(true);
            }
            for (; i < imageChoices.Length; i++)
            {
                imageChoices[i].transform.parent.gameObject.SetActive(false);
            }

            RectTransform rectTransform = panel.GetComponent<RectTransform>();
            // Panel height is 20 plus 100 per set, so 3 sets give 320.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 20 + 100 * skin.sets.Length);

            // Set Image
            int skinValue = Game.instance.gameData.GetSkinValue(skin);
            // A stored value of -1 is treated as the first set.
            if (skinValue == -1) skinValue = 0;
            if (skinValue >= 0 && skinValue < skin.sets.Length)
            {
                imageMainChoice.sprite = skin.sets[skinValue].sprite_menu;
            }
            else
            {
                // An out-of-range value is logged, and set 0 is shown instead when any sets exist.
                Debug.LogError("Skin " + playerType + " value out of range " + skinValue);
                if (skin.sets.Length > 0) imageMainChoice.sprite = skin.sets[0].sprite_menu;
            }

            // Check unlock

            for (i = 0; i < imageCoins.Length && i < skin.sets.Length - 1; i++)
            {
                // Set 0 needs no unlock, so coin i stands for set i+1 and the loop stops before
                // the last index. The key is the unlock name with the set number appended, such as
                // the name plus "1" for the second set.
                if (GameFlowService.instance.IsUnlocked(GetUnlockName() + (i + 1)))
                {
                    imageCoins[i].SetActive(false);
                }
                else
                {
                    imageCoins[i].SetActive(true);

                    if (i + 1 < skin.sets.Length)
                    {
                        Text price = imageCoins[i].GetComponentInChildren<Text>();
                        int p = skin.sets[i + 1].GetPrice();

                        // The price is halved with integer division while the player's full-unlock
                        // key exists, so 25 becomes 12.
                        if (PlayerPrefs.HasKey(Unlocking.GetUnlockNameFull(playerControlMario.type)))
                            p /= 2;

                        price.text = p.ToString();
                    }
                    // A single locked set is enough to turn the whole button red.
                    unlocked = false;
                }
                
            }
        }
        else if(mode == MODE.POWER)
        {
            POWER_TYPE playerPower = playerControlMario.playerPower;
            // A player with no power hides the container.
            if (playerPower != POWER_TYPE.NONE)
            {
                PowerDef powerDef = PlayerInterface.instance.FindPowerDef(playerPower);
                if (powerDef != null)
                {
                    this.gameObject_container.SetActive(true);
                    // Both texts are localized by the power's enum name; the description key adds
                    // " desc".
                    text_unlockPowerTitle.text = Local.Get(powerDef.power.ToString());
                    text_unlockPowerDesc.text = Local.Get(powerDef.power.ToString() + " desc");
                    imageMainChoice.sprite = powerDef.icon;
                    if (!GameFlowService.instance.IsUnlocked(playerPower))
                    {
                        this.textUnlock.text = Local.Get("UNLOCK");
                        unlocked = false;
                        // The coin is shown only when the array holds exactly one element; any
                        // other length is logged.
                        if (imageCoins.Length == 1)
                            this.imageCoins[0].SetActive(true);
                        else
                            Debug.LogError("Incomplet skin imageCoins[0]");
                        int p = Prices.GetPrice(powerDef.power);
                        if (PlayerPrefs.HasKey(Unlocking.GetUnlockNameFull(playerControlMario.type)))
                            p /= 2;
                        text_unlockPrice.text = p.ToString();
                    }
                    else
                    {
                        this.textUnlock.text = Local.Get("OK");
                        this.imageCoins[0].SetActive(false);
                    }
                    
                    
                }
                else
                {
                    Debug.LogError("Cannot find PowerDef in PlayerInterface script " + playerControlMario.type + " " + playerPower);
                    this.gameObject_container.SetActive(false);
                }
            }
            else this.gameObject_container.SetActive(false);
        }
        else
        {

            // In full mode, STICKMAN hides the container and returns before the score check.
            if (playerControlMario.type == PLAYER_TYPE.STICKMAN)
            {
                gameObject_container.SetActive(false);
                return;
            }
            
            this.gameObject_container.SetActive(true);
            // Full mode counts as locked until its key exists, whatever its stored value.
            if (!PlayerPrefs.HasKey(GetUnlockName()))
            {
                unlocked = false;
            }
                
        }

        // Check Locked
        if (score < unlockValue)
        {
            imageMainButton.color = Game.instance.PW_Red;
            this.gameObject_locked.SetActive(true);
            this.gameObject_new.SetActive(false);
            unlocked = false;
        }
        else
        {
            // A score that reaches unlockValue hides the lock. The "new" badge then shows until
            // the first click writes the key.
            imageMainButton.color = Game.instance.PW_Blue;
            this.gameObject_locked.SetActive(false);
            if(PlayerPrefs.HasKey(GetUnlockName()))
            {
                this.gameObject_new.SetActive(false);
            }
            else
            {
                this.gameObject_new.SetActive(true);
            }
        }

        // This overwrites the colour set just above, so the button ends up blue only when nothing
        // cleared unlocked.
        Color c = unlocked ? Game.instance.PW_Blue : Game.instance.PW_Red;
        this.imageMainButton.color = c;

        imagePanel.color = c;
        imagePanelTriangle.color = c;

    }

    /// <summary>
    /// Returns the PlayerPrefs key for the mode: the power's name, the player's full-unlock name,
    /// or the skin's own name. An empty string is returned when SKIN mode has no skin.
    /// </summary>
    public string GetUnlockName()
    {
        if (mode == MODE.POWER)
        {
            return Unlocking.GetUnlockName(playerControlMario.playerPower);
        }
        if (mode == MODE.FULL)
        {
            return Unlocking.GetUnlockNameFull(playerControlMario.type);
        }
        if (skin == null)
        {
            Debug.Log("NULL skin on " + mode + " " + gameObject.name);
            return string.Empty;
        }
        return skin.GetUnlockName();
    }

    /// <summary>
    /// Deletes this button's key, restores the skin to set 0, and closes the panel. The debug RESET
    /// in Access_ChoosePlayer calls it.
    /// </summary>
    public void Reset()
    {
        string uniqueName = GetUnlockName();
        PlayerPrefs.DeleteKey(uniqueName);
        if (skin != null)
        {
            skin.Reset();
            skin.Apply(0);
        }

        this.ClosePanel();

    }


    #region buttonsDelegate

    /// <summary>
    /// A locked button only shakes. The first click stores the key as 1, hides "new" and refreshes
    /// the owner, which refreshes this button again. The panel then toggles; opening it first
    /// closes the other buttons' panels and scales it up from zero height over 0.5 s.
    /// </summary>
    public void OnClick_ButtonSkin()
    {
        if(gameObject_locked.activeInHierarchy)
        {
            Game.Shake(gameObject_locked);
            return;
        }
        if (!PlayerPrefs.HasKey(GetUnlockName()))
        {
            PlayerPrefs.SetInt(GetUnlockName(), 1);
            gameObject_new.SetActive(false);
            access_ChoosePlayer.Refresh();
        }
        if (panel.activeInHierarchy)
        {
            ClosePanel();
        }
        else
        {
            access_ChoosePlayer.ClosePanels(this);
    
            panel.SetActive(true);
            iTween.ScaleFrom(this.panel, new Vector3(1, 0f, 1), 0.5f);
        }
    }

    /// <summary>
    /// skinValue 0 is the first set and is never checked against a coin. For a higher value, an
    /// active coin at skinValue-1 means the set is locked, so the dialog opens instead of applying
    /// the set.
    /// </summary>
    public void OnClick_ButtonSkin(int skinValue)
    {
        if(this.mode == MODE.POWER)
        {
            
            if(this.playerControlMario.playerPower==POWER_TYPE.NONE)
            {
                Debug.LogError("No power for " + this.playerControlMario.type);
                return;
            }
            if (!GameFlowService.instance.IsUnlocked(this.playerControlMario.playerPower))
            {
                // A locked power opens the unlock dialog and leaves the panel open.
                GameFlowService.instance.OpenUnlockDialogPower(this.playerControlMario.type);
                return ;
            }
            else
                ClosePanel();
        }
        else if (this.mode == MODE.SKIN)
        {
            if (this.skin == null)
            {
                Debug.LogError("OnClick_ButtonSkin: skin not initialized");
                return;
            }
            if (skinValue > 0 && imageCoins[skinValue - 1].activeInHierarchy)
            {
                GameFlowService.instance.OpenUnlockDialogSkin(skin, skinValue);
                return;
            }
            else
            {
                // The skin is applied and the choice stored before Refresh, so Refresh reads the
                // new value for the main image.
                skin.Apply(skinValue);

                Game.instance.gameData.SetSkinValue(skin, skinValue);
                this.Refresh();
            }
        }
        else if (this.mode == MODE.FULL)
        {
            Debug.Log("Unlocking Full Mode of " + this.playerType);
            // The key is written with value 0; Refresh and the click handler test only whether the
            // key exists.
            PlayerPrefs.SetInt(GetUnlockName(), 0);
            access_ChoosePlayer.Refresh();
        }
        else
        {
            Debug.LogError("OnClick_ButtonSkin: No way to be here");
        }

    }





    #endregion



}
