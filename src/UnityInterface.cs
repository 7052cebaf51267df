/*
 * Queues PlayerPrefs writes and applies them from Update, so PlayerPrefs is only touched on the
 * main loop. Callers set saveUserRequest to ask for a user save on the next frame. The Set methods
 * and the flag go through the static instance, so it must exist first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Interface Unity
/// Gère les Prefs (Sur le Thread principal)
/// </summary>
public class UnityInterface : MonoBehaviour {

    public static UnityInterface instance;
    public bool saveUserRequest;

    /// <summary>
    /// FIFO order is kept, so the last queued write to a key wins.
    /// </summary>
    private Queue<Prefs> listPrefs = new Queue<Prefs>();
    private struct Prefs
    {
        public string key;
        public System.Object value;
        public TYPE type;
    }

    enum TYPE { TYPE_INT, TYPE_STRING}

    // Singleton
    void Awake()
    {
        // A second instance logs an error and leaves the first as the static reference.
        if(instance != null)
        {
            Debug.LogError("Not a null singleton!");
            return;
        }

        instance = this;
    }

    // Set un pref "int"
    public void SetPrefsInt(string key, int value)
    {
        Prefs prefs = new Prefs();
        prefs.key = key;
        prefs.value = value;
        prefs.type = TYPE.TYPE_INT;

        listPrefs.Enqueue(prefs);
    }

    // Set un pref "string"
    public void SetPrefsString(string key, string value)
    {
        Prefs prefs = new Prefs();
        prefs.key = key;
        prefs.value = value;
        prefs.type = TYPE.TYPE_STRING;

        listPrefs.Enqueue(prefs);
    }

    // Met à jour
    void Update()
    {
        if(listPrefs.Count > 0)
        {
            // Only one entry is applied per frame; a burst of 10 writes takes 10 frames.
            Prefs prefs = listPrefs.Dequeue();

            switch(prefs.type)
            {
                case TYPE.TYPE_INT:
                    // The cast matches the type tag set by SetPrefsInt or SetPrefsString.
                    PlayerPrefs.SetInt(prefs.key, (int)prefs.value);
                    break;
                case TYPE.TYPE_STRING:
                    PlayerPrefs.SetString(prefs.key, (string)prefs.value);
                    break;
            }
        }
        
        if(saveUserRequest)
        {
            // The flag is cleared before Save, so several requests made in the same frame produce
            // one save.
            saveUserRequest = false;
            Game.instance.gameData.user.Save();
        }
    }
}
