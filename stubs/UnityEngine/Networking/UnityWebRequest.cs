// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking), with its download handler and send operation, not the real engine.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		readonly string url;
		readonly WWWForm form;
		WebFetch fetch;

		UnityWebRequest(string url, WWWForm form)
		{
			this.url = url;
			this.form = form;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest(uri, formData);
		}

		/// <summary>
		/// Null until SendWebRequest in this stub, whereas Unity's Post already attaches a download
		/// buffer to the request.
		/// </summary>
		public DownloadHandler downloadHandler { get; private set; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			fetch = new WebFetch(url, form);
			downloadHandler = new DownloadHandler(fetch);
			return new UnityWebRequestAsyncOperation(fetch);
		}

		public bool isNetworkError { get { return fetch != null && fetch.done && fetch.error != null && fetch.code == 0; } }

		public bool isHttpError { get { return fetch != null && fetch.done && fetch.code >= 400; } }

		public string error { get { return fetch != null && fetch.done ? fetch.error : null; } }

		/// <summary>
		/// An empty body here; Unity's Dispose frees the request's native resources.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class DownloadHandler
	{
		readonly WebFetch fetch;

		internal DownloadHandler(WebFetch fetch)
		{
			this.fetch = fetch;
		}

		public string text { get { return fetch.done ? Encoding.UTF8.GetString(fetch.bytes) : null; } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		readonly WebFetch fetch;

		internal UnityWebRequestAsyncOperation(WebFetch fetch)
		{
			this.fetch = fetch;
		}

		public override bool isDone { get { return fetch.done; } }
	}
}
