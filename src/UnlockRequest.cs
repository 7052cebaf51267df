/*
 * A data holder for an unlock's flow, skin, skin value, player type and power.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


class UnlockRequest
{
    public FLOW unlockFlow;
    public Skin unlockSkin;
    public int unlockSkinValue = -1;
    public PLAYER_TYPE playerType = PLAYER_TYPE.INVALID;
    public POWER_TYPE playerPower = POWER_TYPE.NONE;
};
