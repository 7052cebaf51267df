/*
 * Builds unlock key strings by prefixing an enum value's name: PL_ or FU_ for a player type, and
 * PP_ for a power.
 */
using UnityEngine;

public class Unlocking  {

    public static string GetUnlockName(PLAYER_TYPE playerType)
    {
        return "PL_" + playerType.ToString();
    }

    public static string GetUnlockNameFull(PLAYER_TYPE playerType)
    {
        return "FU_" + playerType.ToString();
    }

    public static string GetUnlockName(POWER_TYPE playerPower)
    {
        return "PP_" + playerPower.ToString();
    }



}
