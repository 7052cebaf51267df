// Stand-in for Unity's WWW (a web request or file read, yieldable in a coroutine), not the real engine.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly WebFetch fetch;

		public WWW(string url)
		{
			this.url = url;
			fetch = new WebFetch(url, null);
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			fetch = new WebFetch(url, form);
		}

		public string url { get; private set; }

		public override bool keepWaiting { get { return !fetch.done; } }

		public bool isDone { get { return fetch.done; } }

		/// <summary>
		/// Jumps from 0 straight to 1 here; Unity reports partial progress while the download runs.
		/// </summary>
		public float progress { get { return fetch.done ? 1f : 0f; } }

		public string error { get { return fetch.done ? fetch.error : null; } }

		public byte[] bytes { get { return fetch.done ? fetch.bytes : new byte[0]; } }

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Dictionary<string, string> responseHeaders { get { return fetch.done ? fetch.headers : new Dictionary<string, string>(); } }

		/// <summary>
		/// Empty here; Unity's Dispose aborts a transfer that is still running.
		/// </summary>
		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}
}
