/*
 * Keeps progress state (diamond counts, editor slots, season, episode, named unlock flags and one
 * float per player type) and turns it into and out of a flat "{key:value,...}" string. ToString
 * writes the fields and ends with a CHECK entry from MagicValue, which hashes the device's Android
 * ID with a sum of remainders of the counters. Load parses the same string, recomputes that value
 * from the freshly parsed fields and compares it with CHECK. On a match it raises createSlot to at
 * least 2; on a mismatch it either deletes the "level" PlayerPrefs key and asks GameFlowService to
 * save, or resets unlocks and counters. Both paths that return true set
 * GameFlowService.instance.refreshRequest.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Gère les indicateurs de déverrouillage.
/// 
/// Ces drapeaux peuvent être déverrouillés par le joueur
/// Ces drapeaux persisteront sur différentes sessions de l'application.
/// </summary>
public class GameFlow
{

    public GameFlow()
    {
    }

    // MAGIC :D       
    private string MagicValue()
    {
        // Example: diamonds 10, consumedDiamonds 3, createSlot 2, episode 1, season 1 give
        // 0+1+3+3+2+1+1+1+1 = 13, appended to the Android ID before hashing. Because unlocks and
        // players are not summed, they do not affect the check, and a string saved on another
        // device hashes differently.
        int s = diamonds % 2 + diamonds % 3 + diamonds % 7 + consumedDiamonds % 5 + createSlot + episode % 2 + episode % 3 + season % 3 + season % 5;
        string result = Encoder.CalculateMD5Hash(NativeInterface.instance.GetAndroidID() + s);
        return result;
    }

    // crystals and gems
    public int diamonds;
    public int consumedDiamonds;

    // editor
    public int createSlot = 2;

    // flows
    public Dictionary<string, bool> unlocks = new Dictionary<string, bool>();

    // episodes
    public int season = 1;
    public int episode = 1;

    /// <summary>
    /// Indexed by (int)PLAYER_TYPE; ToString writes only positive entries, so zeros are not saved
    /// and load back as the array default of 0.
    /// </summary>
    public float[] players = new float[14];

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this reads (no SK_/PL_/PP_ prefix and SILVER_VERSION
    /// present) or GOLD_VERSION present: gold opens every flag, silver all but those prefixes. Only
    /// key presence is tested for these two, not the stored bool.
    /// </summary>
    public bool IsUnlocked(string flowStr)
    {
        if (!flowStr.StartsWith("SK_") && !flowStr.StartsWith("PL_") && !flowStr.StartsWith("PP_") && unlocks.ContainsKey(FLOW.SILVER_VERSION.ToString()) ||
            unlocks.ContainsKey(FLOW.GOLD_VERSION.ToString()))
        {
            return true;
        }
        if (unlocks.ContainsKey(flowStr))
        {
            return unlocks[flowStr];
        }

        return false;
    }

    /// <summary>
    /// Input shorter than 5 characters or not wrapped in braces resets only season and episode and
    /// returns false, leaving every other field as it was.
    /// </summary>
    public bool Load(string json)
    {
        if (json == null || json.Length < 5 || !json.StartsWith("{") || !json.EndsWith("}"))
        {
            season = 1;
            episode = 1;
            return false;
        }
        json = json.Substring(1, json.Length - 2);

        // Splitting on ',' means no key or value may contain a comma.
        string[] tokens = json.Split(',');
        string CHECK = string.Empty;

        // If an int.Parse throws, parsing stops there; fields read before it are kept and the
        // comparison below still runs, with CHECK empty if it had not been reached.
        try
        {
            foreach (string t in tokens)
            {
                // Splits on the first ':' only; tokens without one are ignored.
                string[] s = t.Split(new[] { ':' }, 2);
                if (s.Length != 2)
                {
                    continue;
                }

                switch (s[0])
                {
                    case "CHECK":
                        CHECK = s[1];
                        break;

                    case "diamonds":
                        diamonds = int.Parse(s[1]);
                        break;

                    case "consumedDiamonds":
                        consumedDiamonds = int.Parse(s[1]);
                        break;

                    case "season":
                        season = int.Parse(s[1]);
                        break;

                    case "episode":
                        episode = int.Parse(s[1]);
                        break;

                    case "slots":
                        createSlot = int.Parse(s[1]);
                        break;

                    default:
                        // Is it a player ?
                        PLAYER_TYPE pType = PlayerInterface.FindPlayerTypeFromString(s[0]);
                        if (pType != PLAYER_TYPE.INVALID)
                        {
                            float value;
                            // Invariant culture matches the format ToString writes; an unparsable
                            // value sets that player's entry to 0.
                            if (float.TryParse(s[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                            {
                                players[(int)pType] = value;
                            }
                            else
                            {
                                players[(int)pType] = 0;
                            }
                        }
                        else
                        {
                            // Any other key not set to "False" becomes an unlock flag stored as
                            // true, so flags saved as False are never added back. An old
                            // FULL_VERSION key is renamed to SILVER_VERSION first.
                            if (s[1] != "False")
                            {
                                // Retro-compativilté
                                if (s[0] == "FULL_VERSION")
                                {
                                    s[0] = "SILVER_VERSION";
                                }

                                unlocks[s[0]] = true;
                            }
                        }
                        break;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Invalid parsing:" + e);
        }

        // Computed only after the loop, so it uses the counters just loaded.
        string s2 = MagicValue();
        if (s2 != CHECK)
        {
            Debug.LogError("Hack detected :");
            // With a "level" key present, the key is deleted and the loaded values are kept and
            // saved; otherwise unlocks and counters are reset while season, episode and players
            // keep their loaded values, and false is returned.
            if (PlayerPrefs.HasKey("level"))
            {
                PlayerPrefs.DeleteKey("level");
                GameFlowService.instance.Save(true);

                GameFlowService.instance.refreshRequest = true;
                return true;
            }

            unlocks.Clear();
            diamonds = 1;
            consumedDiamonds = 0;
            createSlot = 2;
        }
        else
        {
            if (createSlot < 2)
            {
                createSlot = 2;
            }

            GameFlowService.instance.refreshRequest = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Example output:
    /// "{diamonds:10,consumedDiamonds:3,season:1,episode:1,slots:2,SILVER_VERSION:True,CHECK:...}".
    /// CHECK goes last and is computed from the current fields, which is what Load recomputes.
    /// </summary>
    public override string ToString()
    {
        string o = "{";

        o += "diamonds:" + diamonds;
        o += ",consumedDiamonds:" + consumedDiamonds;

        o += ",season:" + season;
        o += ",episode:" + episode;

        o += ",slots:" + createSlot;

        foreach (KeyValuePair<string, bool> pair in unlocks)
        {
            o += "," + pair.Key + ":" + pair.Value;
        }
        // Walks indices from STICKMAN up to 13, matching the 14 slots of players.
        for (PLAYER_TYPE pType = PLAYER_TYPE.STICKMAN; (int)pType < 14; ++pType)
        {
            if (players[(int)pType] > 0)
            {
                o += "," + pType.ToString() + ":" + players[(int)pType].ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        o += ",CHECK:" + MagicValue() + "}";


        return o;
    }
}
