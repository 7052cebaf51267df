/*
 * Builds the list of selectable characters from prefabs at Awake, filtering each by its platform
 * scope and by a late-December swap. Lookups find a character by type and step forward or backward
 * through that list with wrap-around. The chosen type lives in Game.instance.gameData.playerType;
 * SetPlayer writes it, marks it in PlayerPrefs and refreshes the rank. Power definitions are found
 * by a linear search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInterface : MonoBehaviour
{
    private bool debug = false;
    public const PLAYER_TYPE DEFAULT_PLAYER_TYPE = PLAYER_TYPE.STICKMAN;
    public static PlayerInterface instance;

    public GameObject choosePlayerDialog;

    public UnityEngine.Object[] playerPrefabs;
    private List<PlayerControlMario> playerList = new List<PlayerControlMario>();

    public GameObject gameObject_Shield;
    public FireBall prefab_FireBallBlue;
    public GameObject gameObject_BlueElement;

    public PowerDef[] powers;

    public Texture2D texture_double;

    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("Not a null singleton!");
        }
        instance = this;

        UpdatePlayerList();
    }

    public static PLAYER_TYPE FindPlayerTypeFromString(string name)
    {
        // Tries each value from STICKMAN up to COUNT and compares enum names
        // with exact case; no match gives INVALID.
        for (PLAYER_TYPE i = PLAYER_TYPE.STICKMAN; i < PLAYER_TYPE.COUNT; i++)
        {
            if (i.ToString() == name)
                return i;
        }

        return PLAYER_TYPE.INVALID;
    }

    /// <summary>
    /// Returns the first definition with that power, or null when none matches.
    /// </summary>
    public PowerDef FindPowerDef(POWER_TYPE playerPower)
    {
        foreach (PowerDef powerDef in powers)
        {
            if (powerDef.power == playerPower)
                return powerDef;
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the list in prefab order, which sets the order used by the next and previous
    /// lookups; prefabs without a PlayerControlMario component are skipped.
    /// </summary>
    void UpdatePlayerList()
    {
        playerList.Clear();

        foreach (GameObject prefab in playerPrefabs)
        {
            if (prefab == null)
                continue;

            PlayerControlMario playerMario = prefab.GetComponent<PlayerControlMario>();

            if (playerMario == null)
                continue;

            playerMario.UpdateType();

            bool show = false;

            switch (playerMario.scope)
            {
                case PLAYER_SCOPE.ALL:
                    show = true;
                    break;
                case PLAYER_SCOPE.ANDROID_ONLY:
                    show = (Application.platform == RuntimePlatform.Android);
                    break;
                case PLAYER_SCOPE.IOS_ONLY:
                    show = (Application.platform == RuntimePlatform.IPhonePlayer);
                    break;
                case PLAYER_SCOPE.NOT_IOS:
                    show = !(Application.platform == RuntimePlatform.IPhonePlayer);
                    break;
            }

            // Between 23 and 26 December the STICKMAN prefab is hidden and the NOEL prefab is
            // shown instead. The NOEL prefab's type is relabeled STICKMAN, so lookups by the
            // default type return it.
            if (IsChristmasPeriod() == true)
            {
                if (playerMario.type == PLAYER_TYPE.STICKMAN)
                {
                    show = false;
                }

                if ( playerMario.type == PLAYER_TYPE.NOEL)
                {
                    show = true;
                    playerMario.type = PLAYER_TYPE.STICKMAN;
                }
            }

            if (show == false)
                continue;

            playerMario.Init();

            playerList.Add(playerMario);
        }

    }

    public static bool IsChristmasPeriod()
    {
        // Day above 22 and below 27 means 23 to 26 December inclusive, by local device time.
        return (DateTime.Now.Month == 12 && DateTime.Now.Day > 22 && DateTime.Now.Day < 27);
    }

    public PlayerControlMario FindCurrentPlayer()
    {
        return FindPlayer(Game.instance.gameData.playerType);
    }

    /// <summary>
    /// Linear search over the filtered list; a type filtered out by scope or season gives -1 and
    /// logs an error.
    /// </summary>
    int FindPlayerIndex(PLAYER_TYPE playerType)
    {
        for (int idPlayer = 0; idPlayer < playerList.Count; idPlayer++)
        {
            PlayerControlMario playerMario = playerList[idPlayer];

            if (playerMario.type == playerType)
            {
                return idPlayer;
            }
        }

        Debug.LogError("Cannot Find Player index " + playerType + " ("+ playerList.Count+")");
        return -1;
    }

    public PlayerControlMario FindPlayer(PLAYER_TYPE playerType)
    {
        int idPlayer = FindPlayerIndex(playerType);

        if (idPlayer < 0 )
            return null;

        if (idPlayer < playerList.Count)
        {
            PlayerControlMario playerMario = playerList[idPlayer];
            // Init runs again on every successful lookup, not only when the list is built.
            playerMario.Init();
            return playerMario;
        }

        Debug.LogError("Cannot Find Player " + playerType+" out of range");
        return playerList[0];
    }

    /// <summary>
    /// Wraps from the last entry to the first, and an unknown type also gives the first; for
    /// example, with three players, index 2 gives index 0. The list must hold at least one player.
    /// </summary>
    public PlayerControlMario FindPlayerTypeNext(PLAYER_TYPE playerType)
    {
        int idPlayer = FindPlayerIndex(playerType);

        if (idPlayer < 0)
            return playerList[0];

        if (idPlayer == playerList.Count - 1)
            return playerList[0];

        idPlayer++;

        if (idPlayer < playerList.Count)
        {

            return playerList[idPlayer];
        }

        return playerList[0];
    }

    public PlayerControlMario FindPlayerTypePrevious(PLAYER_TYPE playerType)
    {
        int idPlayer = FindPlayerIndex(playerType);

        if (idPlayer < 0)
            return playerList[0];

        // From the first entry it wraps to the last; for example, with three players, index 0
        // gives index 2.
        if (idPlayer == 0)
            return playerList[playerList.Count - 1];

        idPlayer--;

        if (idPlayer < playerList.Count)
        {
            return playerList[idPlayer];
        }

        return playerList[0];
    }

    public void SetPlayer(PLAYER_TYPE newPlayerType)
    {
        // Stores 1 under the type's name in PlayerPrefs.
        PlayerPrefs.SetInt(newPlayerType.ToString(), 1);
        Game.instance.gameData.playerType = newPlayerType;
        GoogleAnalytics.LogEvent("PlayerType", newPlayerType.ToString(), string.Empty);

        GameFlowService.instance.RefreshRank();
    }

    public void OnClick_ChoosePlayer()
    {
        choosePlayerDialog.SetActive(true);
        // The dialog is shown before its page is reset to the list and refreshed.
        Access_ChoosePlayer page=choosePlayerDialog.GetComponent<Access_ChoosePlayer>();
        page.OpenListPage();
        page.Refresh();
    }
}
