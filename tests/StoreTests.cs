/*
 * Runs the in-app store against a session where every purchase answers unpaid, no advert is ready
 * and the licence-key service refuses. It checks which product each store button asks for, inside
 * and outside the promo window, and that nothing gets unlocked. The promo window is kept in
 * PlayerPrefs under "dtx". Purchases granted by calling PurchaseConfirmed directly then unlock
 * versions, set the account role to USER locally and on the server, and add diamonds.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The store answers unpaid, no ad is ever ready, the licence-key service refuses; what a paid purchase grants is confirmed by the test.
public class StoreTests
{
	/// <summary>
	/// Locked means neither the silver nor the gold version is unlocked.
	/// </summary>
	static bool Locked() => !GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION) && !GameFlowService.instance.IsUnlocked(FLOW.GOLD_VERSION);

	/// <summary>
	/// The role stored for the current user in the server's users.json.
	/// </summary>
	static string Role(GameSession g) =>
		(string)JsonNode.Parse(File.ReadAllText(Path.Combine(g.ServerData, "users.json")))[Game.instance.gameData.user.ID]["role"];

	[Fact]
	public void PurchasesFromThePromoAndThePurchasePageAreDeclinedAndGrantNothing()
	{
		using GameSession g = new GameSession();
		g.Start();
		IAPInterface iap = IAPInterface.instance;
		// Account creation shows the promo and starts its window today.
		Assert.True(iap.gameObject_PromoDialog.activeSelf);
		// dtx holds the day of the year on which the promo window began.
		Assert.Equal(DateTime.Now.DayOfYear, PlayerPrefs.GetInt("dtx"));
		Assert.Contains("purchase of special_version not paid", g.Run("press Buy\nidle"));
		Assert.False(iap.gameObject_PromoDialog.activeSelf);

		int diamonds = GameFlowService.instance.GetDiamonds();
		// Diamonds below the DRAW price, so the unlock dialog leads to the purchase page.
		Assert.True(diamonds < Prices.GetPrice(FLOW.DRAW));
		g.Run("click OpenUnlockDialog DRAW\nclick BuyDialog_OK");
		Assert.True(iap.gameObject_PurchaseDialog.activeSelf);
		Assert.True(iap.gameObject_SilverVersion.activeSelf && iap.gameObject_GoldVersion.activeSelf);
		// With no advert ready, the video offer is hidden.
		Assert.False(iap.gameObject_Video.activeSelf);
		Assert.False(iap.gameObject_Restore.activeSelf);
		Assert.True(iap.gameObject_PromoIcon.activeSelf);

		// In the promo window the silver offer buys the discount product.
		foreach (var (button, product) in new[] { ("SilverVersion", "special_version"), ("GoldVersion", "gold_version"),
			("Diamonds400", "diamonds_400"), ("Diamonds1000", "diamonds_1000"), ("Diamonds2000", "diamonds_2000") })
		{
			Assert.Contains("purchase of " + product + " not paid", g.Run("press " + button + "\nidle"));
			// The wait view is closed again after each declined purchase.
			Assert.False(Game.instance.waitView.activeSelf);
		}
		// Two days after the promo was first shown, the silver offer buys the silver version again.
		PlayerPrefs.SetInt("dtx", DateTime.Now.DayOfYear - 2);
		g.Run("click ShowPurchasePage");
		Assert.False(iap.gameObject_PromoIcon.activeSelf);
		Assert.Contains("purchase of full_version not paid", g.Run("press SilverVersion\nidle"));
		Assert.True(Locked());
		// The declined purchases leave the diamonds, the local role and the server role unchanged.
		Assert.Equal(diamonds, GameFlowService.instance.GetDiamonds());
		Assert.Equal(USER_ROLE.USER_FREE, Game.instance.gameData.user.role);
		Assert.Equal("USER_FREE", Role(g));
	}

	[Fact]
	public void VictoryShowsNoAdvertAndNoRewardVideoWhenNoAdIsReady()
	{
		using GameSession g = new GameSession();
		g.Start();
		// Video rewards are enabled, so only the lack of a ready advert hides the reward.
		Assert.True(FirebaseInterface.video_reward_enable);
		PW_Level level = new PW_Level(LIST_LEVEL_TYPE.CLOUD_EASY) { status = PW_Level.STATUS.PUBLISHED, _id = "victory", myBestScore = 5f };
		// Enters the victory state directly with a published cloud level; run 1 lets it start.
		Process.SetState(typeof(StateVictory), level, 12f);
		g.Run("run 1");
		StateVictory v = Assert.IsType<StateVictory>(g.State);
		Assert.False(v.gameObject_showAdvert.activeSelf);
		Assert.False(v.gameObject_reward.activeSelf);
		Assert.True(v.gameObject_backButton.activeSelf);
	}

	[Fact]
	public void ConfirmedPurchasesGrantTheirProducts()
	{
		using GameSession g = new GameSession();
		foreach (IapProduct version in new[] { IapProduct.SILVER_VERSION, IapProduct.DISCOUNT_VERSION, IapProduct.GOLD_VERSION })
		{
			// Each product gets its own data folder, so each starts locked.
			g.Start(Path.Combine(g.Data, version.ToString()));
			Assert.True(Locked());
			IAPInterface.instance.PurchaseConfirmed(version);
			g.Run("idle");
			// Gold also unlocks the characters; silver unlocks the features only.
			Assert.Equal(version == IapProduct.GOLD_VERSION, GameFlowService.instance.IsUnlocked(Unlocking.GetUnlockName(PLAYER_TYPE.SPACEBOY)));
			Assert.True(GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION));
			Assert.False(IAPInterface.instance.gameObject_PromoDialog.activeSelf);
			Assert.Equal(USER_ROLE.USER, Game.instance.gameData.user.role);
			Assert.Equal("USER", Role(g));
		}
		// On the next start the role read from the server keeps it (USER_FREE there would relock it).
		g.Start(Path.Combine(g.Data, IapProduct.SILVER_VERSION.ToString()));
		// Waits for login so that the role comes back from the server.
		g.Until(() => AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED && GoogleCloudInterface.working == 0);
		Assert.True(GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION));

		int diamonds = GameFlowService.instance.GetDiamonds();
		IAPInterface.instance.PurchaseConfirmed(IapProduct.DIAMONDS_400);
		Assert.Equal(diamonds + 400, GameFlowService.instance.GetDiamonds());
		IAPInterface.instance.PurchaseConfirmed(IapProduct.DIAMONDS_1000);
		IAPInterface.instance.PurchaseConfirmed(IapProduct.DIAMONDS_2000);
		// Each pack adds its count: 400 first, then 1000 and 2000, for 3400 in all.
		Assert.Equal(diamonds + 3400, GameFlowService.instance.GetDiamonds());
	}

	[Fact]
	public void LicenceKeysAreRefusedMalformedByTheGameWellFormedByTheKeyService()
	{
		using GameSession g = new GameSession();
		g.Start();
		g.Run("press No\nclick OnClickUser");
		StateConfig config = Assert.IsType<StateConfig>(g.State);
		Assert.True(config.keyCodeButton.activeSelf);
		// Four keys: too short, with dashes, with other symbols, and 16 letters and digits.
		foreach (string key in new[] { "ABCD", "ABCD-EFGH-1234-5678", "ABCD/EFGH_1234+567", "WXYZ23456789ABCD" })
		{
			string output = g.Run("click OnClickKey\ntype advancedInputField_Key " + key + "\nclick OnClickKeyOK\nidle");
			Assert.Contains("Toast: Incorrect key", output);
			// Only the last key reaches the key service, as its call in the output shows; the
			// others are refused by the game itself.
			Assert.Equal(key == "WXYZ23456789ABCD", output.Contains("key-service.example/checkKey"));
			Assert.True(Locked());
		}
		// The key button stays shown, since nothing was unlocked.
		Assert.True(config.keyCodeButton.activeSelf);
	}
}
