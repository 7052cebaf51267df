// Stand-in for Firebase Remote Config (Firebase.RemoteConfig), not the real SDK: a fetch reads the overrides
// from remote_config.json (one JSON object of key -> value) in the data folder; without that file it fetches nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
	public enum LastFetchStatus { Success, Failure, Pending }

	public enum FetchFailureReason { Invalid, Throttled, Error }

	public class ConfigInfo
	{
		public LastFetchStatus LastFetchStatus = LastFetchStatus.Pending;
		public FetchFailureReason LastFetchFailureReason = FetchFailureReason.Invalid;
		public DateTime FetchTime;
		public DateTime ThrottledEndTime;
	}

	// A value is held as text, as the service sends it; the typed getters read that text.
	public struct ConfigValue
	{
		readonly string text;

		public ConfigValue(string text) { this.text = text; }

		public string StringValue { get { return text ?? string.Empty; } }
		public bool BooleanValue { get { return StringValue.Trim().ToLowerInvariant() is "true" or "1" or "yes" or "on"; } }
		public long LongValue { get { long v; return long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (long)DoubleValue; } }
		public double DoubleValue { get { double v; return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0; } }
	}

	public static class FirebaseRemoteConfig
	{
		static Dictionary<string, string> defaults = new Dictionary<string, string>();
		static Dictionary<string, string> active = new Dictionary<string, string>();
		static Dictionary<string, string> fetched;

		public static ConfigInfo Info { get; } = new ConfigInfo();

		public static IEnumerable<string> Keys
		{
			get { SortedSet<string> keys = new SortedSet<string>(defaults.Keys); keys.UnionWith(active.Keys); return keys; }
		}

		public static void SetDefaults(IDictionary<string, object> values)
		{
			defaults.Clear();
			foreach (KeyValuePair<string, object> kv in values)
				defaults[kv.Key] = kv.Value is bool b ? (b ? "true" : "false") : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// cacheExpiration is ignored: each call reads the file again, and the task has already
		/// finished when it is returned. The SDK instead serves cached values until they expire and
		/// finishes the fetch later.
		/// </summary>
		public static Task FetchAsync(TimeSpan cacheExpiration)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			string file = Path.Combine(UnityEngine.Runtime.DataPath, "remote_config.json");
			try
			{
				if (File.Exists(file))
					foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
						values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
			}
			catch (Exception e)
			{
				Info.LastFetchStatus = LastFetchStatus.Failure;
				Info.LastFetchFailureReason = FetchFailureReason.Error;
				return Task.FromException(e);
			}
			fetched = values;
			Info.LastFetchStatus = LastFetchStatus.Success;
			Info.FetchTime = DateTime.Now;
			return Task.CompletedTask;
		}

		public static bool ActivateFetched()
		{
			if (fetched == null)
				return false;
			active = fetched;
			fetched = null;
			return true;
		}

		public static ConfigValue GetValue(string key)
		{
			string text;
			if (!active.TryGetValue(key, out text))
				defaults.TryGetValue(key, out text);
			return new ConfigValue(text);
		}
	}
}
