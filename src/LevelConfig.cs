/// <summary>
/// Représente la configuration d'un niveau.
/// </summary>
[System.Serializable]
public class LevelConfig
{
	/// <summary>
	/// Changed only through SetMode, so the touch table always matches the current mode.
	/// </summary>
	public LEVEL_MODE mode { get; private set; }
	public CAMERA camera;

	/// <summary>
	/// Excluded from serialization; its contents come from SetMode. The first index is a touch type
	/// and the second a shape type cast to int; PlayerControl reads only row 4 (TOUCH_PLAYER).
	/// </summary>
	[System.NonSerialized]
	public TOUCH_ACTION[,] blocHitAction = new TOUCH_ACTION[5, 5];

	public LevelConfig(LEVEL_MODE _mode)
	{
		camera = CAMERA.FOLLOW_HEROS;
		SetMode(_mode);
	}

	/// <summary>
	/// Allocates a fresh table on each call, so overrides from an earlier mode never carry over:
	/// base values are filled first, then the mode switch overwrites chosen cells.
	/// </summary>
	public void SetMode(LEVEL_MODE _mode)
	{
		mode = _mode;

		// TOUCH ACTION : new ordonnancement !
		blocHitAction = new TOUCH_ACTION[5, 5];

		blocHitAction[3, 3]	= TOUCH_ACTION.NONE;
		blocHitAction[3, 0]	= TOUCH_ACTION.NONE;
		blocHitAction[3, 2]	= TOUCH_ACTION.NONE;
		blocHitAction[3, 1]	= TOUCH_ACTION.NONE;
		blocHitAction[3, 4]	= TOUCH_ACTION.NONE;

		blocHitAction[0, 3]	= TOUCH_ACTION.NONE;
		blocHitAction[0, 0]	= TOUCH_ACTION.AWAKE_THEN_FALL;
		blocHitAction[0, 2]	= TOUCH_ACTION.BOUNCE;
		blocHitAction[0, 1]	= TOUCH_ACTION.KILL;
		blocHitAction[0, 4]	= TOUCH_ACTION.AWAKE_THEN_MOVE;

		blocHitAction[2, 3]	= TOUCH_ACTION.NONE;
		blocHitAction[2, 0]	= TOUCH_ACTION.NONE;
		blocHitAction[2, 2]	= TOUCH_ACTION.BOUNCE;
		blocHitAction[2, 1]	= TOUCH_ACTION.KILL;
		blocHitAction[2, 4]	= TOUCH_ACTION.NONE;

		blocHitAction[1, 3]	= TOUCH_ACTION.NONE;
		blocHitAction[1, 0]	= TOUCH_ACTION.NONE;
		blocHitAction[1, 2]	= TOUCH_ACTION.NONE;
		blocHitAction[1, 1]	= TOUCH_ACTION.NONE;
		blocHitAction[1, 4]	= TOUCH_ACTION.NONE;

		blocHitAction[4, 3]	= TOUCH_ACTION.NONE;
		blocHitAction[4, 0]	= TOUCH_ACTION.NONE;
		// Base player row: shape type 2 bounces, 1 kills, and the other three do nothing.
		blocHitAction[4, 2]	= TOUCH_ACTION.BOUNCE;
		blocHitAction[4, 1]	= TOUCH_ACTION.KILL;
		blocHitAction[4, 4]	= TOUCH_ACTION.NONE;


		// NES : new value
		// Hero collides ...
		switch (mode)
		{
			// These modes write row 4 with the same values as the base, so their player behaviour
			// is the default.
			case LEVEL_MODE.BALL_TOUCH_ONE_BLUE:
			case LEVEL_MODE.BALL_ESCAPE:
				blocHitAction[4, 0] = TOUCH_ACTION.NONE;
				blocHitAction[4, 2] = TOUCH_ACTION.BOUNCE;
				blocHitAction[4, 1] = TOUCH_ACTION.KILL;
				break; 

			// Only cells [0,0] and [0,4] differ from the base here; [0,2] and [0,1] are rewritten
			// with their base values.
			case LEVEL_MODE.MARIO_KILL_ALL_BLUE:
				blocHitAction[0, 4] = TOUCH_ACTION.AWAKE_THEN_EXPLODE_ONCE;
				blocHitAction[0, 0] = TOUCH_ACTION.AWAKE_THEN_EXPLODE_ONCE;
				blocHitAction[0, 2] = TOUCH_ACTION.BOUNCE;
				blocHitAction[0, 1] = TOUCH_ACTION.KILL;
				break; 

			// Compared with the base, only [0,4] (AWAKE_THEN_FALL instead of AWAKE_THEN_MOVE) and
			// [2,0] (BOUNCE instead of NONE) change; every other cell repeats its base value.
			case LEVEL_MODE.MARIO_LEAVE_SHEET:
				// TOUCH ACTION
				blocHitAction[3, 3] = TOUCH_ACTION.NONE;
				blocHitAction[3, 0] = TOUCH_ACTION.NONE;
				blocHitAction[3, 2] = TOUCH_ACTION.NONE;
				blocHitAction[3, 1] = TOUCH_ACTION.NONE;
				blocHitAction[3, 4] = TOUCH_ACTION.NONE;

				blocHitAction[0, 3] = TOUCH_ACTION.NONE;
				blocHitAction[0, 0] = TOUCH_ACTION.AWAKE_THEN_FALL;
				blocHitAction[0, 2] = TOUCH_ACTION.BOUNCE;
				blocHitAction[0, 1] = TOUCH_ACTION.KILL;
				blocHitAction[0, 4] = TOUCH_ACTION.AWAKE_THEN_FALL;

				blocHitAction[2, 3] = TOUCH_ACTION.NONE;
				blocHitAction[2, 0] = TOUCH_ACTION.BOUNCE;
				blocHitAction[2, 2] = TOUCH_ACTION.BOUNCE;
				blocHitAction[2, 1] = TOUCH_ACTION.KILL;
				blocHitAction[2, 4] = TOUCH_ACTION.NONE;

				blocHitAction[1, 3] = TOUCH_ACTION.NONE;
				blocHitAction[1, 0] = TOUCH_ACTION.NONE;
				blocHitAction[1, 2] = TOUCH_ACTION.NONE;
				blocHitAction[1, 1] = TOUCH_ACTION.NONE;
				blocHitAction[1, 4] = TOUCH_ACTION.NONE;

				blocHitAction[4, 3] = TOUCH_ACTION.NONE;
				blocHitAction[4, 0] = TOUCH_ACTION.NONE;
				blocHitAction[4, 2] = TOUCH_ACTION.BOUNCE;
				blocHitAction[4, 1] = TOUCH_ACTION.KILL;
				blocHitAction[4, 4] = TOUCH_ACTION.NONE;
				break; 

			default:
				break;
		}

	}
	public enum TOUCH_TYPE
	{
		/// <summary>
		/// Used as the first index of blocHitAction when a player touches a shape.
		/// </summary>
		TOUCH_PLAYER = 4
	}

	// Action d'un bloc sur un hero
	public enum TOUCH_ACTION
	{
		/// <summary>
		/// KILL is 0, the default of a new enum array, so a cell would kill if SetMode ever left it
		/// unset; SetMode sets all 25.
		/// </summary>
		KILL=0,
		BOUNCE=1,
		MOVE=2,
		AWAKE_THEN_FALL=3,
		AWAKE_THEN_BOUNCE=4,
		AWAKE_THEN_MOVE=5,
		AWAKE_THEN_EXPLODE_ONCE=6,
        NONE=7,
    };

	public enum CAMERA
	{
		FOLLOW_HEROS,
		FULL
	};
};
