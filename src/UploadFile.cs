using System;
using System.Collections;
using UnityEngine;

public class UploadFile
{
    // call this method to upload the screenshot of the player
    public static IEnumerator UploadFileCo(string localFileName, string username)
    {
        bool debug = false;
        string uploadURL = "http://www.upload.example/upload/upload.php";

        if (debug)
        {
            Debug.Log("############## Uploading " + localFileName);
        }

        string baseFile = string.Empty;

        if (debug)
        {
            Debug.Log("Filename " + baseFile + localFileName);
        }

        WWW localFile = new WWW("file:///" + baseFile + localFileName);

        yield return localFile;
        if (localFile.error == null)
        {
            if (debug)
            {
                Debug.Log("Loaded file successfully");
            }
        }
        else
        {
            if (debug)
            {
                Debug.Log("Open file error: " + localFile.error);
            }
            // A failed read ends the coroutine before any upload is attempted.
            yield break; // stop the coroutine here
        }

        WWWForm postForm = new WWWForm();

        // The name has minute precision, so two uploads by one user within the same minute get the
        // same name.
        string filename = DateTime.Now.ToString("yyyyMMddHHmm") + "-" + username + ".png";

        // The form field is theFile, sent with MIME type image/png whatever the file actually
        // contains.
        postForm.AddBinaryData("theFile", localFile.bytes, filename, "image/png");

        WWW upload = new WWW(uploadURL, postForm);

        yield return upload;
        if (upload.error == null)
        {
            if (debug)
            {
                Debug.Log("upload done :" + upload.text);
            }
        }
        else
        {
            if (debug)
            {
                Debug.Log("Error during upload: " + upload.error);
            }
        }

    }
}
