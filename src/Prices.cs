/*
 * Prices shop items, editor actions and create slots, and sets adventure rewards. Each GetPrice
 * overload maps an enum value to a base amount and passes it through Inflation, which scales it by
 * the shared FirebaseInterface.monetary_inflation factor. Unknown enum values cost 0. The publish
 * price is read as-is from FirebaseInterface, and level rewards are never inflated.
 */
using UnityEngine;

public class Prices
{
	const int DRAW_PRICE = 31;
	const int COLOR_PRICE = 10;
	const int VIBRATE_PRICE = 12;
	public const int NEXT_STAGE_PRICE = 30;
	const int TRANSLATE_PRICE = 15;
	const int ROTATE_PRICE = 15;

	const int BACKSCREEN_PRICE = 17;


	const int CREATE_SLOT_PRICE = 10;
	/// <summary>
	/// Count of unlocked create slots at which the slot price stops being the inflated
	/// CREATE_SLOT_PRICE; see GetCreateSlotPrice.
	/// </summary>
	const int CREATE_SLOT_UNLIMITED = 10;
	public const int CREATE_SLOT_DEFAULT = 2;

	public const int WIN_BY_DAY_PRICE = 15;

	public const int WIN_ADVENTURE_0_STAR_PRICE = 1;
	public const int WIN_ADVENTURE_1_STAR_PRICE = 10;
	public const int WIN_ADVENTURE_2_STAR_PRICE = 20;
	public const int WIN_ADVENTURE_3_STAR_PRICE = 40;

	public const int DEFAULT_SKIN_PRICE = 20;
	const int DEFAULT_POWER_PRICE = 100;

	public static int GetPrice(PLAYER_TYPE playerType)
	{
		int price = 0;
		switch (playerType)
		{
			case PLAYER_TYPE.ANIMAL_DOG : price = 82; break;
			case PLAYER_TYPE.GARCON : price = 90; break;
			case PLAYER_TYPE.DROID : price = 100; break;
			case PLAYER_TYPE.ANIMAL_BEAR : price = 101; break;
			case PLAYER_TYPE.DINO : price = 104; break;
			case PLAYER_TYPE.ANIMAL_CAT : price = 106; break;
			case PLAYER_TYPE.CHAT : price = 109; break;
			case PLAYER_TYPE.ANIMAL_FOX : price = 102; break;
			case PLAYER_TYPE.ALICE : price = 110; break;
			case PLAYER_TYPE.ANIMAL_PANDA : price = 131; break;
			case PLAYER_TYPE.ANIMAL_PENG : price = 120; break;
			case PLAYER_TYPE.ANIMAL_RABBIT : price = 150; break;
			case PLAYER_TYPE.DINO3D : price = 200; break;
			default :
				return 0;
		}
		return Inflation(price);
	}


	/// <summary>
	/// Star ratings 0 to 3 map to fixed rewards with no inflation; any other rating, negative
	/// included, yields 0.
	/// </summary>
	public static int GetLevelReward(int rating)
	{
		switch ( rating )
		{
			case 0 : return WIN_ADVENTURE_0_STAR_PRICE;
			case 1 : return WIN_ADVENTURE_1_STAR_PRICE;
			case 2 : return WIN_ADVENTURE_2_STAR_PRICE;
			case 3 : return WIN_ADVENTURE_3_STAR_PRICE;
		}
		return 0;
	}

	public static int GetPrice(FLOW flow)
	{
		int price = 0;
		switch (flow)
		{
			// Returns early because GetCreateSlotPrice already applies Inflation, and falling
			// through would scale the price twice.
			case FLOW.CREATE_SLOT: return GetCreateSlotPrice();
			case FLOW.DRAW: price = DRAW_PRICE; break;
			case FLOW.COLOR: price = COLOR_PRICE; break;
			case FLOW.VIBRATE: price = VIBRATE_PRICE; break;
			// Publish cost comes straight from FirebaseInterface and skips Inflation, unlike the
			// other flows.
			case FLOW.PUBLISH: return FirebaseInterface.publish_price;

			case FLOW.TRANSLATE: price = TRANSLATE_PRICE; break;
			case FLOW.ROTATE: price = ROTATE_PRICE; break;

			// All seven backscreen styles share one base price.
			case FLOW.BS_CUSTOM: price = BACKSCREEN_PRICE; break;
			case FLOW.BS_UNI: price = BACKSCREEN_PRICE; break;
			case FLOW.BS_ABSTRACT: price = BACKSCREEN_PRICE; break;
			case FLOW.BS_PAPER: price = BACKSCREEN_PRICE; break;
			case FLOW.BS_DECO: price = BACKSCREEN_PRICE; break;
			case FLOW.BS_BOARD: price = BACKSCREEN_PRICE; break;
			case FLOW.BS_ROSE: price = BACKSCREEN_PRICE; break;
			default:
				return 0;
		}
		return Inflation(price);
	}

	public static int GetPrice(POWER_TYPE powerType)
	{
		int price = 0;
		switch (powerType)
		{
			case POWER_TYPE.BIG_JUMP: price = 151; break;
			case POWER_TYPE.ADD_BLUE: price = 153; break;
			case POWER_TYPE.BLACKER: price = 156; break;
			case POWER_TYPE.DOUBLE_ME: price = 168; break;
			case POWER_TYPE.BOUNCER: price = 149; break;
			case POWER_TYPE.GRAVITY_CHANGE: price = 183; break;
			case POWER_TYPE.DOUBLE_LIFE: price = 142; break;
			case POWER_TYPE.FIRE_BLUE: price = 163; break;
			case POWER_TYPE.CHANGE_SIZE: price = 153; break;
			case POWER_TYPE.SHIELD: price = 138; break;
			case POWER_TYPE.FPS_VIEW: price = 143; break;
			case POWER_TYPE.FIRE_RED: price = 210; break;
			case POWER_TYPE.FLY: price = 192; break;
			case POWER_TYPE.TELEPORT_CHANGE: price = 151; break;
			case POWER_TYPE.FREEZE_TIME: price = 151; break;
			// Unknown powers fall through with 0, and Inflation(0) is still 0.
			default:
				price = 0;
				break;
		}
		return Inflation(price);
	}

	public static int GetCreateSlotPrice()
	{
		// Below 10 unlocked slots, a new slot costs Inflation(10). From 10 on, it costs a flat 1
		// that is not inflated.
		if( GameFlowService.instance.GetUnlockedCreateSlot() < CREATE_SLOT_UNLIMITED)
		{
			return Inflation(CREATE_SLOT_PRICE);
		}
		return 1;
	}
		
	public static int Inflation(int price)
	{
		// Scales and then truncates toward zero. With a factor of 1.5, DRAW_PRICE 31 becomes 46.5,
		// which is returned as 46.
		return (int)(price * FirebaseInterface.monetary_inflation);
	}
}
