/*
 * Each test drives its own GameSession with host commands, sets progress, diamonds and scores
 * straight through GameFlowService, then checks the dialog objects, the unlock state and the
 * spawned player. Buying goes through the unlock dialog and BuyDialog_OK, so the diamond balance
 * shows what was charged. A second g.Start on the same session reuses its data folder, so unlocks
 * and choices must survive it. Skins and characters are checked in play by building a level with
 * BuildTests.BuildLevel and playing it; powers are checked on players instantiated straight from
 * their prefabs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Characters, skins and powers: chosen in the choose-player dialog, unlocked with diamonds, applied in play.
public class CharacterTests
{
	/// <summary>
	/// These helpers read the singletons on every access and cache nothing.
	/// </summary>
	static GameFlowService Flow => GameFlowService.instance;
	static Access_ChoosePlayer Dialog => Flow.access_ChoosePlayer;
	/// <summary>
	/// First throws if no skin button has that name.
	/// </summary>
	static Access_ButtonSkin Button(string name) => Dialog.buttonSkins.First(b => b.name == name);
	/// <summary>
	/// The price is read as the text of the first coin image's child Text, so tests compare it with
	/// int.ToString().
	/// </summary>
	static string Price(Access_ButtonSkin b) => b.imageCoins[0].GetComponentInChildren<UnityEngine.UI.Text>().text;

	[Fact]
	public void CharacterBoughtWithDiamondsIsUnlockedChosenAndKeptAfterRestart()
	{
		using GameSession g = new GameSession();
		g.Start();
		const PLAYER_TYPE dog = PLAYER_TYPE.ANIMAL_DOG;
		// The price comes from the price table, not a fixed number.
		int price = Prices.GetPrice(dog);
		// Not reached in the adventure yet: the tap only punches the lock.
		g.Run("click OnClick_ChoosePlayer\nclick OnClick_Character@2");
		Assert.False(Flow.unlock_dialog.activeSelf);

		// Progress is moved forward directly, then the dialog is opened again.
		Flow.SetProgress(2, 1);
		g.Run("click OnClick_ChoosePlayer");
		Access_SelectPlayer[] cells = Object.FindObjectsOfType<Access_SelectPlayer>();
		// One cell per PLAYER_TYPE value below COUNT; cells[1] is expected to be the dog.
		Assert.Equal((int)PLAYER_TYPE.COUNT, cells.Length);
		Access_SelectPlayer cell = cells[1];
		Assert.Equal(dog, cell.GetPlayerType());
		Assert.True(cell.gameObject_coin.activeSelf);
		Assert.Equal(price.ToString(), cell.text_coin.text);
		// With no diamonds, OK shows the price and opens the purchase dialog instead, and nothing
		// unlocks.
		g.Run("click OnClick_Character@2\nclick BuyDialog_OK");
		Assert.Equal(price.ToString(), Flow.unlock_price.text);
		Assert.True(IAPInterface.instance.gameObject_PurchaseDialog.activeSelf);
		Assert.False(Flow.IsUnlocked(Unlocking.GetUnlockName(dog)));

		// Adding price + 3 means exactly 3 must remain after the buy.
		Flow.AddDiamonds(price + 3, "test");
		g.Run("click BuyDialog_OK");
		Assert.True(Flow.IsUnlocked(Unlocking.GetUnlockName(dog)));
		Assert.Equal(3, Flow.GetDiamonds());
		Assert.False(Flow.unlock_dialog.activeSelf);
		g.Run("click OnClick_Character@2");
		Assert.True(Dialog.dialog_PageDetail.activeSelf);
		g.Run("click OnClick_OK");
		Assert.False(Dialog.gameObject.activeSelf);
		Assert.Equal(dog, Game.instance.gameData.playerType);

		// Restarting on the same data folder: the unlock and the chosen character must persist.
		g.Start();
		Assert.True(Flow.IsUnlocked(Unlocking.GetUnlockName(dog)));
		Assert.Equal(dog, Game.instance.gameData.playerType);

		// Played from my levels, the chosen character is the one spawned.
		BuildTests.BuildLevel(g, "Hill");
		g.Run("click OnClickPlayLevel 0");
		g.Until(() => g.State is StatePlayLevel && PlayerControl.instance != null);
		PlayerControlMario spawned = Assert.IsType<PlayerControlMario>(PlayerControl.instance);
		Assert.Equal("Player", spawned.gameObject.name);
		Assert.Equal(dog, spawned.type);
	}

	[Fact]
	public void SkinPriceHalvesOnceTheFullPackIsClaimed()
	{
		using GameSession g = new GameSession();
		g.Start();
		Flow.SetProgress(2, 1);
		g.Run("click OnClick_ChoosePlayer");
		Flow.AddDiamonds(Prices.GetPrice(PLAYER_TYPE.ANIMAL_DOG), "test");
		Flow.OpenUnlockDialogPlayer(PLAYER_TYPE.ANIMAL_DOG);
		g.Run("click BuyDialog_OK");
		Flow.SetPlayerScore(PLAYER_TYPE.ANIMAL_DOG, 1f);
		g.Run("click OnClick_Character@2");
		Assert.Equal(PLAYER_TYPE.ANIMAL_DOG, Game.instance.gameData.playerType);
		Access_ButtonSkin head = Button("ButtonSkin0");
		Skin skin = head.skin;
		// Halving uses integer division: a full price of 25 would show 12.
		int full = skin.sets[1].GetPrice();
		Assert.Equal(full.ToString(), Price(head));
		g.Run("press ButtonSkin0_Main\npress ButtonSkin0_Choice1");
		Assert.Equal(full.ToString(), Flow.unlock_price.text);

		// Claiming the full pack stores FU_ANIMAL_DOG in PlayerPrefs; from then on the shown and
		// charged skin price is half.
		g.Run("press ButtonFull_Main");
		Assert.True(PlayerPrefs.HasKey("FU_ANIMAL_DOG"));
		Assert.Equal((full / 2).ToString(), Price(head));
		g.Run("press ButtonSkin0_Main\npress ButtonSkin0_Choice1");
		Assert.Equal((full / 2).ToString(), Flow.unlock_price.text);
		// The dog purchase left the balance at 0, so adding exactly half and ending at 0 proves
		// the halved price was charged.
		Flow.AddDiamonds(full / 2, "test");
		g.Run("click BuyDialog_OK");
		Assert.Equal(0, Flow.GetDiamonds());
		Assert.True(Flow.IsUnlocked(skin.GetUnlockName(1)));
		Assert.True(skin.sets[1].gameObjectToActive.activeSelf);
		Assert.False(skin.sets[0].gameObjectToActive.activeSelf);
		Assert.Equal(1, Game.instance.gameData.GetSkinValue(skin));

		// The bought set is the one the character wears in play.
		g.Run("click OnClick_OK");
		BuildTests.BuildLevel(g, "Hill");
		g.Run("click OnClickPlayLevel 0");
		g.Until(() => g.State is StatePlayLevel && PlayerControl.instance != null);
		Skin worn = ((PlayerControlMario)PlayerControl.instance).skins[0];
		Assert.True(worn.sets[1].gameObjectToActive.activeInHierarchy);
		Assert.False(worn.sets[0].gameObjectToActive.activeInHierarchy);
	}

	[Fact]
	public void PowerActsOnlyOnceUnlocked()
	{
		using GameSession g = new GameSession();
		g.Start();
		// The prefab is instantiated with a fresh local level and no level loaded; half a second
		// of frames lets it start.
		PlayerControlMario Spawn(PLAYER_TYPE type)
		{
			PlayerControlMario p = Object.Instantiate(PlayerInterface.instance.FindPlayer(type));
			p.level = new PW_Level(LIST_LEVEL_TYPE.LOCAL);
			g.Run("run 0.5");
			return p;
		}
		// Counts every PlayerControlMario in the scene, so a working DOUBLE_ME raises it from 1 to
		// 2.
		int Players() => Object.FindObjectsOfType<PlayerControlMario>().Length;

		PlayerControlMario bear = Spawn(PLAYER_TYPE.ANIMAL_BEAR);
		Assert.Equal(POWER_TYPE.DOUBLE_ME, bear.playerPower);
		g.Run("key Power 3");
		Assert.Equal(1, Players());

		Flow.AddDiamonds(Prices.GetPrice(POWER_TYPE.DOUBLE_ME), "test");
		Flow.OpenUnlockDialogPower(PLAYER_TYPE.ANIMAL_BEAR);
		Flow.BuyDialog_OK();
		Assert.True(Flow.IsUnlocked(POWER_TYPE.DOUBLE_ME));
		Object.Destroy(bear.gameObject);
		Spawn(PLAYER_TYPE.ANIMAL_BEAR);
		g.Run("key Power 3");
		Assert.Equal(2, Players());

		// Unlocked, CHANGE_SIZE cycles the scale: bigger, smaller, back.
		Flow.AddDiamonds(Prices.GetPrice(POWER_TYPE.CHANGE_SIZE), "test");
		Flow.OpenUnlockDialogPower(PLAYER_TYPE.ALICE);
		Flow.BuyDialog_OK();
		// Object.Destroy takes effect at the end of the frame; Spawn's half second of frames
		// clears the old players first.
		foreach (PlayerControlMario p in Object.FindObjectsOfType<PlayerControlMario>()) Object.Destroy(p.gameObject);
		PlayerControlMario alice = Spawn(PLAYER_TYPE.ALICE);
		float x = alice.transform.localScale.x;
		// Each press sets the scale relative to the original x: 1.6x, then 0.7x, then 1x, compared
		// to three decimal places.
		foreach (float f in new[] { 1.6f, 0.7f, 1f })
		{
			g.Run("key Power 3\nrun 0.5");
			Assert.Equal(x * f, alice.transform.localScale.x, 3);
		}

		// Unlocked, FIRE_BLUE shoots a ball; one that hits nothing is gone, object and all, after its ten seconds.
		PLAYER_TYPE shooter = (PLAYER_TYPE)((int)POWER_TYPE.FIRE_BLUE + 1);
		Flow.AddDiamonds(Prices.GetPrice(POWER_TYPE.FIRE_BLUE), "test");
		Flow.OpenUnlockDialogPower(shooter);
		Flow.BuyDialog_OK();
		Object.Destroy(alice.gameObject);
		Spawn(shooter);
		g.Run("key Power 3");
		// Fire balls are children of one shared object, so the child count shows one ball after
		// the press and none after 10.5 seconds.
		Assert.Equal(1, PlayerControl.fireBalls.transform.childCount);
		g.Run("run 10.5");
		Assert.Equal(0, PlayerControl.fireBalls.transform.childCount);
	}
}
