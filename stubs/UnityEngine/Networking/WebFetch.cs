// Stand-in for the engine's web transfer shared by WWW and UnityWebRequest (HttpClient, or the disk for paths and file: URLs), not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal class WebFetch
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public volatile bool done;
		public string error;
		public long code;
		public byte[] bytes = new byte[0];
		public readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		// Starts at once; counts in Runtime.PendingRequests until the answer (or the failure) is in.
		public WebFetch(string url, WWWForm form)
		{
			Interlocked.Increment(ref Runtime.PendingRequests);
			Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("http://") || url.StartsWith("https://"))
						await Http(url, form);
					else
						Disk(url);
				}
				catch (Exception e)
				{
					error = e.InnerException != null ? e.InnerException.Message : e.Message;
				}
				finally
				{
					done = true;
					Interlocked.Decrement(ref Runtime.PendingRequests);
				}
			});
		}

		async Task Http(string url, WWWForm form)
		{
			// this machine has no network: only its own servers (the game-server stand-in) can be reached
			if (!new Uri(url).IsLoopback)
			{
				Runtime.Print("WEB (not reached, no network): " + url);
				throw new HttpRequestException("Cannot resolve destination host");
			}
			using (var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url))
			{
				if (form != null)
					request.Content = form.Content();
				using (var response = await client.SendAsync(request))
				{
					code = (int)response.StatusCode;
					foreach (var h in response.Headers)
						headers[h.Key] = string.Join(", ", h.Value);
					foreach (var h in response.Content.Headers)
						headers[h.Key] = string.Join(", ", h.Value);
					headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + code + " " + response.ReasonPhrase;
					bytes = await response.Content.ReadAsByteArrayAsync();
					if (code >= 400)
						error = code + " " + response.ReasonPhrase;
				}
			}
		}

		void Disk(string url)
		{
			string path = url;
			if (path.StartsWith("jar:"))
				path = path.Substring(4).Replace("!/", "/");
			if (path.StartsWith("file://"))
				path = Uri.UnescapeDataString(path.Substring(7));
			if (!File.Exists(path))
			{
				error = "Couldn't open file " + path;
				return;
			}
			bytes = File.ReadAllBytes(path);
			code = 200;
		}
	}
}
