/*
 * Loads translated strings from a Resources text asset per language into one static dictionary;
 * lookups return the translation, or the key itself when there is none. Init loads English first
 * and then the forced or system language over it, so keys missing from that second file keep their
 * English text. It then rewrites every scene Text whose whole content equals a key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class Local
{
    static Dictionary<String, String> traductions = new Dictionary<string, string>();

    public static String Get(String key)
    {
        if (traductions.ContainsKey(key))
        {
            return traductions[key];
        }
        else
        {
            return key;
        }
    }

    public static String Get(String key, String value)
    {
        if (traductions.ContainsKey(key))
        {
            // Every "%s" is replaced, and the key fallback gets the same substitution.
            return traductions[key].Replace("%s", value);
        }
        else
        {
            return key.Replace("%s", value);
        }
    }

    static void Load(String language)
    {
        TextAsset items = (TextAsset)Resources.Load("strings_" + language, typeof(TextAsset));

        // A missing asset adds nothing, so lookups keep whatever was loaded before.
        if (items == null)
            return;

        var reader = new StringReader(items.text);

        while (true)
        {
            string s = reader.ReadLine();

            if (s == null)
                break;

            if (s.Length < 1)
                continue;

            if (s[0] == '#')
                continue;

            // An entry whose line starts with a double quote spans several lines: the quote is
            // dropped and following lines are joined with newlines up to and including the first
            // line that contains a quote, which closes the value.
            if (s[0] == '"')
            {
                s = s.Substring(1);

                while (true)
                {
                    String sNext = reader.ReadLine();

                    if (sNext == null)
                        break;

                    s += "\n";
                    s += sNext;

                    if (sNext.Contains("\""))
                        break;
                }

                s = s.TrimEnd('"');
            }

            // Only the first '=' splits, so values may contain '='; for example "a=b=c" stores key
            // "a" with value "b=c". Lines with no '=' or an empty value are skipped and leave any
            // earlier translation in place.
            String[] lineSplit = s.Split(new char[] { '=' }, 2);

            if (lineSplit == null)
                continue;

            if (lineSplit.Length < 2)
                continue;

            if (String.IsNullOrEmpty(lineSplit[1]))
                continue;

            traductions[lineSplit[0]] = lineSplit[1].Replace("<br>", "\n").Replace("\\n", "\n");
        }
    }

    public static void Init(String forcedLanguage = null)
    {
        Load("English");

        if (String.IsNullOrEmpty(forcedLanguage))
        {
            forcedLanguage = Application.systemLanguage.ToString();
        }

        if (forcedLanguage != "English")
        {
            Load(forcedLanguage);
        }

        Text[] texts = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text[];

        foreach (Text t in texts)
        {
            // Texts of zero or one character are never translated.
            if (t.text.Length < 2)
                continue;

            if (traductions.ContainsKey(t.text))
            {
                t.text = traductions[t.text];
            }
        }
    }
}
