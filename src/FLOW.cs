/*
 * Numbers the FLOW steps from 0 to 25, covering creation, drawing options, BS_ and BC_ entries,
 * publishing, skins, power and version purchases.
 */
using UnityEngine;

[System.Serializable]
public enum FLOW
{
    CREATE = 0,
    CREATE_SLOT = 1,

    DRAW = 2,
    COLOR = 3,
    EASY = 4,
    NORMAL = 5,
    HARD = 6,
    VIBRATE = 7,
    ROTATE = 8,
    TRANSLATE =9,

    BS_CUSTOM = 10,
    BS_UNI = 11,
    BS_PAPER = 12,
    BS_DECO = 13,
    BS_BOARD = 14,
    BS_ROSE = 15,
    BS_ABSTRACT=16,

    BC_CRATE=17,
    BC_KILL=18,
    PUBLISH = 19,
    NEXT_STAGE = 20,
    SKIN = 21,
    PLAYER = 22,

    POWER = 23,

    SILVER_VERSION = 24,
    GOLD_VERSION = 25,

    /// <summary>
    /// COUNT is 26, the number of values before it.
    /// </summary>
    COUNT = 26,
    INVALID = 27
}
