// Stand-in for the game's own server (accounts, profiles, levels and their files), not the real service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
	// Plain HTTP server on 127.0.0.1. Everything is kept as JSON files in the data folder:
	// users.json (accounts by id: password, token, profile, role, favorites), levels.json (published levels by id),
	// campaign.json (array of campaign levels: only their runs change; seeded from campaign/ beside the server), config.json ({api, message}, optional),
	// files/<folder>/<name> (uploaded files, served back under /files/).
	// A level is the JSON object the client reads (GoogleCloudInterface.ToLevel): _id, name, description, status, difficulty,
	// campaign ("S01E01"), mode, createdAt (needed), updatedAt, likes, runs, version, zoom, color {r,g,b,a}, startPosition {x,y},
	// thumb_url, pages [{backgroundUrl, backscreenUrl, dataUrl, backscreenType, backscreenColor, block, position {x,y}}];
	// a URL "files/..." is answered as this server's address + "files/...", any other URL or path is passed as it is.
	// Requests: GET parameters in the query, POST parameters as multipart form fields; "token" names the account.
	public class Server
	{
		const int PAGE = 6;
		static readonly Regex safeId = new Regex("^[A-Za-z0-9_-]+$");
		static readonly Regex fileField = new Regex("^(thumb|(background|backscreen|data)_([0-9]+))$");

		HttpListener listener;
		Thread thread;
		string dir;
		readonly Random random = new Random();

		public void Start(string dataDir, int port)
		{
			dir = dataDir;
			Directory.CreateDirectory(dir);
			// A data folder without a campaign gets the one shipped beside the server (campaign/: campaign.json and files/campaign/).
			string shipped = Path.Combine(AppContext.BaseDirectory, "campaign");
			if (!File.Exists(Path.Combine(dir, "campaign.json")) && Directory.Exists(shipped))
				foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
				{
					string to = Path.Combine(dir, Path.GetRelativePath(shipped, file));
					Directory.CreateDirectory(Path.GetDirectoryName(to));
					File.Copy(file, to);
				}
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			thread = new Thread(Loop) { IsBackground = true };
			thread.Start();
		}

		public void Stop()
		{
			listener.Stop();
			listener.Close();
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch (Exception) { return; }
				int code = 200;
				byte[] body;
				try
				{
					body = Handle(ctx.Request, out code);
				}
				catch (Exception e)
				{
					code = 500;
					body = Encoding.UTF8.GetBytes(new JsonObject { ["error"] = e.Message }.ToJsonString());
				}
				try
				{
					ctx.Response.StatusCode = code;
					ctx.Response.OutputStream.Write(body, 0, body.Length);
					ctx.Response.Close();
				}
				catch (Exception) { }
			}
		}

		// ---------------------------------------------------------------- storage

		JsonNode Read(string name, JsonNode empty)
		{
			string path = Path.Combine(dir, name);
			return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : empty;
		}

		void Write(string name, JsonNode node)
		{
			// written whole, then put in place, so a reader never sees half a file
			File.WriteAllText(Path.Combine(dir, name + ".tmp"), node.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
			File.Move(Path.Combine(dir, name + ".tmp"), Path.Combine(dir, name), true);
		}

		static string Now() { return DateTime.UtcNow.ToString("o"); }

		static string Str(JsonNode n, string key) { return n?[key] == null ? null : n[key].ToString(); }

		static int Int(JsonNode n, string key) { return n?[key] == null ? 0 : (int)double.Parse(n[key].ToJsonString(), System.Globalization.CultureInfo.InvariantCulture); }

		static byte[] Json(JsonNode n) { return Encoding.UTF8.GetBytes(n.ToJsonString()); }

		static byte[] Error(out int code, int value, string text)
		{
			code = value;
			return Json(new JsonObject { ["error"] = text });
		}

		// ---------------------------------------------------------------- requests

		byte[] Handle(HttpListenerRequest req, out int code)
		{
			code = 200;
			var args = new Dictionary<string, string>();
			var files = new Dictionary<string, (string filename, byte[] data)>();
			foreach (string key in req.QueryString.AllKeys)
				if (key != null) args[key] = req.QueryString[key];
			if (req.HttpMethod == "POST" && req.ContentType != null && req.ContentType.StartsWith("multipart/form-data"))
			{
				var ms = new MemoryStream();
				req.InputStream.CopyTo(ms);
				ParseMultipart(ms.ToArray(), req.ContentType.Substring(req.ContentType.IndexOf("boundary=") + 9).Trim('"'), args, files);
			}
			string path = req.Url.AbsolutePath.TrimEnd('/');
			string baseUrl = "http://" + req.Url.Authority + "/";

			if (req.HttpMethod == "GET" && path.StartsWith("/files/"))
				return ServeFile(path.Substring(7), out code);

			JsonObject users = Read("users.json", new JsonObject()).AsObject();
			string id = args.GetValueOrDefault("id");

			switch (path)
			{
				case "/login":
					{
						var user = id == null ? null : users[id];
						if (user == null) return Error(out code, 404, "unknown account");
						if (Str(user, "password") != args.GetValueOrDefault("password")) return Error(out code, 403, "wrong password");
						if (string.IsNullOrEmpty(Str(user, "token")))
						{
							user["token"] = Guid.NewGuid().ToString("N");
							Write("users.json", users);
						}
						return Json(new JsonObject { ["token"] = Str(user, "token") });
					}
				case "/account":
					{
						if (string.IsNullOrEmpty(id)) return Error(out code, 400, "no id");
						if (users[id] != null) return Error(out code, 409, "account exists");
						var user = new JsonObject
						{
							["password"] = args.GetValueOrDefault("password"), ["token"] = Guid.NewGuid().ToString("N"),
							["fullname"] = "", ["email"] = "", ["year"] = -1, ["country"] = "", ["role"] = "USER_FREE",
							["favorites"] = new JsonArray(), ["createdAt"] = Now()
						};
						users[id] = user;
						Write("users.json", users);
						return Json(new JsonObject { ["token"] = Str(user, "token") });
					}
				case "/config":
					return Json(Read("config.json", new JsonObject { ["api"] = 1, ["message"] = "" }));
				case "/campaign":
					{
						var list = new JsonArray();
						foreach (var level in Read("campaign.json", new JsonArray()).AsArray())
							list.Add(Out(level.AsObject(), users, null, baseUrl));
						return Json(new JsonObject { ["levels"] = list });
					}
			}

			// Everything below needs an account.
			string me = null;
			string token = args.GetValueOrDefault("token");
			foreach (var u in users)
				if (!string.IsNullOrEmpty(token) && Str(u.Value, "token") == token)
					me = u.Key;
			if (me == null) return Error(out code, 401, "invalid token");
			JsonObject my = users[me].AsObject();
			JsonObject levels = Read("levels.json", new JsonObject()).AsObject();
			JsonObject target = id == null ? null : levels[id]?.AsObject();
			List<JsonObject> all = levels.Select(kv => kv.Value.AsObject()).ToList();
			string type = args.GetValueOrDefault("type") ?? "";

			switch (path)
			{
				case "/user":
					if (req.HttpMethod == "POST")
					{
						foreach (string key in new[] { "fullname", "email", "country" })
							if (args.ContainsKey(key)) my[key] = args[key];
						if (args.ContainsKey("year")) my["year"] = int.Parse(args["year"]);
						// The client may only move between the plain roles; moderators and bans are set in users.json.
						string[] plain = { "USER", "USER_FREE", "GUEST" };
						if (args.ContainsKey("role") && plain.Contains(Str(my, "role")) && plain.Contains(args["role"]))
							my["role"] = args["role"];
						Write("users.json", users);
					}
					return Json(new JsonObject
					{
						["favorites"] = my["favorites"].DeepClone(), ["fullname"] = Str(my, "fullname"), ["year"] = Int(my, "year"),
						["country"] = Str(my, "country"), ["email"] = Str(my, "email"), ["role"] = Str(my, "role")
					});
				case "/levels":
					{
						string difficulty = Difficulty(type);
						IEnumerable<JsonObject> list;
						if (type == "CLOUD_FAVORITES")
							list = all.Where(l => Favorite(my, Str(l, "_id"))).OrderByDescending(l => Str(l, "updatedAt"), StringComparer.Ordinal);
						else if (type.StartsWith("CLOUD_TOP"))
						{
							int months = args.GetValueOrDefault("delay") == "ONE_MONTH" ? 1 : args.GetValueOrDefault("delay") == "THREE_MONTHS" ? 3 : 0;
							string since = months == 0 ? "" : DateTime.UtcNow.AddMonths(-months).ToString("o");
							list = all.Where(l => Published(l, difficulty) && string.CompareOrdinal(Str(l, "createdAt"), since) >= 0)
								.OrderByDescending(l => Int(l, "likes")).ThenByDescending(l => Int(l, "runs"));
						}
						else
							list = all.Where(l => Published(l, difficulty)).OrderByDescending(l => Str(l, "createdAt"), StringComparer.Ordinal);
						int page = int.Parse(args.GetValueOrDefault("page") ?? "0");
						return Json(new JsonObject { ["levels"] = Array(list.Skip(page * PAGE).Take(PAGE), users, my, baseUrl) });
					}
				case "/levels/search":
					{
						string q = (args.GetValueOrDefault("q") ?? "").ToLowerInvariant();
						var list = all.Where(l => Published(l, null) &&
							((Str(l, "name") ?? "").ToLowerInvariant().Contains(q) || (Str(Out(l, users, my, baseUrl)["author"], "name") ?? "").ToLowerInvariant().Contains(q)));
						return Json(new JsonObject { ["levels"] = Array(list, users, my, baseUrl) });
					}
				case "/level":
					if (target == null) return Error(out code, 404, "no such level");
					return Json(Out(target, users, my, baseUrl));
				case "/levels/random":
					{
						var list = all.Where(l => Published(l, Difficulty(type))).ToList();
						if (list.Count == 0) return Error(out code, 404, "no level");
						return Json(Out(list[random.Next(list.Count)], users, my, baseUrl));
					}
				case "/levels/unrated":
					{
						var skip = (args.GetValueOrDefault("skip") ?? "").Split(',');
						var list = all.Where(l => Str(l, "status") == "UNTESTED" && Str(l, "authorId") != me && !skip.Contains(Str(l, "_id"))).ToList();
						JsonNode level = list.Count == 0 ? null : Out(list[random.Next(list.Count)], users, my, baseUrl);
						return Json(new JsonObject { ["level"] = level, ["count"] = list.Count });
					}
				case "/levels/mine":
					return Json(new JsonObject { ["levels"] = Array(all.Where(l => Str(l, "authorId") == me), users, my, baseUrl) });
				case "/vote":
					{
						if (target == null) return Error(out code, 404, "no such level");
						if (Str(target, "authorId") == me) return Error(out code, 403, "own level");
						string vote = args.GetValueOrDefault("difficulty");
						if (vote == "REJECTED")
						{
							target["status"] = "REJECTED";
							target["description"] = args.GetValueOrDefault("description") ?? "";
						}
						else if (vote == "EASY" || vote == "NORMAL" || vote == "HARD")
							target["status"] = "PUBLISHED";
						else
							return Error(out code, 400, "bad vote");
						target["difficulty"] = vote;
						target["updatedAt"] = Now();
						Write("levels.json", levels);
						return Json(Out(target, users, my, baseUrl));
					}
				case "/like":
					{
						if (target == null) return Error(out code, 404, "no such level");
						bool like = args.GetValueOrDefault("like") == "1";
						if (like != Favorite(my, id))
						{
							var favorites = my["favorites"].AsArray();
							if (like)
								favorites.Add(id);
							else
								favorites.Remove(favorites.First(f => f.ToString() == id));
							target["likes"] = Math.Max(0, Int(target, "likes") + (like ? 1 : -1));
							Write("users.json", users);
							Write("levels.json", levels);
						}
						return Json(Out(target, users, my, baseUrl));
					}
				case "/run":
					{
						// a published level or a campaign level
						JsonArray campaign = Read("campaign.json", new JsonArray()).AsArray();
						JsonObject run = target ?? campaign.FirstOrDefault(l => Str(l, "_id") == id)?.AsObject();
						if (run == null) return Error(out code, 404, "no such level");
						run["runs"] = Int(run, "runs") + 1;
						if (target != null) Write("levels.json", levels); else Write("campaign.json", campaign);
						return Json(new JsonObject { ["runs"] = Int(run, "runs") });
					}
				case "/publish":
					{
						var level = JsonNode.Parse(args.GetValueOrDefault("level") ?? "{}").AsObject();
						id = Str(level, "_id");
						if (id == null || !safeId.IsMatch(id)) return Error(out code, 400, "bad level id");
						var old = levels[id];
						if (old != null && Str(old, "authorId") != me) return Error(out code, 403, "not your level");
						level["authorId"] = me;
						level["status"] = args.GetValueOrDefault("publish") == "0" ? "SHARE_ONLY" : "UNTESTED";
						level["difficulty"] = "UNTESTED";
						level["createdAt"] = Str(old, "createdAt") ?? Now();
						level["updatedAt"] = Now();
						level["version"] = old == null ? Int(level, "version") : Int(old, "version") + 1;
						level["likes"] = Int(old, "likes");
						level["runs"] = Int(old, "runs");
						level["thumb_url"] = null;
						var pages = level["pages"]?.AsArray() ?? new JsonArray();
						foreach (var page in pages)
							page["backgroundUrl"] = page["backscreenUrl"] = page["dataUrl"] = null;
						string folder = Path.Combine(dir, "files", id);
						if (Directory.Exists(folder)) Directory.Delete(folder, true);
						Directory.CreateDirectory(folder);
						foreach (var file in files)
						{
							Match m = fileField.Match(file.Key);
							if (!m.Success) continue;
							string name = file.Key + Path.GetExtension(file.Value.filename);
							File.WriteAllBytes(Path.Combine(folder, name), file.Value.data);
							string url = "files/" + id + "/" + name;
							if (file.Key == "thumb")
								level["thumb_url"] = url;
							else if (int.Parse(m.Groups[3].Value) < pages.Count)
								pages[int.Parse(m.Groups[3].Value)][m.Groups[2].Value + "Url"] = url;
						}
						levels[id] = level;
						Write("levels.json", levels);
						return Json(Out(level, users, my, baseUrl));
					}
				case "/unpublish":
					if (target != null)
					{
						if (Str(target, "authorId") != me) return Error(out code, 403, "not your level");
						levels.Remove(id);
						Write("levels.json", levels);
						string folder = Path.Combine(dir, "files", id);
						if (safeId.IsMatch(id) && Directory.Exists(folder)) Directory.Delete(folder, true);
					}
					return Json(new JsonObject { ["_id"] = id });
			}
			return Error(out code, 404, "no such request");
		}

		// ---------------------------------------------------------------- helpers

		static string Difficulty(string type)
		{
			foreach (string d in new[] { "EASY", "NORMAL", "HARD" })
				if (type.EndsWith(d)) return d;
			return null;
		}

		static bool Published(JsonObject level, string difficulty)
		{
			return Str(level, "status") == "PUBLISHED" && (difficulty == null || Str(level, "difficulty") == difficulty);
		}

		static bool Favorite(JsonObject user, string id)
		{
			return user["favorites"].AsArray().Any(f => f.ToString() == id);
		}

		JsonArray Array(IEnumerable<JsonObject> levels, JsonObject users, JsonObject my, string baseUrl)
		{
			var list = new JsonArray();
			foreach (var level in levels)
				list.Add(Out(level, users, my, baseUrl));
			return list;
		}

		// A level as the client reads it: file URLs made absolute, author from the account, myLike for the caller.
		static JsonObject Out(JsonObject level, JsonObject users, JsonObject my, string baseUrl)
		{
			var o = level.DeepClone().AsObject();
			Absolute(o, "thumb_url", baseUrl);
			foreach (var page in o["pages"]?.AsArray() ?? new JsonArray())
				foreach (string key in new[] { "backgroundUrl", "backscreenUrl", "dataUrl" })
					Absolute(page, key, baseUrl);
			string authorId = Str(level, "authorId");
			var author = authorId == null ? null : users[authorId];
			if (author != null)
				o["author"] = new JsonObject { ["name"] = Str(author, "fullname"), ["ID"] = authorId, ["country"] = Str(author, "country"), ["year"] = Int(author, "year") };
			o.Remove("authorId");
			o["myLike"] = my != null && Favorite(my, Str(level, "_id"));
			return o;
		}

		static void Absolute(JsonNode n, string key, string baseUrl)
		{
			string url = Str(n, key);
			if (url != null && url.StartsWith("files/"))
				n[key] = baseUrl + url;
		}

		byte[] ServeFile(string rel, out int code)
		{
			code = 200;
			string root = Path.GetFullPath(Path.Combine(dir, "files"));
			string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(rel)));
			if (!path.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(path))
				return Error(out code, 404, "no such file");
			return File.ReadAllBytes(path);
		}

		static int IndexOf(byte[] data, byte[] pattern, int start)
		{
			for (int i = start; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j]) j++;
				if (j == pattern.Length) return i;
			}
			return -1;
		}

		static void ParseMultipart(byte[] body, string boundary, Dictionary<string, string> fields, Dictionary<string, (string, byte[])> files)
		{
			byte[] mark = Encoding.ASCII.GetBytes("--" + boundary);
			byte[] blank = Encoding.ASCII.GetBytes("\r\n\r\n");
			int pos = IndexOf(body, mark, 0);
			while (pos >= 0)
			{
				int start = pos + mark.Length + 2;
				int next = IndexOf(body, mark, start);
				if (next < 0) break;
				int headEnd = IndexOf(body, blank, start);
				string head = Encoding.UTF8.GetString(body, start, headEnd - start);
				byte[] content = body.Skip(headEnd + 4).Take(next - 2 - (headEnd + 4)).ToArray();
				string name = Regex.Match(head, "[; ]name=\"?([^\";\r\n]*)").Groups[1].Value;
				Match filename = Regex.Match(head, "filename=\"?([^\";\r\n]*)");
				if (filename.Success)
					files[name] = (filename.Groups[1].Value, content);
				else
					fields[name] = Encoding.UTF8.GetString(content);
				pos = next;
			}
		}
	}
}
