/*
 * Keeps the player's persistent progress and wallet (diamonds, campaign season and episode,
 * per-player scores, unlock flags, creation slots) in one GameFlow object, and drives the header,
 * unlock, purchase and notification UI from it. Awake sets the static instance, then loads the
 * saved state and the daily win counter. Buy and unlock requests are opened by the
 * OpenUnlockDialog methods, which store an UnlockRequest; BuyDialog_OK later reads that request,
 * charges diamonds through ConsumeDiamonds and records the unlock. Changes only raise saveRequest
 * or localSaveRequest, and Update writes the serialized state to PlayerPrefs at most once per
 * frame.
 */
using AssemblyCSharp;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameFlowService : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; other scripts reach this service through it, and GetPlayerScore and
    /// RefreshRank call back through it as well.
    /// </summary>
    static public GameFlowService instance = null;

    /// <summary>
    /// States of the head notification in notifList: it slides in, stays shown, then slides out and
    /// is removed.
    /// </summary>
    private enum NOTIF_STATUS
    {
        OPENING,
        WAITING,
        CLOSING,
    }

    /// <summary>
    /// One queued notification; time is set when the panel finishes opening and starts the WAITING
    /// delay.
    /// </summary>
    private class WaitingNotif
    {
        public NOTIF_STATUS status;
        public float time;
        public Sprite icon;
    }

    /// <summary>
    /// When true, the unlock and buy paths write their steps to the log.
    /// </summary>
    private bool debug = false;

    public const int FULL_XP = 1000;

    /// <summary>
    /// Dialog for features unlocked by reaching a later season; OpenUnlockDialog fills it for
    /// CREATE, EASY, NORMAL and HARD.
    /// </summary>
    [Header("--- Unlock from Auto ---")]
    public GameObject unlockAuto_dialog;
    public GameObject unlockAuto_skip;
    public Text unlockAuto_title;
    public Text unlockAuto_desc;
    public Text text_unlockAuto_skip;

    /// <summary>
    /// Shared diamond-price dialog; its confirm button leads to BuyDialog_OK, which acts on
    /// unlockRequest.
    /// </summary>
    [Header("--- Unlock from IAP ---")]
    public GameObject unlock_dialog;
    public Text unlock_buttonText;
    public Text unlock_buttonNo;
    public Text unlock_price;

    /// <summary>
    /// Badge shown by ShowStats while the "newPlayer" PlayerPrefs key exists; SetProgress writes
    /// that key.
    /// </summary>
    [Header("--- Unlock from Campaign ---")]
    public GameObject unlock_dialogNewPlayer;
    public Text unlock_titleSeason;
    public Image unlock_iconSeason;

    [Header("--- Congratulations ---")]
    public GameObject dialog_WellDone;
    public Text text_WellDone1;
    public Text text_WellDone2;
    public Text text_WellDoneTitle;

    [Header("--- Player Select ---")]
    public Access_ChoosePlayer access_ChoosePlayer;

    /// <summary>
    /// Pending purchase set by the OpenUnlockDialog methods and cleared by BuyDialog_OK only on
    /// success, so a failed payment keeps it for a retry.
    /// </summary>
    private UnlockRequest unlockRequest = null;

    [Header("--- Header ---")]
    public GameObject gameObject_rank;
    public GameObject gameObject_diamonds;
    public GameObject gameObject_newPlayer;
    public Text textDiamonds;
    public Image imageRank;
    public Image imageLevelBar;
    public Text textRankName;
    public Text textRankSeason;

    [Header("--- Diamonds Pre Prod ---")]
    public GameObject gameobjectDiamondsPreProd;
    public Text textDiamondsPreProd;

    /// <summary>
    /// All persistent state; ToString serializes it for Save and Load(string) restores it.
    /// </summary>
    private GameFlow gameFlow = new GameFlow();
    /// <summary>
    /// Starts true, so the first Update writes the freshly loaded state back once.
    /// </summary>
    private bool localSaveRequest = true;
    /// <summary>
    /// Raised for purchases, unlocks and relocks; Update clears both flags when this one is set.
    /// </summary>
    private bool saveRequest = false;
    /// <summary>
    /// Wins still allowed today; LoadWinByDay sets it and WinByDay counts it down.
    /// </summary>
    private int winByDay = 5;
    public const int WIN_BY_DAY = 5;
    /// <summary>
    /// Today as whole days since DateTime's default value; compared with the stored "dateWinByDay".
    /// </summary>
    private int dateWinByDate = 0;

    public bool refreshRequest = false;

    /// <summary>
    /// Product chosen in debug mode, kept until PurchaseOK confirms it.
    /// </summary>
    private IapProduct tmpIapProduct;
    public const int RANKS_COUNT = 16;
    /// <summary>
    /// Y positions of dialog_Notif when closed and open; FixedUpdate slides between them.
    /// </summary>
    [HideInInspector]
    public float closeSwitch = 0f;
    [HideInInspector]
    public float openSwitch = 0f;
    /// <summary>
    /// speed scales the slide rate; delayOpen is how many seconds an opened notification stays
    /// before it closes by itself.
    /// </summary>
    private const float speed = 2f;
    private const float delayOpen = 5f;

    /// <summary>
    /// Restores today's win allowance. If the stored day is today or later and a count exists, that
    /// count is kept (a count above WIN_BY_DAY is reset to 0). Otherwise the allowance goes back to
    /// WIN_BY_DAY and today is stored. Example: saved day yesterday with 2 left gives 5 today;
    /// saved day today with 2 left stays 2.
    /// </summary>
    private void LoadWinByDay()
    {
        TimeSpan t = (DateTime.Now - new DateTime());
        dateWinByDate = t.Days;
        if (PlayerPrefs.HasKey("dateWinByDay"))
        {
            int loadDate = PlayerPrefs.GetInt("dateWinByDay");
            if (loadDate >= dateWinByDate && PlayerPrefs.HasKey("winByDay"))
            {
                winByDay = PlayerPrefs.GetInt("winByDay");
                if (winByDay > WIN_BY_DAY)
                {
                    winByDay = 0;
                    PlayerPrefs.SetInt("winByDay", winByDay);
                }
                return;
            }
        }
        winByDay = WIN_BY_DAY;
        PlayerPrefs.SetInt("dateWinByDay", dateWinByDate);
        PlayerPrefs.SetInt("winByDay", WIN_BY_DAY);
    }

    /// <summary>
    /// Takes one win from today's allowance and persists it right away; at 0 it stays 0.
    /// </summary>
    public void WinByDay()
    {
        if (winByDay > 0)
        {
            winByDay--;
            PlayerPrefs.SetInt("winByDay", winByDay);
        }
    }

    public int RemainingWinByDay()
    {
        return winByDay;
    }

    public int GetDiamonds()
    {
        return gameFlow.diamonds;
    }

    /// <summary>
    /// Returns 0 for a type outside STICKMAN..COUNT-1, 1 for every player once GOLD_VERSION is
    /// unlocked, else the stored score clamped to 0..1.
    /// </summary>
    public float GetPlayerScore(PLAYER_TYPE playerType)
    {
        if (playerType < PLAYER_TYPE.STICKMAN || playerType >= PLAYER_TYPE.COUNT)
        {
            return 0;
        }
        if (instance.IsUnlocked(FLOW.GOLD_VERSION))
        {
            return 1;
        }
        return Mathf.Clamp01(gameFlow.players[(int)playerType]);
    }

    /// <summary>
    /// Same range check as GetPlayerScore; a valid score is stored unclamped, queued for a local
    /// save, and the header bar is redrawn.
    /// </summary>
    public void SetPlayerScore(PLAYER_TYPE playerType, float score)
    {
        if (playerType < PLAYER_TYPE.STICKMAN || playerType >= PLAYER_TYPE.COUNT)
        {
            return;
        }
        localSaveRequest = true;
        gameFlow.players[(int)playerType] = score;
        instance.RefreshRank();
    }

    /// <summary>
    /// Maps season and episode to a linear index with 7 episodes per season and returns how far the
    /// current stage lies between start and target, clamped to 0..1. Example: start S1E1 is index
    /// 0, target S3E1 is 14, current S2E4 is 10, giving 10/14, about 0.71.
    /// </summary>
    public float PercentTo(int _season, int _episode, int start_season = 1, int start_episode = 1)
    {
        int start = (start_season - 1) * 7 + (start_episode - 1);
        int end = (_season - 1) * 7 + (_episode - 1);
        int current = (gameFlow.season - 1) * 7 + (gameFlow.episode - 1);
        float percent = (float)(current - start) / (float)(end - start);
        return Mathf.Clamp01(percent);
    }

    /// <summary>
    /// A negative argument refreshes the rank; -1 also swaps in the real diamond count. A value of
    /// 0 or more is shown as given, for example a count mid-animation, without touching the rank.
    /// </summary>
    public void ShowStats(int diamondsToShow = -1)
    {
        bool refreshRank = diamondsToShow < 0;
        if (diamondsToShow == -1)
        {
            diamondsToShow = gameFlow.diamonds;
        }

        if (PlayerPrefs.HasKey("newPlayer"))
        {
            gameObject_newPlayer.SetActive(true);
        }
        else
        {
            gameObject_newPlayer.SetActive(false);
        }

        // The diamond counter pops (scale 2 easing back to 1 over 1.5 s) only when the header was
        // hidden and the shown number changes.
        if (gameObject_rank.activeInHierarchy == false)
        {
            gameObject_rank.SetActive(true);
            if (textDiamonds.text != diamondsToShow.ToString())
            {
                gameObject_diamonds.transform.localScale = Vector3.one * 2.0f;
                iTween.ScaleTo(gameObject_diamonds, Vector3.one, 1.5f);
            }
        }

        textDiamonds.text = diamondsToShow.ToString();
        if (refreshRank)
        {
            RefreshRank();
        }
    }

    /// <summary>
    /// Fills the header from the current player: name or "---" without a user name, player icon,
    /// season label, and a level bar scaled by the player score. If no player object is found, only
    /// the bar is set, from the episode: episode 4 gives 3/7, about 0.43.
    /// </summary>
    public void RefreshRank()
    {
        PLAYER_TYPE myPlayer = GetCurrentPlayerType();
        PlayerControlMario pcm = PlayerInterface.instance.FindPlayer(myPlayer);
        if (pcm != null)
        {
            if (Game.instance.gameData == null || Game.instance.gameData.user == null || string.IsNullOrEmpty(Game.instance.gameData.user.name))
            {
                textRankName.text = "---";
            }
            else
            {
                textRankName.text = Game.instance.gameData.user.name;
            }
            imageRank.gameObject.SetActive(true);
            imageRank.sprite = pcm.icon;
            textRankSeason.text = Local.Get("Season") + " " + gameFlow.season.ToString();
            float score = instance.GetPlayerScore(myPlayer);
            imageLevelBar.rectTransform.localScale = new Vector3(score, 1.0f, 1.0f);
        }
        else
        {
            imageLevelBar.rectTransform.localScale = new Vector3((gameFlow.episode - 1.0f) / 7.0f, 1.0f, 1.0f);
        }
    }

    /// <summary>
    /// Only requests the save; unlike ResetProgress it raises no UI refresh.
    /// </summary>
    public void ResetCampaign()
    {
        gameFlow.episode = 1;
        gameFlow.season = 1;
        saveRequest = true;
    }

    public int GetUnlockedSeason()
    {
        return gameFlow.season;
    }

    public int GetUnlockedEpisode()
    {
        return gameFlow.episode;
    }

    /// <summary>
    /// True for campaign levels at or beyond the unlocked stage, not only the exact one. With S2E3
    /// unlocked, S2E3, S2E5 and S3E1 return true, S2E2 and S1E7 return false; non-campaign levels
    /// always return false.
    /// </summary>
    public bool IsLatestUnlocked(PW_Level level)
    {
        if (level.status != PW_Level.STATUS.CAMPAIGN)
        {
            return false;
        }

        int unlockedSeason = GetUnlockedSeason();
        int unlockedEpisode = GetUnlockedEpisode();
        if (Campaign.GetSeason(level.campaign) < unlockedSeason)
        {
            return false;
        }

        if (Campaign.GetSeason(level.campaign) > unlockedSeason)
        {
            return true;
        }

        if (Campaign.GetEpisode(level.campaign) < unlockedEpisode)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Formats the unlocked stage with two-digit numbers, e.g. season 2 episode 3 gives "S02E03".
    /// </summary>
    public string GetUnlockedStage()
    {
        return "S" + gameFlow.season.ToString("00") + "E" + gameFlow.episode.ToString("00");
    }

    /// <summary>
    /// Progress only moves forward. Stages are ranked as season*8+episode, so S2E7 (23) is passed
    /// by S3E1 (25) but an older stage is ignored. Reaching a new season of 14 or less stores it
    /// under "newPlayer" for the header badge.
    /// </summary>
    public void SetProgress(int _season, int _episode)
    {
        if (((gameFlow.season * 8) + gameFlow.episode) < ((_season * 8) + _episode))
        {
            if (_season > gameFlow.season)
            {
                if (_season <= 14)
                {
                    PlayerPrefs.SetInt("newPlayer", _season);
                }
            }
            gameFlow.season = _season;
            gameFlow.episode = _episode;

            localSaveRequest = true;
            refreshRequest = true;
            RefreshRank();
        }
    }

    public void ResetProgress()
    {
        gameFlow.season = 1;
        gameFlow.episode = 1;
        localSaveRequest = true;
        refreshRequest = true;
    }

    /// <summary>
    /// Runs the confirm flow for a flow with no dialog and returns true only when the request was
    /// cleared, meaning the purchase went through.
    /// </summary>
    public bool BuyDialog_OK(FLOW specificFlow)
    {
        unlockRequest = new UnlockRequest();
        unlockRequest.unlockFlow = specificFlow;
        BuyDialog_OK();
        return unlockRequest == null;
    }

    /// <summary>
    /// Uses the pending unlockRequest. Skins, powers and players are charged here and written to
    /// gameFlow.unlocks; other flows go through Buy. Each success hides the dialog and clears the
    /// request. A failed payment returns early with the request and the dialog kept, after
    /// ConsumeDiamonds has opened the purchase page.
    /// </summary>
    public void BuyDialog_OK()
    {
        if (unlockRequest == null)
        {
            Debug.LogError("No unlock request filled");
            return;
        }
        if (debug) Debug.Log("BuyDialog_OK " + unlockRequest.unlockFlow);

        if (unlockRequest.unlockFlow == FLOW.SKIN)
        {
            if (unlockRequest.unlockSkin == null)
            {
                Debug.LogError("No unlockSkin request filled");
                return;
            }
            // Price stays 0 when the skin has no set for this value; ConsumeDiamonds then succeeds
            // without charging.
            int price = 0;
            SkinSet skinSet = unlockRequest.unlockSkin.GetSet(unlockRequest.unlockSkinValue);
            if (skinSet != null)
            {
                // Holding the player's full-unlock key halves the skin price with integer division
                // (e.g. 75 becomes 37); OpenUnlockDialogSkin shows the same figure, so the two
                // must change together.
                string unlockFullName = Unlocking.GetUnlockNameFull(unlockRequest.playerType);
                if (PlayerPrefs.HasKey(unlockFullName))
                {
                    price = (int)(skinSet.GetPrice() / 2);
                }
                else
                {
                    price = skinSet.GetPrice();
                }
            }
            if (debug) Debug.Log("Price is " + price);
            if (!ConsumeDiamonds(price, "skin"))
            {
                if (debug) Debug.Log("not enough money (" + price + ")");
                return;
            }

            if (debug) Debug.Log("OK to pay (" + price + ")");
            string unlockStr = unlockRequest.unlockSkin.GetUnlockName(unlockRequest.unlockSkinValue);
            GoogleAnalytics.LogEvent("Unlock", unlockStr);
            saveRequest = true;
            if (debug) Debug.Log("gameFlow.unlocks["+ unlockStr + "] = true;");
            // The unlock is recorded before the skin is selected and applied, so the refreshed
            // player list already shows it as owned.
            gameFlow.unlocks[unlockStr] = true;
            Game.instance.gameData.SetSkinValue(unlockRequest.unlockSkin, unlockRequest.unlockSkinValue);
            access_ChoosePlayer.Refresh();
            unlockRequest.unlockSkin.Apply(unlockRequest.unlockSkinValue);
            unlock_dialog.SetActive(false);
            unlockRequest = null;
        }
        else if (unlockRequest.unlockFlow == FLOW.POWER)
        {
            if (unlockRequest.playerPower == POWER_TYPE.NONE)
            {
                Debug.LogError("No playerType request filled");
                return;
            }
            PowerDef powerDef = PlayerInterface.instance.FindPowerDef(unlockRequest.playerPower);
            int price = 0;
            if (powerDef != null)
            {
                // Same halving rule as skins; OpenUnlockDialogPower shows the price computed the
                // same way.
                price = Prices.GetPrice(powerDef.power);
                string unlockSpcecial = Unlocking.GetUnlockNameFull(unlockRequest.playerType);
                if (PlayerPrefs.HasKey(unlockSpcecial))
                {
                    price /= 2;
                }
            }
            if (!ConsumeDiamonds(price, "power"))
            {
                if (debug) Debug.Log("not enough money (" + price + ")");
                return;
            }

            if (debug) Debug.Log("OK to pay (" + price + ")");
            string unlockStr = Unlocking.GetUnlockName(unlockRequest.playerPower);
            GoogleAnalytics.LogEvent("Unlock", unlockStr);
            saveRequest = true;
            if (debug) Debug.Log("gameFlow.unlocks[" + unlockStr + "] = true;");
            gameFlow.unlocks[unlockStr] = true;
            access_ChoosePlayer.Refresh();
            unlock_dialog.SetActive(false);
            unlockRequest = null;
        }
        else if (unlockRequest.unlockFlow == FLOW.PLAYER)
        {
            if (unlockRequest.playerType == PLAYER_TYPE.INVALID)
            {
                Debug.LogError("No playerType request filled");
                return;
            }
            int price = Prices.GetPrice(unlockRequest.playerType);
            if (!ConsumeDiamonds(price, "player"))
            {
                if (debug) Debug.Log("not enough money (" + price + ")");
                return;
            }

            if (debug) Debug.Log("OK to pay (" + price + ")");
            string unlockStr = Unlocking.GetUnlockName(unlockRequest.playerType);
            GoogleAnalytics.LogEvent("Unlock", unlockStr);
            saveRequest = true;
            if (debug) Debug.Log("gameFlow.unlocks[" + unlockStr + "] = true;");
            gameFlow.unlocks[unlockStr] = true;
            access_ChoosePlayer.Refresh();
            unlock_dialog.SetActive(false);
            unlockRequest = null;
        }
        else if (Buy(unlockRequest.unlockFlow))
        {
            if (debug) Debug.Log("BuyDialog_OK " + unlockRequest.unlockFlow + " => OK");
            unlock_dialog.SetActive(false);
            if (unlockRequest.unlockFlow == FLOW.PUBLISH)
            {
                // The follow-up runs only when the active state is exactly that type; otherwise
                // the payment is taken and nothing else happens.
                if (Process.stateProcess.GetType() == typeof(StateBuildPublish))
                {
                    StateBuildPublish stateBuildPublish = Process.stateProcess as StateBuildPublish;
                    if (stateBuildPublish != null)
                    {
                        stateBuildPublish.DoPublish();
                    }
                }
            }
            else if (unlockRequest.unlockFlow == FLOW.NEXT_STAGE)
            {
                if (Process.stateProcess.GetType() == typeof(StateDetailLevel))
                {
                    StateDetailLevel stateDetailLevel = Process.stateProcess as StateDetailLevel;
                    if (stateDetailLevel != null)
                    {
                        stateDetailLevel.DoSkip();
                    }
                }
            }
            unlockRequest = null;
        }
        else
        {
            if (debug) Debug.Log("BuyDialog_OK " + unlockRequest.unlockFlow + " => FAILED");
        }
    }

    /// <summary>
    /// Routes a flow to its purchase; the default case charges Prices.GetPrice and returns true
    /// also when the flow was already unlocked or the silver version is owned.
    /// </summary>
    private bool Buy(FLOW flow)
    {
        if (debug) Debug.Log("Buy " + flow);
        switch(flow)
        {
            case FLOW.CREATE_SLOT:
                return BuyNewCreateSlot();
            case FLOW.PUBLISH:
                return BuyNewPublish();
            case FLOW.NEXT_STAGE:
                return BuyNextStage();
            default:
                return Unlock(flow, Prices.GetPrice(flow));
        }
    }

    /// <summary>
    /// Fills the request before the dialog shows so BuyDialog_OK can charge it; the price shown
    /// uses the same half-price rule as the charge.
    /// </summary>
    public void OpenUnlockDialogSkin(Skin skin, int skinValue)
    {
        unlockRequest = new UnlockRequest();
        unlockRequest.unlockFlow = FLOW.SKIN;
        unlockRequest.unlockSkin = skin;
        unlockRequest.playerType = skin.GetPlayerType();
        unlockRequest.unlockSkinValue = skinValue;
        unlock_dialog.SetActive(true);
        Game.Punch(unlock_dialog.gameObject);
        SkinSet skinSet = skin.GetSet(skinValue);
        if (skinSet != null)
        {
            int price = skinSet.GetPrice();
            string unlockFullName = Unlocking.GetUnlockNameFull(skin.GetPlayerType());
            if (PlayerPrefs.HasKey(unlockFullName))
            {
                price = (int)(skinSet.GetPrice() / 2);
            }
            unlock_price.text = price.ToString();
        }
        unlock_buttonText.text = Local.Get("UNLOCK");
        unlock_buttonNo.text = Local.Get("NO");
    }

    public void OpenUnlockDialogPlayer(PLAYER_TYPE playerType)
    {
        unlockRequest = new UnlockRequest();
        unlockRequest.unlockFlow = FLOW.PLAYER;
        unlockRequest.playerType = playerType;
        unlock_dialog.SetActive(true);
        Game.Punch(unlock_dialog.gameObject);
        unlock_price.text = Prices.GetPrice(playerType).ToString();
        unlock_buttonText.text = Local.Get("UNLOCK");
        unlock_buttonNo.text = Local.Get("NO");
    }

    /// <summary>
    /// Resolves the power from the player's object. When no PowerDef exists the dialog shows "--",
    /// and confirming then charges 0.
    /// </summary>
    public void OpenUnlockDialogPower(PLAYER_TYPE playerType)
    {
        Debug.Log("OpenUnlockDialogPower : " + playerType);
        PlayerControlMario pcm = PlayerInterface.instance.FindPlayer(playerType);
        POWER_TYPE pwType = pcm.playerPower;
        Debug.Log("OpenUnlockDialogPower : " + pwType);
        unlockRequest = new UnlockRequest();
        unlockRequest.unlockFlow = FLOW.POWER;
        unlockRequest.playerPower = pwType;
        unlockRequest.playerType = playerType;
        unlock_dialog.SetActive(true);
        Game.Punch(unlock_dialog.gameObject);
        PowerDef powerDef = PlayerInterface.instance.FindPowerDef(pwType);
        if (powerDef != null)
        {
            int price = Prices.GetPrice(powerDef.power);
            string unlockSpcecial = Unlocking.GetUnlockNameFull(playerType);
            if (PlayerPrefs.HasKey(unlockSpcecial))
            {
                price = (int)(price / 2);
            }
            unlock_price.text = price.ToString();
        }
        else
        {
            unlock_price.text = "--";
        }
        unlock_buttonText.text = Local.Get("UNLOCK");
        unlock_buttonNo.text = Local.Get("NO");
    }

    /// <summary>
    /// Shows the shared price dialog; a null label falls back to the localized "UNLOCK".
    /// </summary>
    void OpenDialog(int price, string unlockButtonStr = null)
    {
        unlock_dialog.SetActive(true);
        Game.Punch(unlock_dialog.gameObject);
        unlock_price.text = price.ToString();
        if (unlockButtonStr != null)
        {
            unlock_buttonText.text = unlockButtonStr;
        }
        else
        {
            unlock_buttonText.text = Local.Get("UNLOCK");
        }
        unlock_buttonNo.text = Local.Get("NO");
    }

    /// <summary>
    /// Every call replaces the pending request, even for season-locked flows that only show the
    /// auto-unlock message. Only CREATE offers the skip button.
    /// </summary>
    public void OpenUnlockDialog(FLOW flow)
    {
        if (debug) Debug.Log("OpenUnlockDialog " + flow);
        
        unlockRequest = new UnlockRequest();
        unlockRequest.unlockFlow = flow;
        unlockRequest.unlockSkin = null;

        switch (flow)
        {
            case FLOW.PUBLISH:
                OpenDialog(Prices.GetPrice(flow), Local.Get("PUBLISH"));
                break;
            case FLOW.NEXT_STAGE:
                // Shown price must match BuyNextStage, which charges the same
                // Prices.Inflation(30).
                OpenDialog(Prices.Inflation(30), Local.Get("SKIP"));
                break;
            case FLOW.CREATE_SLOT:
                OpenDialog(Prices.GetCreateSlotPrice());
                break;
            case FLOW.CREATE:
                unlockAuto_dialog.SetActive(true);
                unlockAuto_skip.SetActive(true);
                Game.Punch(unlockAuto_dialog.gameObject);
                unlockAuto_title.text = Local.Get("UNLOCK AT SEASON %s", "2");
                unlockAuto_desc.text = Local.Get("KEEP GOING IN ADVENTURE MODE!");
                text_unlockAuto_skip.text = Local.Get("SKIP TUTORIAL");
                break;
            case FLOW.EASY:
                unlockAuto_dialog.SetActive(true);
                unlockAuto_skip.SetActive(false);
                Game.Punch(unlockAuto_dialog.gameObject);
                unlockAuto_title.text = Local.Get("UNLOCK AT SEASON %s", "3");
                unlockAuto_desc.text = Local.Get("KEEP GOING IN ADVENTURE MODE!");
                text_unlockAuto_skip.text = Local.Get("SKIP TUTORIAL");
                break;
            case FLOW.NORMAL:
                unlockAuto_dialog.SetActive(true);
                unlockAuto_skip.SetActive(false);
                Game.Punch(unlockAuto_dialog.gameObject);
                unlockAuto_title.text = Local.Get("UNLOCK AT SEASON %s", "4");
                unlockAuto_desc.text = Local.Get("KEEP GOING IN ADVENTURE MODE!");
                text_unlockAuto_skip.text = Local.Get("SKIP TUTORIAL");
                break;
            case FLOW.HARD:
                unlockAuto_dialog.SetActive(true);
                unlockAuto_skip.SetActive(false);
                Game.Punch(unlockAuto_dialog.gameObject);
                unlockAuto_title.text = Local.Get("UNLOCK AT SEASON %s", "5");
                unlockAuto_desc.text = Local.Get("KEEP GOING IN ADVENTURE MODE!");
                break;
            default:
                OpenDialog(Prices.GetPrice(flow));
                break;
        }
    }

    public void HideStats()
    {
        gameObject_rank.SetActive(false);
    }

    /// <summary>
    /// A price equal to the balance succeeds and leaves 0. On success the diamonds are spent,
    /// counted in consumedDiamonds, saved and shown; otherwise the purchase page opens and nothing
    /// changes.
    /// </summary>
    public bool ConsumeDiamonds(int price, string action)
    {
        if (gameFlow.diamonds >= price)
        {
            GoogleAnalytics.SpendVirtualCurrency(action, price);
            gameFlow.diamonds -= price;
            gameFlow.consumedDiamonds += price;
            saveRequest = true;
            refreshRequest = true;
            ShowStats(-1);
            return true;
        }
        else
        {
            IAPInterface.instance.ShowPurchasePage();
            return false;
        }
    }

    /// <summary>
    /// Adds diamonds and logs earnings except for "purchase". Gains above 1 raise saveRequest,
    /// while single-diamond gains raise only localSaveRequest.
    /// </summary>
    public void AddDiamonds(int price, string action)
    {
        if (action != "purchase")
        {
            GoogleAnalytics.EarnVirtualCurrency(action, price);
        }
        gameFlow.diamonds += price;
        if (price > 1)
        {
            saveRequest = true;
        }
        else
        {
            localSaveRequest = true;
        }
        ShowStats();
    }

    /// <summary>
    /// A second instance logs an error but still replaces the singleton. Loading comes before
    /// LoadWinByDay, and both finish before any Start reads the state.
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("Not a null singleton!");
        }
        instance = this;
        Load();
        LoadWinByDay();
    }

    /// <summary>
    /// Shows the diamond count loaded in Awake and schedules a local reminder notification.
    /// </summary>
    private void Start()
    {
        textDiamonds.text = gameFlow.diamonds.ToString();
        RefreshRank();
        NativeInterface.instance.setAlarm(1, "New levels are waiting for you", "Click to play", 604800);
    }

    /// <summary>
    /// Both flags lead to the same PlayerPrefs write, and at most one write happens per frame;
    /// saveRequest wins and clears both.
    /// </summary>
    private void Update()
    {
        if (saveRequest)
        {
            saveRequest = false;
            localSaveRequest = false;
            Save(true);
        }
        if (localSaveRequest)
        {
            localSaveRequest = false;
            Save(false);
        }
    }

    /// <summary>
    /// Slide-in notification panel; notifList is its queue, and only the first entry is animated.
    /// </summary>
    public RectTransform dialog_Notif;
    List<WaitingNotif> notifList = new List<WaitingNotif>();

    public Image image_NotifIcon;
    /// <summary>
    /// Moves the head notification each physics step: it rises at speed*(openSwitch-closeSwitch)
    /// per second until above openSwitch, waits delayOpen seconds, then falls until below
    /// closeSwitch and is removed. Example: openSwitch 100 and closeSwitch 0 give 200 units per
    /// second, so opening takes about half a second. An entry without an icon is not animated.
    /// </summary>
    void FixedUpdate()
    {
        if (notifList.Count > 0)
        {
            WaitingNotif waitingNotif = notifList[0];
            if (waitingNotif.icon != null)
            {
                image_NotifIcon.sprite = waitingNotif.icon;
                switch (waitingNotif.status)
                {
                    case NOTIF_STATUS.OPENING:
                        dialog_Notif.Translate(0f, speed * (openSwitch - closeSwitch) * Time.deltaTime, 0f);
                        if (dialog_Notif.anchoredPosition.y > openSwitch)
                        {
                            waitingNotif.time = Time.time;
                            Game.Punch(dialog_Notif.gameObject);
                            waitingNotif.status = NOTIF_STATUS.WAITING;
                        }
                        break;
                    case NOTIF_STATUS.WAITING:
                        if (Time.time > (waitingNotif.time + delayOpen))
                        {
                            waitingNotif.status = NOTIF_STATUS.CLOSING;
                        }
                        break;
                    case NOTIF_STATUS.CLOSING:
                        dialog_Notif.Translate(0f, speed * (closeSwitch - openSwitch) * Time.deltaTime, 0f);
                        if (dialog_Notif.anchoredPosition.y < closeSwitch)
                        {
                            notifList.RemoveAt(0);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Gold version and season 14 or higher give DINO3D. Seasons 1 to 13 map to the enum value
    /// season-1, e.g. season 3 gives value 2.
    /// </summary>
    public PLAYER_TYPE GetLastUnlockedPlayerType()
    {
        if (instance.IsUnlocked(FLOW.GOLD_VERSION))
        {
            return PLAYER_TYPE.DINO3D;
        }
        PLAYER_TYPE playerType = PLAYER_TYPE.STICKMAN;
        if (gameFlow.season >= 14)
        {
            return PLAYER_TYPE.DINO3D;
        }
        else if(gameFlow.season > 0)
        {
            playerType = (PLAYER_TYPE)(gameFlow.season - 1);
        }
        return playerType;
    }

    /// <summary>
    /// Falls back to STICKMAN while no game data is loaded.
    /// </summary>
    public PLAYER_TYPE GetCurrentPlayerType()
    {
        PLAYER_TYPE playerType = PLAYER_TYPE.STICKMAN;
        if (Game.instance.gameData != null)
        {
            playerType = Game.instance.gameData.playerType;
        }
        return playerType;
    }

    /// <summary>
    /// Writes gameFlow's serialized form to PlayerPrefs under "save"; Update calls it through the
    /// request flags.
    /// </summary>
    public void Save(bool onlineSave)
    {
        PlayerPrefs.SetString("save", ToString());
    }

    public void SaveUserType()
    {
        Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUserType()); 
    }

    /// <summary>
    /// With no "save" key the defaults in gameFlow remain.
    /// </summary>
    public void Load()
    {
        if (PlayerPrefs.HasKey("save"))
        {
            Load(PlayerPrefs.GetString("save"));
        }
        else
        {
            Debug.Log("Nothing to load => first time?");
        }
    }

    public bool Load(string json)
    {
        return gameFlow.Load(json);
    }

    public override string ToString()
    {
        return gameFlow.ToString();
    }

    /// <summary>
    /// Removes an unlock key and requests a save; an unknown key is ignored.
    /// </summary>
    private void Relock(string unlockName)
    {
        if (unlockName == null)
        {
            Debug.LogError("Relock: Null param");
            return;
        }
        if (gameFlow.unlocks.ContainsKey(unlockName))
        {
            gameFlow.unlocks.Remove(unlockName);
            saveRequest = true;
        }
    }

    public void Relock(FLOW flow)
    {
        Relock(flow.ToString());
    }

    public void Relock(PLAYER_TYPE playerType)
    {
        Relock(Unlocking.GetUnlockName(playerType));
    }

    public void Relock(Skin skin, int skinIndex)
    {
        string unlockName = skin.GetUnlockName(skinIndex);
        Relock(unlockName);
    }

    public void Relock(POWER_TYPE playerPower)
    {
        string unlockName = Unlocking.GetUnlockName(playerPower);
        Relock(unlockName);
    }


    /// <summary>
    /// Rewarded video goes to the ad service. In debug mode a confirmation panel labelled with the
    /// product appears and PurchaseOK completes it. Otherwise the store purchase starts.
    /// </summary>
    public void Purchase(IapProduct iapProduct)
    {
        if (iapProduct == IapProduct.VIDEO)
        {
            GoogleAnalytics.LogEvent("Click", "IAP", "video");
            UnityAdsInterface.instance.ShowInterstitial("rewardedVideo");
        }
        else
        {
            if (Game.IsDebugMode)
            {
                tmpIapProduct = iapProduct;
                gameobjectDiamondsPreProd.SetActive(true);
                switch (iapProduct)
                {
                    case IapProduct.DISCOUNT_VERSION:
                        textDiamondsPreProd.text = "Silver Version";
                        break;
                    case IapProduct.SILVER_VERSION:
                        textDiamondsPreProd.text = "Silver Version";
                        break;
                    case IapProduct.GOLD_VERSION:
                        textDiamondsPreProd.text = "Gold Version";
                        break;
                    case IapProduct.DIAMONDS_400:
                        textDiamondsPreProd.text = "400";
                        break;
                    case IapProduct.DIAMONDS_1000:
                        textDiamondsPreProd.text = "1000";
                        break;
                    case IapProduct.DIAMONDS_2000:
                        textDiamondsPreProd.text = "2000";
                        break;
                }
            }
            else
            {
                IAPInterface.instance.Purchase(iapProduct);
            }
        }
    }

    public void OnClick_Purchase(IapProductDescriptor iapProductDescriptor)
    {
        IapProduct iapProduct = iapProductDescriptor.iapProduct;
        Purchase(iapProduct);
    }

    /// <summary>
    /// Confirms the product stored by the last debug-mode Purchase.
    /// </summary>
    public void PurchaseOK()
    {
        gameobjectDiamondsPreProd.SetActive(false);
        IAPInterface.instance.PurchaseConfirmed(tmpIapProduct);
    }

    /// <summary>
    /// Owning the silver version or an earlier unlock returns true without charging. A price of 0
    /// or less, including the default -1, unlocks for free. Otherwise the price must be paid, and
    /// on failure nothing is recorded.
    /// </summary>
    public bool Unlock(FLOW flow, int price = -1)
    {
        if (gameFlow.unlocks.ContainsKey(IapProductExtension.GetProductID(IapProduct.SILVER_VERSION)))
        {
            return true;
        }
        if (gameFlow.unlocks.ContainsKey(flow.ToString()) && gameFlow.unlocks[flow.ToString()])
        {
            if (debug) Debug.Log("already unlocked (" + flow + ")");
            return true;
        }
        if (price > 0 && !ConsumeDiamonds(price, flow.ToString()))
        {
            if (debug) Debug.Log("not enough money (" + flow + ")");
            return false;
        }
        GoogleAnalytics.LogEvent("Unlock", flow.ToString());
        saveRequest = true;
        // Unlocking PUBLISH while the campaign level list is running also opens the congratulation
        // dialog.
        if (flow == FLOW.PUBLISH && Process.GetProcess<StateListLevelsCampaign>() != null)
        {
            dialog_WellDone.SetActive(true);
            text_WellDone1.text = Local.Get("YOU CAN NOW CREATE YOUR OWN WORLD.");
            text_WellDone2.text = Local.Get("TAKE A SHEET OF PAPER AND 4 COLOR MARKERS");
            text_WellDoneTitle.text = Local.Get("CONGRATULATION");
        }
        if (flow == FLOW.SKIN)
        {
            SteamInterface.Instance.UnlockAchievement((int)eAchievements.ACH_TEAM_UP);
        }
        if (flow == FLOW.POWER)
        {
            SteamInterface.Instance.UnlockAchievement((int)eAchievements.ACH_THE_POWER_IS_YOURS);
        }
        gameFlow.unlocks[flow.ToString()] = true;
        return true;
    }

    /// <summary>
    /// String keys are the FLOW name or Unlocking's name for the power, matching what Unlock and
    /// BuyDialog_OK write.
    /// </summary>
    public bool IsUnlocked(FLOW flow)
    {
        return gameFlow.IsUnlocked(flow.ToString());
    }

    public bool IsUnlocked(POWER_TYPE playerPower)
    {
        return gameFlow.IsUnlocked(Unlocking.GetUnlockName(playerPower));
    }

    public bool IsUnlocked(string flowStr)
    {
        return gameFlow.IsUnlocked(flowStr);
    }

    public int GetUnlockedCreateSlot()
    {
        return gameFlow.createSlot;
    }

    private bool BuyNewPublish()
    {
        if (debug) Debug.Log("BuyNewPublish()");
        return ConsumeDiamonds(FirebaseInterface.publish_price, "publish");
    }

    private bool BuyNextStage()
    {
        if (debug) Debug.Log("BuyNewPublish()");
        return ConsumeDiamonds(Prices.Inflation(30), "next_stage");
    }

    /// <summary>
    /// The slot count grows only after payment succeeds; it is logged with the new total.
    /// </summary>
    private bool BuyNewCreateSlot()
    {
        if (ConsumeDiamonds(Prices.GetCreateSlotPrice(), "create_slot"))
        {
            saveRequest = true;
            gameFlow.createSlot++;
            GoogleAnalytics.LogEvent("Unlock", FLOW.CREATE_SLOT.ToString(), gameFlow.createSlot.ToString());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike GetLastUnlockedPlayerType, the season is used as the enum value directly: season 5
    /// gives value 5, and seasons outside 1 to 13 give STICKMAN.
    /// </summary>
    public PLAYER_TYPE GetPlayerType(int season)
    {
        PLAYER_TYPE pt = PLAYER_TYPE.STICKMAN;
        if (season < 14 && season > 0)
        {
            pt = (PLAYER_TYPE)season;
        }
        return pt;
    }

    public void LocalSaveRequest()
    {
        localSaveRequest = true;
    }

    /// <summary>
    /// Maps a page background type to its unlock flow; unmapped types give FLOW.INVALID.
    /// </summary>
    public static FLOW GetFlow(PW_Page.BACKSCREEN_TYPE backscreenType)
    {
        switch (backscreenType)
        {
            case PW_Page.BACKSCREEN_TYPE._CUSTOM:
                return FLOW.BS_CUSTOM;
            case PW_Page.BACKSCREEN_TYPE._UNI:
                return FLOW.BS_UNI;
            case PW_Page.BACKSCREEN_TYPE.PAPER:
                return FLOW.BS_PAPER;
            case PW_Page.BACKSCREEN_TYPE.DECO:
                return FLOW.BS_DECO;
            case PW_Page.BACKSCREEN_TYPE.BOARD:
                return FLOW.BS_BOARD;
            case PW_Page.BACKSCREEN_TYPE.ROSE:
                return FLOW.BS_ROSE;
            case PW_Page.BACKSCREEN_TYPE.ABSTRACT:
                return FLOW.BS_ABSTRACT;
            default:
                return FLOW.INVALID;
        }
    }

    /// <summary>
    /// Closes the shown notification early; it has an effect only while it is WAITING, not during
    /// either slide.
    /// </summary>
    public void OnClick_NotifOK()
    {
        if (notifList.Count > 0)
        {
            WaitingNotif waitingNotif = notifList[0];
            if (waitingNotif.icon != null)
            {
                switch (waitingNotif.status)
                {
                    case NOTIF_STATUS.OPENING:
                        break;
                    case NOTIF_STATUS.WAITING:
                        waitingNotif.status = NOTIF_STATUS.CLOSING;
                        break;
                    case NOTIF_STATUS.CLOSING:
                        break;
                }
            }
        }
    }

    public void OnClick_WellDoneLater()
    {
        dialog_WellDone.SetActive(false);
    }

    /// <summary>
    /// Closes the dialog and returns to the main menu.
    /// </summary>
    public void OnClick_WellDoneTry()
    {
        dialog_WellDone.SetActive(false);
        Process.SetState(typeof(StateMainMenu));
    }
}
