/*
 * Checks a key string locally and, if it passes, posts it with the current user's ID to a remote
 * function inside a coroutine, so callers must start it with StartCoroutine. Every path invokes
 * the callback exactly once: true only for an "OK" reply, false otherwise.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.Networking;

public class KeysInterface : MonoBehaviour
{
    private const string URL_CLOUD_FUNCTION = "https://key-service.example/checkKey";

    public static IEnumerator CheckKey(string key, CheckKeyResult checkKeyResult)
    {
        bool debug = false;

        if (debug == true)
            Debug.Log(">>> CheckKey(" + key + ")");

        // Rejects a key before any network call unless it is exactly 19 characters with none of
        // these characters, for example four groups of four joined by three dashes; the fixed
        // sample string is refused too.
        if (key.Contains("\n") == true ||
			key.Contains("+") == true ||
			key.Contains("/") == true ||
			key.Contains("@") == true ||
			key.Contains("_") == true ||
			key.Length != 19 ||
			key == "ABCD-EFGH-1234-5678")
        {
            if (debug == true)
                Debug.Log(">>> CheckKey => INVALID FORMAT");

            checkKeyResult(false);

            yield break;
        }

        GoogleAnalytics.LogEvent("CheckCode", key, string.Empty, -33333);

        WWWForm form = new WWWForm();
        form.AddField("key", key);
        form.AddField("name", Game.instance.gameData.user.ID);

        if (debug == true)
            Debug.Log(">>> Call");

        // The using block disposes the request once the reply has been read, on success or error.
        using (UnityWebRequest www = UnityWebRequest.Post(URL_CLOUD_FUNCTION, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                checkKeyResult(false);
            }
            else
            {
                // Only an exact, case-sensitive "OK" body counts as success; any other body is
                // logged and reported as false.
                if (www.downloadHandler.text == "OK")
                {
                    if (debug == true)
                        Debug.Log(">>> CheckKey OK");

                    GoogleAnalytics.LogEvent("CodeOK", key, Game.instance.gameData.user.ID, -33333);

                    checkKeyResult(true);
                }
                else
                {
                    Debug.Log(www.downloadHandler.text);
                    checkKeyResult(false);
                }
            }
        }
    }

    public delegate void CheckKeyResult(bool success);
}
