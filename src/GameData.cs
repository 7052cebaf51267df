/*
 * Holds the player's options, user profile and per-skin values, and persists them through
 * PlayerPrefs. The constructor sets defaults, Load reads each option back with matching fallbacks
 * and rebuilds the skin dictionary from one semicolon-separated string, and Save writes the same
 * keys and format, so the two must change together. UpdateUser copies a server user record into
 * the user held by Game.instance.gameData and relocks or unlocks the silver flow from the role.
 * Skin lookups are keyed by player type plus skin name, and a missing entry reads as 0.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;

public class GameData
{


    public DescUser user;

    //Options
    public bool orthographicCamera;
    public bool followCamera;
    public bool verticalJump;

    /// <summary>
    /// pureColor and debugMode are not written by Save or read by Load, so they reset to false on
    /// every start.
    /// </summary>
    public bool pureColor;

    public bool debugMode;

    public PLAYER_TYPE playerType;

    /// <summary>
    /// Tuple compares by content, so a tuple built later with the same type and name finds the same
    /// entry.
    /// </summary>
    public Dictionary<Tuple<PLAYER_TYPE, string>, int> skins;

    public GameData()
    {
        user = new DescUser(USER_ROLE.USER_FREE);
        user.campaign = new Campaign();

        orthographicCamera = false;
        followCamera = true; //default : follow camera
        verticalJump = true; //default : vertical jMP
        playerType = PLAYER_TYPE.STICKMAN;
        skins = new Dictionary<Tuple<PLAYER_TYPE, string>, int>();
    }



    public void Load()
    {
        // Booleans are stored as ints and any nonzero value reads as true; the second argument is
        // used only when the key is absent, giving a fresh install orthographic off and follow
        // camera and vertical jump on.
        orthographicCamera = (PlayerPrefs.GetInt("orthographicCamera", 0) != 0);
        
        user.Load();
        followCamera = (PlayerPrefs.GetInt("followCamera", 1) != 0);
        verticalJump = (PlayerPrefs.GetInt("verticalJump", 1) != 0);

        // The stored int is cast straight to the enum with no range check.
        playerType = (PLAYER_TYPE) PlayerPrefs.GetInt("playerType", 0);

        // New skin serialization
        string skinsSerialized = PlayerPrefs.GetString("skins", string.Empty);
        skins = new Dictionary<Tuple<PLAYER_TYPE, string>, int>();
        // Each entry has the form "TYPE:name=value", e.g. "STICKMAN:red=3" splits into
        // "STICKMAN:red" and "3", then into "STICKMAN" and "red". The trailing ';' written by Save
        // and an empty stored string both give empty entries, which fail the length check and are
        // skipped.
        string[] skinEntries = skinsSerialized.Split(';');
        foreach (string skin in skinEntries)
        {
            // Only the first '=' splits, so a value holding another '=' fails TryParse and the
            // entry is dropped; likewise only the first ':' separates type from name.
            string[] content = skin.Split(new char[] {'='}, 2);
            if (content.Length == 2)
            {
                string[] player = content[0].Split(new char[] {':'}, 2);
                if (player.Length == 2)
                {
                    // An entry whose type string yields INVALID is refused by the private
                    // SetSkinValue with a logged error.
                    PLAYER_TYPE playerType = PlayerInterface.FindPlayerTypeFromString(player[0]);
                    int skinValue;
                    if (int.TryParse(content[1], out skinValue))
                    {
                        SetSkinValue(playerType, player[1], skinValue);
                    }
                }
            }
        }
    }


    /// <summary>
    /// The parameter shadows the user field, and every write goes to Game.instance.gameData.user,
    /// which is this object's user only when this is that instance. Favorites are merged: new ones
    /// are added, none are removed.
    /// </summary>
    public void UpdateUser(JSON_User user)
    {
        if(user.favorites != null) {
            foreach (string favorite in user.favorites)
            {
                if (!Game.instance.gameData.user.favorites.Contains(favorite))
                {
                    Game.instance.gameData.user.favorites.Add(favorite);
                }
            }
        }


        Game.instance.gameData.user.name = user.fullname;
        // A year of 1 or less, including 0, is stored as -1.
        if (user.year > 1)
        {
            Game.instance.gameData.user.year = user.year;
        }
        else
        {
            Game.instance.gameData.user.year = -1;
        }
        
        Game.instance.gameData.user.country = user.country;
        Game.instance.gameData.user.mail = user.email;
        Game.instance.gameData.user.role = Game.GetUserRole( user.role );
        GoogleAnalytics.LogEvent("Role", Game.instance.gameData.user.role.ToString(), string.Empty, -33333);
        // FREE relocks the silver flow, USER and GUEST unlock it, BANNED quits the application;
        // any other role leaves the flow unchanged.
        switch (Game.instance.gameData.user.role)
        {
            case USER_ROLE.USER_FREE:
                GameFlowService.instance.Relock(FLOW.SILVER_VERSION);
                break;

            case USER_ROLE.USER:
                case USER_ROLE.GUEST:
                GameFlowService.instance.Unlock(FLOW.SILVER_VERSION);
                break;
            case USER_ROLE.BANNED:
                Application.Quit();
                break;
        }
    }

    public void Save()
    {
        user.Save();
        PlayerPrefs.SetInt("orthographicCamera",    (orthographicCamera) ? 1 : 0);
        PlayerPrefs.SetInt("followCamera",          (followCamera) ? 1 : 0);
        PlayerPrefs.SetInt("verticalJump",          (verticalJump) ? 1 : 0);

        
        PlayerPrefs.SetInt("playerType",  (int) playerType);

        // New choice serialization
        string skinsString = string.Empty;
        foreach (var skin in skins)
        {
            var pair = skin.Key;
            // Produces the "TYPE:name=value;" form Load parses, so skin names must not contain ';'
            // or '=' to read back unchanged.
            skinsString += (pair.Item1.ToString() + ":" + pair.Item2 + "=" + skin.Value + ";");
        }
        PlayerPrefs.SetString("skins", skinsString);
    }

    /// <summary>
    /// Returns 0 both when the dictionary is null and when the pair has no entry, so 0 also means
    /// "never set".
    /// </summary>
    public int GetSkinValue(Skin skin)
    {
        if (skins == null)
        {
            return 0;
        }
        PLAYER_TYPE playerType = skin.GetPlayerType();
        string skinName = skin.GetName();

        // New choice serialization
        var pair = new Tuple<PLAYER_TYPE, string>(playerType, skinName);
        if (!skins.ContainsKey(pair))
        {
            return 0;
        }

        return skins[pair];
    }

    /// <summary>
    /// Null skins are logged and ignored; otherwise the skin's type and name are passed to the
    /// private overload.
    /// </summary>
    public void SetSkinValue(Skin skin, int value)
    {
        if (skin == null)
        {
            Debug.LogError("SetSkinValue: NULL skin param");
            return;
        }
        SetSkinValue(skin.GetPlayerType(), skin.GetName(), value);
    }

    /// <summary>
    /// Sole writer of the dictionary: rejects INVALID types, creates the dictionary if null, and
    /// overwrites any existing value for the same pair.
    /// </summary>
    private void SetSkinValue(PLAYER_TYPE playerType, string skinName, int value)
    {
        // Save only player with SKIN
        if (playerType == PLAYER_TYPE.INVALID)
        {
            Debug.LogError("Cannot save skin of INVALID");
            return;
        }

        if (skins == null)
        {
            skins = new Dictionary<Tuple<PLAYER_TYPE, string>, int>();
        }

        // New choice serialization
        var pair = new Tuple<PLAYER_TYPE, string>(playerType, skinName);
        skins[pair] = value;
    }
}
