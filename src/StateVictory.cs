/*
 * Victory screen shown after a level is finished. Init takes the level from extra and the
 * finishing time from extra2, saves a lower best time, rates campaign runs from zero to three
 * stars, pays diamonds and XP, records a first win and unlocks achievements. Refresh then lays out
 * the stars or like heart and the navigation buttons, and hides all of them behind an advert
 * button when ads apply. Click handlers leave through Process.SetState, and GetRandomLevelResult
 * and OnSaveLikeResult arrive as PWEvent messages from Process.Update. Update polls keys and
 * refresh requests and holds back the diamond counter while a diamond flies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StateVictory : StateProcess
{
	private bool debug;
	private PW_Level level;
	/// <summary>
	/// Width and height of a filled star in UI units; an empty star keeps this height but gets zero
	/// width.
	/// </summary>
	public const float STAR_SIZE = 38f;
	/// <summary>
	/// Stars earned by this run, from 0 to 3; it is only computed for campaign levels and otherwise
	/// stays 0.
	/// </summary>
	private int currentRating;
	public Text text_yourScore;
	public Text text_yourBestScore;
	public GameObject gameObject_ratingStars;
	public GameObject gameObject_heart;
	public GameObject rectTransform_sourceDiamond;
	public Vector2 vector2_sourceDiamond;
	public GameObject rectTransform_destDiamond;
	/// <summary>
	/// Flying copy of the diamond icon; Update treats it as non-null until Destroy removes it 2.5
	/// seconds after creation.
	/// </summary>
	private GameObject newDiamond;
	private float animateDiamondRequest = -1f;
	public Text text_askForRating;
	public Text text_NoThanks;
	public Text text_WatchAdvert;
	public Text text_diamonds;
	public Text text_remainWinByDay;
	public Text text_PriceFullVersion;
	public Text text_FullVersion;
	public Text text_RemoveAdvert;
	public Text text_Reward;
	public Image[] imageRate;
	public GameObject gameObject_dialogNoAdvert;
	public GameObject buttonNextWorld;
	public GameObject buttonRandomWorld;
	public GameObject buttonRedo;
	public GameObject buttonFullVersion;
	public GameObject gameObject_showAdvert;
	public GameObject gameObject_backButton;
	public GameObject gameObject_reward;
	public Text text_rewardNo;
	/// <summary>
	/// Amount of the last positive payment from AddDiamonds, or 0 when nothing was paid;
	/// ViewedVideo multiplies it and Update subtracts it from the shown total.
	/// </summary>
	private int nbGoldsReward = 1;
	public GameObject go_Bandeau;
	public GameObject gameObject_particle;
	/// <summary>
	/// Set by OnClickLike and cleared by OnSaveLikeResult, so only one like request runs at a time.
	/// </summary>
	private bool waitingLike;

	/// <summary>
	/// Static, so the choice persists across visits to this screen; it decides whether the advert
	/// button plays the video at once or first offers the full version.
	/// </summary>
	public static DIALOG_ADVERT popup_dialog_noadvert;

	public enum DIALOG_ADVERT
	{
		DIALOG_NOADVERT_NONE,
		DIALOG_NOADVERT_FULL_VERSION
	}

	public StateVictory() : base()
	{
	}

	public override void Init()
	{
		// extra is supplied by Process.SetState through SetExtra; it must hold a PW_Level.
		this.level = (PW_Level)this.extra;
		if (this.level == null)
		{
			UnityEngine.Debug.LogError("Level: Null level");
			Process.SetState(typeof(StateMainMenu));
			return;
		}
		// Without a time, none of the texts, rewards or buttons are set up for this visit.
		if (this.extra2 == null)
		{
			return;
		}
		this.text_diamonds.text = "+1";
		this.nbGoldsReward = 1;
		this.text_FullVersion.text = Local.Get("Full Version");
		this.text_RemoveAdvert.text = Local.Get("REMOVE ADVERT?");
		this.text_NoThanks.text = Local.Get("NO_THANKS");
		this.text_WatchAdvert.text = Local.Get("WATCH_ADVERT");
		// extra2 must box a float; any other boxed type throws InvalidCastException on unboxing.
		float score = (float)this.extra2;
		if (debug)
		{
			UnityEngine.Debug.Log("My score is " + score);
		}
		// Times under 0.2 seconds are dropped entirely: no save, no reward, and the screen leaves
		// at once through OnClickClose.
		if (score < 0.2f)
		{
			if (debug)
			{
				UnityEngine.Debug.Log("The score is too low, don't save!");
			}
			this.OnClickClose();
			return;
		}
		if (debug)
		{
			UnityEngine.Debug.Log("My previous best score is " + this.level.myBestScore);
		}
		// A lower time is better; a negative best means none has been saved yet, so the first
		// valid run always saves.
		if (score < this.level.myBestScore || this.level.myBestScore < 0f)
		{
			if (debug)
			{
				UnityEngine.Debug.Log("Save new score");
			}
			this.level.myBestScore = score;
			this.level.SaveLevel();
		}
		this.text_Reward.text = Local.Get("Reward") + " x" + FirebaseInterface.reward_value + "?";
		if (this.level.type != LIST_LEVEL_TYPE.CAMPAIGN)
		{
			this.text_askForRating.text = Local.Get("Do you like this world?");
		}
		else
		{
			this.text_askForRating.text = Local.Get("Your rating:");
		}
		this.text_yourScore.text = score.ToString("0.00") + "s";
		this.currentRating = 0;
		if (this.level.status == PW_Level.STATUS.CAMPAIGN)
		{
			if (debug)
			{
				UnityEngine.Debug.Log("score threshold = " + this.level.bestScore);
			}
			this.text_askForRating.text = Local.Get("Your rating:");
			// The retry counter is reset and stored only when this level is the latest unlocked
			// one.
			if (GameFlowService.instance.IsLatestUnlocked(this.level))
			{
				StatePlayLevel.retryCount = 0;
				PlayerPrefs.SetInt("retry", StatePlayLevel.retryCount);
			}
			// Example with a reference time of 20: under 20 gives 3 stars, under 25 (20*1.15+2)
			// gives 2, under 31 (20*1.3+5) gives 1, and 31 or more gives 0. A reference of zero or
			// less always gives 3.
			if (this.level.bestScore > 0f)
			{
				float bestScore = this.level.bestScore;
				if (score < bestScore)
				{
					this.currentRating = 3;
				}
				else if (score < bestScore * 1.15f + 2f)
				{
					this.currentRating = 2;
				}
				else if (score < bestScore * 1.3f + 5f)
				{
					this.currentRating = 1;
				}
			}
			else
			{
				this.currentRating = 3;
			}
			if (debug)
			{
				UnityEngine.Debug.Log("currentRating = " + this.currentRating);
			}
			// Runs after the rating is known, because its payment depends on whether the rating
			// improved.
			this.SaveMyRating(score);
			PW_ListLevels campaignLevels = Data.instance.LoadListLevels(LIST_LEVEL_TYPE.CAMPAIGN, false);
			// A null next stage marks the campaign's last stage; otherwise progress is moved to
			// the next stage's season and episode.
			string nextStage = campaignLevels.NextStage(this.level.campaign);
			if (nextStage == null)
			{
				this.buttonNextWorld.SetActive(false);
				this.buttonRandomWorld.SetActive(false);
			}
			else
			{
				GameFlowService.instance.SetProgress(Campaign.GetSeason(nextStage), Campaign.GetEpisode(nextStage));
				this.buttonNextWorld.SetActive(true);
				this.buttonRandomWorld.SetActive(false);
			}
		}
		else
		{
			this.buttonNextWorld.SetActive(false);
			if (this.level.status == PW_Level.STATUS.PUBLISHED)
			{
				this.buttonRandomWorld.SetActive(true);
			}
			else
			{
				this.buttonRandomWorld.SetActive(false);
			}
		}
		this.waitingLike = false;
		this.gameObject_dialogNoAdvert.SetActive(false);
		this.text_PriceFullVersion.text = IAPInterface.instance.text_PriceSilverVersion.text;
		this.go_Bandeau.transform.localScale = Vector3.one;
		// The banner is forced back to full scale first, then grows from a flat vertical line over
		// one second.
		iTween.ScaleFrom(this.go_Bandeau, Vector3.up, 1f);
		this.level.ClearMeshes();
		GameFlowService.instance.ShowStats(-1);
		// Only a level's first win takes this branch. Outside the campaign, a win while the daily
		// quota lasts pays 10 diamonds; the label shows the remaining count minus one, so 5
		// remaining of 10 reads (4/10). With no quota left nothing is paid, but the XP step below
		// still runs.
		if (!ScoreInterface.instance.IsWin(this.level))
		{
			ScoreInterface.instance.AddWin(this.level);
			if (this.level.status == PW_Level.STATUS.CAMPAIGN)
			{
				this.text_remainWinByDay.gameObject.SetActive(false);
			}
			else
			{
				if (GameFlowService.instance.RemainingWinByDay() > 0)
				{
					this.text_remainWinByDay.gameObject.SetActive(true);
					this.text_remainWinByDay.text = "(" + (GameFlowService.instance.RemainingWinByDay() - 1).ToString() + "/" + GameFlowService.WIN_BY_DAY + ")";
					this.AddDiamonds(10);
					this.ShowRewardButton(FirebaseInterface.video_reward_enable);
				}
				else
				{
					this.AddDiamonds(0);
					this.ShowRewardButton(false);
					this.gameObject_reward.SetActive(false);
					this.rectTransform_sourceDiamond.SetActive(false);
					this.text_remainWinByDay.gameObject.SetActive(false);
				}
				this.UpgradeXp(1);
			}
		}
		else
		{
			this.ShowRewardButton(false);
			this.text_remainWinByDay.gameObject.SetActive(false);
		}
		this.UnlockAchievements(this.level);
		this.Refresh();
	}

	private void SaveMyRating(float score)
	{
		// The best rating per level is kept in PlayerPrefs under the level's _id, with -1 when it
		// was never rated.
		int previousRating = PlayerPrefs.GetInt(this.level._id, -1);
		if (debug)
		{
			UnityEngine.Debug.Log("previousRating = " + previousRating);
		}
		// On improvement the payment is the difference of Prices.GetLevelReward between the new
		// and old ratings, and XP counts the stars gained: from -1 to 0 that is one star, from 1
		// to 3 two stars.
		if (this.currentRating > previousRating)
		{
			this.level.myRating = this.currentRating;
			int reward = Prices.GetLevelReward(this.currentRating) - Prices.GetLevelReward(previousRating);
			PlayerPrefs.SetInt(this.level._id, this.currentRating);
			this.AddDiamonds(reward);
			this.ShowRewardButton(FirebaseInterface.video_reward_enable);
			this.UpgradeXp(this.currentRating - previousRating);
		}
		else
		{
			this.ShowRewardButton(false);
			// Otherwise the time is rounded to the nearest minute and capped at 5, which gives
			// both the diamonds and the XP: 95 s gives (95+30)/60 = 2, 20 s gives 0, and 400 s is
			// capped at 5.
			int diamonds = ((int)score + 30) / 60;
			if (diamonds > 5)
			{
				diamonds = 5;
			}
			this.AddDiamonds(diamonds);
			this.UpgradeXp(diamonds);
		}
	}

	private void UpgradeXp(int stars)
	{
		// Negative counts add nothing, but zero still adds the flat 0.01.
		if (stars < 0)
		{
			return;
		}
		PLAYER_TYPE ptype = GameFlowService.instance.GetCurrentPlayerType();
		if (debug)
		{
			UnityEngine.Debug.Log("Win XP " + ptype.ToString() + " = " + (float)stars / 35f);
		}
		float playerScore = GameFlowService.instance.GetPlayerScore(ptype);
		// Each star is worth 1/35 of score, plus a flat 0.01 per call; 2 stars add about 0.0671 to
		// the current player type.
		playerScore += ((float)stars / 35f + 0.01f);
		GameFlowService.instance.SetPlayerScore(ptype, playerScore);
	}

	private void ShowRewardButton(bool enable)
	{
		// The bonus button appears only when it is enabled and a rewarded video is ready, and it
		// pops in from five times its size.
		if (enable && UnityAdsInterface.instance.IsInterstitialReady("rewardedVideo"))
		{
			this.gameObject_reward.SetActive(true);
			iTween.ScaleFrom(this.gameObject_reward, Vector3.one * 5f, 1.5f);
			this.text_rewardNo.text = Local.Get("NO_THANKS");
		}
		else
		{
			this.gameObject_reward.SetActive(false);
		}
	}

	public void Refresh()
	{
		int starsLeft = this.currentRating;
		if (this.level.status == PW_Level.STATUS.CAMPAIGN)
		{
			this.gameObject_ratingStars.SetActive(true);
			this.gameObject_heart.SetActive(false);
			for (int i = 0; i < 3; i++)
			{
				// Post-decrement fills stars from the left: a rating of 2 gives two full stars and
				// a zero-width third.
				this.imageRate[i].rectTransform.sizeDelta = new Vector2((starsLeft-- <= 0) ? 0f : STAR_SIZE, STAR_SIZE);
			}
		}
		else if (this.level.status == PW_Level.STATUS.PUBLISHED)
		{
			this.gameObject_ratingStars.SetActive(false);
			this.text_askForRating.text = Local.Get("Do you like this world?");
			this.gameObject_heart.SetActive(true);
			// A liked world shows the heart and count in the game's red; otherwise both are grey.
			if (this.level.myLike)
			{
				this.gameObject_heart.GetComponentInChildren<Text>().color = Game.instance.PW_Red;
				this.gameObject_heart.GetComponentInChildren<Text>().text = this.level.likes.ToString();
				this.gameObject_heart.GetComponentInChildren<Image>().color = Game.instance.PW_Red;
			}
			else
			{
				this.gameObject_heart.GetComponentInChildren<Text>().text = this.level.likes.ToString();
				this.gameObject_heart.GetComponentInChildren<Text>().color = Color.grey;
				this.gameObject_heart.GetComponentInChildren<Image>().color = Color.grey;
			}
		}
		else
		{
			this.text_askForRating.text = Local.Get("World isn't published yet");
			this.gameObject_ratingStars.SetActive(false);
			this.gameObject_heart.SetActive(false);
		}
		if (this.level.myBestScore > 0f)
		{
			this.text_yourBestScore.text = this.level.myBestScore.ToString("0.00") + "s";
		}
		else
		{
			this.text_yourBestScore.text = "--";
		}
		// The advert gate applies when the silver version is not unlocked, a video is ready, and
		// the level is outside the campaign or past season 1; it then hides every navigation
		// button, so the player must go through the advert button.
		if (!GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION) && UnityAdsInterface.instance.IsInterstitialReady("video") && (this.level.status != PW_Level.STATUS.CAMPAIGN || Campaign.GetSeason(this.level.campaign) > 1))
		{
			this.gameObject_showAdvert.SetActive(true);
			this.gameObject_backButton.SetActive(false);
			this.buttonRandomWorld.SetActive(false);
			this.buttonNextWorld.SetActive(false);
			this.buttonRedo.SetActive(false);
			this.gameObject_reward.SetActive(false);
		}
		else
		{
			this.gameObject_showAdvert.SetActive(false);
			this.gameObject_backButton.SetActive(true);
			this.gameObject_dialogNoAdvert.SetActive(false);
			this.buttonRedo.SetActive(true);
			// Repeats Init's campaign check so the button state is rebuilt after the advert gate
			// is lifted.
			if (this.level.status == PW_Level.STATUS.CAMPAIGN)
			{
				PW_ListLevels campaignLevels = Data.instance.LoadListLevels(LIST_LEVEL_TYPE.CAMPAIGN, false);
				string nextStage = campaignLevels.NextStage(this.level.campaign);
				if (nextStage == null)
				{
					this.buttonNextWorld.SetActive(false);
					this.buttonRandomWorld.SetActive(false);
				}
				else
				{
					this.buttonNextWorld.SetActive(true);
					this.buttonRandomWorld.SetActive(false);
				}
			}
			else
			{
				this.buttonNextWorld.SetActive(false);
				this.buttonRandomWorld.SetActive(this.level.status == PW_Level.STATUS.PUBLISHED);
			}
		}
	}

	public override void Exit()
	{
		if (this.level != null)
		{
			this.level.ClearData();
		}
	}

	/// <summary>
	/// Each status returns to its own list: campaign levels go to their season, untested levels to
	/// the local or cloud list by type, and rejected levels to the untested cloud list.
	/// </summary>
	public void OnClickClose()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		if (this.level == null)
		{
			Process.SetState(typeof(StateMainMenu));
			return;
		}
		this.level.ClearData();
		switch (this.level.status)
		{
		case PW_Level.STATUS.CAMPAIGN:
			Process.SetState(typeof(StateListLevelsCampaign), Campaign.GetSeason(this.level.campaign));
			return;
		case PW_Level.STATUS.UNTESTED:
			if (this.level.type == LIST_LEVEL_TYPE.LOCAL)
			{
				Process.SetState(typeof(StateListLevelsLocal));
				return;
			}
			Process.SetState(typeof(StateListLevelsCloud), this.level.type);
			return;
		case PW_Level.STATUS.PUBLISHED:
			Process.SetState(typeof(StateListLevelsCloud), this.level.type);
			return;
		case PW_Level.STATUS.REJECTED:
			Process.SetState(typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.UNTESTED);
			return;
		case PW_Level.STATUS.LOCAL:
			Process.SetState(typeof(StateListLevelsLocal));
			return;
		default:
			UnityEngine.Debug.Log("No way to be here");
			Process.SetState(typeof(StateMainMenu));
			return;
		}
	}

	public void OnClickRedo()
	{
		if (this.level != null)
		{
			this.level.ClearData();
		}
		// The level's data is cleared before it is handed on for reloading.
		Process.SetState(typeof(StateLoadLevel), this.level);
	}

	public void OnClickNext()
	{
		if (this.level != null)
		{
			this.level.ClearData();
		}
		// Every path without a usable next level falls back to the campaign list: no next stage, a
		// next season not yet unlocked, a stage not found, or a level not in cache.
		PW_ListLevels campaignLevels = Data.instance.FindListLevels(LIST_LEVEL_TYPE.CAMPAIGN);
		string stage = campaignLevels.NextStage(this.level.campaign);
		if (stage == null)
		{
			Process.SetState(typeof(StateListLevelsCampaign), Campaign.GetSeason(this.level.campaign));
			return;
		}
		if (Campaign.GetSeason(stage) > GameFlowService.instance.GetUnlockedSeason())
		{
			Process.SetState(typeof(StateListLevelsCampaign), Campaign.GetSeason(stage));
			return;
		}
		PW_Level nextLevel = campaignLevels.FindLevelByStage(stage, null);
		if (nextLevel != null)
		{
			if (nextLevel.IsInCache())
			{
				Process.SetState(typeof(StateLoadLevel), nextLevel);
				return;
			}
			Process.SetState(typeof(StateListLevelsCampaign), Campaign.GetSeason(nextLevel.campaign));
			return;
		}
		else
		{
			Process.SetState(typeof(StateListLevelsCampaign), Campaign.GetSeason(this.level.campaign));
		}
	}

	public void OnClickRandom()
	{
		// The coroutine runs on Game.instance, so it keeps going after SetState hides this object;
		// the result returns as GetRandomLevelResult.
		Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetRandomLevel(this.level.type));
	}

	public void ViewedVideo()
	{
		this.gameObject_reward.SetActive(false);
		// One share has already been paid, so only reward_value - 1 more shares are added: a
		// payment of 10 with a reward_value of 3 adds 20.
		this.AddDiamonds(this.nbGoldsReward * (FirebaseInterface.reward_value - 1));
	}

	private void AddDiamonds(int price)
	{
		if (debug)
		{
			UnityEngine.Debug.Log("AddDiamonds " + price);
		}
		// Zero or negative pays nothing, hides the diamond icon and resets nbGoldsReward, so
		// ViewedVideo would then add nothing.
		if (price > 0)
		{
			this.rectTransform_sourceDiamond.SetActive(true);
			GameFlowService.instance.AddDiamonds(price, "victory");
			this.text_diamonds.text = "+" + price;
			this.nbGoldsReward = price;
			this.AnimateDiamond();
		}
		else
		{
			this.nbGoldsReward = 0;
			this.rectTransform_sourceDiamond.SetActive(false);
		}
	}

	public void GetRandomLevelResult(PWEvent evt)
	{
		// A failed lookup is ignored and the screen stays as it is.
		if (evt.success)
		{
			PW_Level level = evt.param1 as PW_Level;
			Process.SetState(typeof(StateLoadLevel), level);
		}
	}

	private void Update()
	{
		// Keys act only while the back button is visible, so they are off while the advert gate is
		// up; Submit acts as next only in the campaign.
		if (this.gameObject_backButton.activeInHierarchy && Input.GetButtonDown("Cancel"))
		{
			this.OnClickClose();
		}
		if (this.gameObject_backButton.activeInHierarchy && this.level.status == PW_Level.STATUS.CAMPAIGN && Input.GetButtonDown("Submit"))
		{
			this.OnClickNext();
		}
		if (GameFlowService.instance.refreshRequest)
		{
			GameFlowService.instance.refreshRequest = false;
			this.Refresh();
		}
		// While the diamond flies, the stats show the total minus the amount just paid, so the
		// counter steps up once the copy is destroyed.
		if (this.newDiamond != null)
		{
			GameFlowService.instance.ShowStats(GameFlowService.instance.GetDiamonds() - this.nbGoldsReward);
			return;
		}
		this.gameObject_reward.transform.localScale = Vector3.one;
		GameFlowService.instance.ShowStats(-1);
	}

	private void AnimateDiamond()
	{
		this.rectTransform_sourceDiamond.SetActive(true);
		this.animateDiamondRequest = Time.time + 0.25f;
		// The copy starts one unit toward the camera from the source icon and is reparented under
		// the background's parent, so it can fly outside this screen's hierarchy.
		this.newDiamond = UnityEngine.Object.Instantiate<GameObject>(this.rectTransform_sourceDiamond, this.rectTransform_sourceDiamond.transform.position + Vector3.back, this.rectTransform_sourceDiamond.transform.rotation);
		this.newDiamond.transform.SetParent(Game.instance.background.transform.parent);
		this.newDiamond.transform.localScale = Vector3.one;
		this.newDiamond.SetActive(true);
		iTween.MoveTo(this.newDiamond, this.rectTransform_destDiamond.transform.position, 2.5f);
		GameObject particle = UnityEngine.Object.Instantiate<GameObject>(this.gameObject_particle);
		particle.transform.SetParent(this.newDiamond.transform);
		particle.transform.localPosition = Vector3.back;
		particle.transform.localRotation = Quaternion.identity;
		particle.transform.localScale = Vector3.one;
		// Destruction matches the 2.5-second move, so the diamond vanishes when it arrives.
		UnityEngine.Object.Destroy(this.newDiamond, 2.5f);
	}

	public void OnClickLike()
	{
		if (this.waitingLike)
		{
			return;
		}
		this.waitingLike = true;
		if (this.level.status == PW_Level.STATUS.PUBLISHED)
		{
			// The heart stays hidden until the result arrives, which either refreshes it or shows
			// it again.
			this.gameObject_heart.SetActive(false);
			Game.instance.StartCoroutine(GoogleCloudInterface.instance.SetLike(this.level, !this.level.myLike));
		}
	}

	public void OnSaveLikeResult(PWEvent evt)
	{
		this.waitingLike = false;
		if (evt.success)
		{
			this.Refresh();
		}
		else
		{
			this.gameObject_heart.SetActive(true);
		}
	}

	public void OnClickShare()
	{
		PushInterface.instance.SendInvite(this.level, false);
	}

	private void UnlockAchievements(PW_Level level)
	{
		if (level.status == PW_Level.STATUS.CAMPAIGN)
		{
			// Two separate chains run, so a stage can match in both: S02E07 unlocks both 3 and 28.
			// The player-type and hard-difficulty checks below apply to every level.
			if (level.myRating == 3f && level.campaign == "S01E01")
			{
				SteamInterface.Instance.UnlockAchievement(1);
			}
			if (level.campaign == "S01E07")
			{
				SteamInterface.Instance.UnlockAchievement(0);
			}
			else if (level.campaign == "S02E07")
			{
				SteamInterface.Instance.UnlockAchievement(3);
			}
			else if (level.campaign == "S03E03")
			{
				SteamInterface.Instance.UnlockAchievement(30);
			}
			else if (level.campaign == "S03E07")
			{
				SteamInterface.Instance.UnlockAchievement(4);
			}
			else if (level.campaign == "S04E07")
			{
				SteamInterface.Instance.UnlockAchievement(5);
			}
			else if (level.campaign == "S06E07")
			{
				SteamInterface.Instance.UnlockAchievement(6);
			}
			else if (level.campaign == "S08E07")
			{
				SteamInterface.Instance.UnlockAchievement(7);
			}
			else if (level.campaign == "S10E07")
			{
				SteamInterface.Instance.UnlockAchievement(8);
			}
			else if (level.campaign == "S12E07")
			{
				SteamInterface.Instance.UnlockAchievement(9);
			}
			else if (level.campaign == "S14E07")
			{
				SteamInterface.Instance.UnlockAchievement(10);
			}
			else if (level.campaign == "S15E01")
			{
				SteamInterface.Instance.UnlockAchievement(11);
			}
			if (level.campaign == "S02E02")
			{
				SteamInterface.Instance.UnlockAchievement(38);
			}
			else if (level.campaign == "S02E07")
			{
				SteamInterface.Instance.UnlockAchievement(28);
			}
			else if (level.campaign == "S08E04")
			{
				SteamInterface.Instance.UnlockAchievement(12);
			}
			else if (level.campaign == "S04E03")
			{
				SteamInterface.Instance.UnlockAchievement(13);
			}
			else if (level.campaign == "S04E04")
			{
				SteamInterface.Instance.UnlockAchievement(14);
			}
			else if (level.campaign == "S04E06")
			{
				SteamInterface.Instance.UnlockAchievement(15);
			}
			else if (level.campaign == "S05E04")
			{
				SteamInterface.Instance.UnlockAchievement(16);
			}
			else if (level.campaign == "S06E05")
			{
				SteamInterface.Instance.UnlockAchievement(17);
			}
			else if (level.campaign == "S06E06")
			{
				SteamInterface.Instance.UnlockAchievement(27);
			}
			else if (level.campaign == "S07E02")
			{
				SteamInterface.Instance.UnlockAchievement(18);
			}
			else if (level.campaign == "S07E05")
			{
				SteamInterface.Instance.UnlockAchievement(19);
			}
			else if (level.campaign == "S09E05")
			{
				SteamInterface.Instance.UnlockAchievement(20);
			}
			else if (level.campaign == "S10E07")
			{
				SteamInterface.Instance.UnlockAchievement(21);
			}
			else if (level.campaign == "S11E02")
			{
				SteamInterface.Instance.UnlockAchievement(22);
			}
			else if (level.campaign == "S12E07")
			{
				SteamInterface.Instance.UnlockAchievement(23);
			}
			else if (level.campaign == "S13E04")
			{
				SteamInterface.Instance.UnlockAchievement(24);
			}
			else if (level.campaign == "S13E06")
			{
				SteamInterface.Instance.UnlockAchievement(25);
			}
		}
		if (GameFlowService.instance.GetCurrentPlayerType() == PLAYER_TYPE.DROID)
		{
			SteamInterface.Instance.UnlockAchievement(26);
		}
		else if (GameFlowService.instance.GetCurrentPlayerType() == PLAYER_TYPE.GARCON)
		{
			SteamInterface.Instance.UnlockAchievement(29);
		}
		else if (GameFlowService.instance.GetCurrentPlayerType() == PLAYER_TYPE.SPACEBOY)
		{
			SteamInterface.Instance.UnlockAchievement(2);
		}
		else if (GameFlowService.instance.GetCurrentPlayerType() == PLAYER_TYPE.DINO3D)
		{
			SteamInterface.Instance.UnlockAchievement(36);
		}
		else if (GameFlowService.instance.GetCurrentPlayerType() == PLAYER_TYPE.ANIMAL_PANDA)
		{
			SteamInterface.Instance.UnlockAchievement(37);
		}
		else if (GameFlowService.instance.GetCurrentPlayerType() == PLAYER_TYPE.ANIMAL_CAT)
		{
			SteamInterface.Instance.UnlockAchievement(39);
		}
		if (level.difficulty == PW_Level.DIFFICULTY.HARD)
		{
			SteamInterface.Instance.UnlockAchievement(31);
			if (level.myRating == 3f)
			{
				SteamInterface.Instance.UnlockAchievement(32);
			}
		}
	}

	public void OnClickShowAdvert()
	{
		// Values outside the enum also play the video straight away.
		switch (StateVictory.popup_dialog_noadvert)
		{
		case StateVictory.DIALOG_ADVERT.DIALOG_NOADVERT_NONE:
			UnityAdsInterface.instance.ShowInterstitial("video");
			return;
		case StateVictory.DIALOG_ADVERT.DIALOG_NOADVERT_FULL_VERSION:
			this.buttonFullVersion.SetActive(true);
			this.gameObject_dialogNoAdvert.SetActive(true);
			return;
		default:
			UnityAdsInterface.instance.ShowInterstitial("video");
			return;
		}
	}

	public void OnClickRemoveAdvertFullVersionYES()
	{
		GameFlowService.instance.Purchase(IapProduct.SILVER_VERSION);
	}

	public void OnClickRemoveAdvertNO()
	{
		UnityAdsInterface.instance.ShowInterstitial("video");
	}

	public void OnClickDoubleReward()
	{
		UnityAdsInterface.instance.ShowInterstitial("rewardedVideo");
	}

	public void OnActionShareCallback(bool success)
	{
		UnityEngine.Debug.Log("Done");
	}
}
