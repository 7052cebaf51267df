/*
 * Downloads files from URLs to disk one at a time, from a queue of requests that each hold a queue
 * of sub-requests. RequestDownload only enqueues. Each frame, Update takes the next request, then
 * that request's next sub-request, and starts the DownloadFile coroutine. The coroutine clears the
 * current sub-request when it ends, so Update can move on. After a request's last sub-request has
 * run, its callback receives the request's success flag.
 */
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DownloadService : MonoBehaviour {
	/// <summary>
	/// One file to fetch: the source URL and the local path the bytes are written to.
	/// </summary>
	public class SubRequest
	{
		public string url;
		public string filename;

		public SubRequest(string url, string filename)
		{
			this.url = url;
			this.filename = filename;
		}
	}
	/// <summary>
	/// A batch of sub-requests that reports once through callback; level, when set, receives
	/// download progress.
	/// </summary>
	public class Request
	{
		public Queue<SubRequest> subRequests;
		public Action<bool> callback;
		public PW_Level level;
		public SubRequest currentSubRequest;
		/// <summary>
		/// Starts true and only ever turns false, so one failed sub-request marks the whole batch
		/// failed even though the remaining files are still fetched.
		/// </summary>
		public bool success = true;
	}
	
	/// <summary>
	/// When true, enables log lines and the queue overlay drawn in OnGUI.
	/// </summary>
	private bool debug = false;

	Queue<Request> requests = new Queue<Request>();

	public static DownloadService instance;

	Request currentRequest;

	void Awake()
	{
		instance = this;
	}

    // Update is called once per frame
    void Update () {
		// Only one request and one sub-request are active at a time; each branch advances at most
		// one step per frame.
		if(currentRequest == null)
		{
			if(requests.Count > 0)
			{
				currentRequest = requests.Dequeue();
				// For 4 sub-requests, max is 4 and each one is worth 0.25 of the progress bar; an
				// empty queue gives max 0, and its callback then fires with success on the next
				// frame.
				max = currentRequest.subRequests.Count;
				progressPerSubRequest = 1.0f / max;
			}
		}
		else if(currentRequest.currentSubRequest == null)
		{
			if(currentRequest.subRequests.Count > 0)
			{
				currentRequest.currentSubRequest = currentRequest.subRequests.Dequeue();
				// Sub-requests without a URL are dropped without downloading, and Update takes the
				// next one on the following frame.
				if(string.IsNullOrEmpty(currentRequest.currentSubRequest.url))
				{
					currentRequest.currentSubRequest = null;
				}
				else
				{

                    if (debug)
                    {
                        Debug.Log("Call " + currentRequest.currentSubRequest.url);
                    }
                    StartCoroutine(DownloadFile(currentRequest.currentSubRequest.url, currentRequest.currentSubRequest.filename));
				}
			}
			else
			{
				// Called only after the sub-request queue is empty and no download is running.
				currentRequest.callback(currentRequest.success);
				currentRequest = null;
			}
		}
	}

	public void RequestDownload(string url, string filename, Action<bool> callback)
	{
		Request request = new Request();
		request.subRequests = new Queue<SubRequest>();
		request.subRequests.Enqueue(new SubRequest(url, filename));
		request.callback = callback;
		requests.Enqueue(request);
	}
	/// <summary>
	/// The caller's queue is used as is, not copied, and is emptied as downloads proceed.
	/// </summary>
	public void RequestDownload(Queue<SubRequest> subRequests, PW_Level level,  Action<bool> callback)
	{
		Request request = new Request();
		request.level = level;
		request.subRequests = subRequests;
		request.callback = callback;
		requests.Enqueue(request);
	}

	private float max;
	private float progressPerSubRequest;
	
	IEnumerator DownloadFile(string url, string filename) 
	{
		try
        {
            // Incremented here and decremented in the finally block, so the counter stays balanced
            // even when the download throws.
            GoogleCloudInterface.working++;

            if (debug)
            {
                Debug.Log("Load request " + url);
            }

            WWW www = new WWW(url);
            while (!www.isDone)
            {
				if(currentRequest!= null && currentRequest.level!= null)
				{
					// subRequests.Count + 1 is the index from the end of the file being fetched:
					// with max 4 on the first file, Count is 3, giving (4 - 4 + 0.5) * 0.25 =
					// 0.125 at half progress.
					currentRequest.level.progress = (max - (currentRequest.subRequests.Count +1) + www.progress) * progressPerSubRequest;
				}

				yield return null;
            }

            // The exception stops this coroutine before anything is written; the finally block
            // still runs, so Update carries on with the next sub-request.
            if (www.error != null)
            {
                 currentRequest.success = false;
                Debug.LogError("failed to download " + url + ": " + www.error);
                throw new Exception(www.error);
            }
            // filename must contain a forward slash; the folder is everything before the last one,
            // so "a/b/c.png" gives "a/b".
            string folder = filename.Substring(0, filename.LastIndexOf("/"));
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                if (debug)
                {
                    Debug.Log("The directory '" + folder + "' was created successfully at {0}.");
                }
            }

            // Get byte array from web
            byte[] webcontent = www.bytes;

            // Unity handle file writing not a good idea.
            BinaryWriter writer = new BinaryWriter(new System.IO.FileStream(filename, FileMode.Create));
            if (writer != null)
            {
                if (debug)
                {
                    Debug.Log("Done " + filename);
                }

                // Write binary
                writer.Write(webcontent);
                writer.Close();
            }
            else
            {
                Debug.Log("create binary file failed");
            }
        }
        finally
        {
            // Clearing this is what lets Update start the next sub-request, on success or failure
            // alike.
            currentRequest.currentSubRequest = null;
            GoogleCloudInterface.working--;
        }
	}

	void OnGUI()
	{
        if (debug)
        {
            GUI.Label(new Rect(10, 10, 600, 100), "Queue = " + requests.Count);
            GUI.Label(new Rect(10, 60, 600, 100), "currentRequest = " + (currentRequest != null));
            if (currentRequest != null)
            {
                GUI.Label(new Rect(10, 110, 600, 100), "currentRequest.currentSubRequest = " + (currentRequest.currentSubRequest != null));
            }
        }
    }
}
