/*
 * Queues the ids of won levels and, in Update, handles at most one win per frame by incrementing a
 * PlayerPrefs counter keyed by the id plus "w". The first regular win of a level also calls
 * WinByDay (a campaign win is only counted), and IsWin checks only whether that key exists.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ScoreInterface : MonoBehaviour
{
    public static ScoreInterface instance;

    private Queue<String> addWinList = new Queue<string>();
    private Queue<String> addCampaignWinList = new Queue<string>();

    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("Not a null singleton!");
        }
        instance = this;
    }

    void Start()
    {

    }

    public void AddWin(PW_Level level)
    {
        if (level != null)
        {
            // Campaign wins go to their own queue, apart from regular wins.
            if (level.status == PW_Level.STATUS.CAMPAIGN)
            {
                addCampaignWinList.Enqueue(level._id);
            }
            else
            {
                addWinList.Enqueue(level._id);
            }
        }
    }

    void Update()
    {
        if (addWinList.Count > 0)
        {
            String levelID = addWinList.Dequeue();

            // An empty id is dropped without being counted.
            if (levelID == String.Empty)
                return;

            levelID = levelID+"w";

            int win = PlayerPrefs.GetInt(levelID, 0);

            PlayerPrefs.SetInt(levelID, win + 1);

            // For example, id "42" reads key "42w" as 0, stores 1 and calls WinByDay; a later win
            // of the same level stores 2 without calling it.
            if (win == 0)
            {
                GameFlowService.instance.WinByDay();
            }

        }
        else if (addCampaignWinList.Count > 0)
        {
            String levelID = addCampaignWinList.Dequeue() + "w";
            PlayerPrefs.SetInt(levelID, PlayerPrefs.GetInt(levelID, 0) + 1);
        }
    }

    public bool IsWin(PW_Level level)
    {
        if (level == null)
            return false;

        return PlayerPrefs.HasKey(level._id + "w");
    }
}
