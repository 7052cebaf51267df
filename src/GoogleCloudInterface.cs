/*
 * Talks to the game server through coroutines that each pair Call, which counts the request in
 * working and attaches the shared accessToken, with Answer, which uncounts it and parses the JSON
 * reply or yields null on error. Login and account creation report through AuthenticateInterface's
 * static status and error code, and on success store the token that every later call sends. Level
 * queries convert replies with ToLevel, merge them into lists from Data.instance and save them,
 * then report to the states with Process.SendEvent, sending false when a request fails.
 * PublishLevel goes the other way, serialising a level with ToJson and attaching its files.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Client of the game's own server: account, profile, levels and their files.
// Every call is a coroutine; results go back to the states through Process.SendEvent.
public class GoogleCloudInterface : MonoBehaviour
{
    /// <summary>
    /// Login and CreateAccount put one of these into AuthenticateInterface.error_code.
    /// </summary>
    public enum ERROR_CODE
    {
        NONE,
        NETWORK,            // No answer from the server.
        WRONG_PASSWORD,
        ALREADY_EXISTS,
        SERVER,             // Any other refusal.
    };

    /// <summary>
    /// The name itself goes into the top query as delay=ALL_TIME, delay=THREE_MONTHS or
    /// delay=ONE_MONTH.
    /// </summary>
    public enum BEST_OF_DELAY
    {
        ALL_TIME,
        THREE_MONTHS,
        ONE_MONTH
    };

    public static GoogleCloudInterface instance = null;
    /// <summary>
    /// Call raises this and Answer lowers it; every request in this class passes through both, so
    /// it returns to its earlier value once a reply has been read.
    /// </summary>
    public static int working = 0;                                              // Calls and downloads in progress.
    /// <summary>
    /// Empty until Login or CreateAccount succeeds; HasToken tests exactly that.
    /// </summary>
    public static string accessToken = string.Empty;

    public string serverUrl = string.Empty;                                     // Address of the game server (set by the scene).

    private bool debug = false;

    //----------------------------------------------------------

    private void Awake()
    {
        instance = this;
    }

    public bool HasToken()
    {
        return !string.IsNullOrEmpty(accessToken);
    }

    //---------------------------------------------------------- Account

    public IEnumerator Login(string id, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("password", password);
        WWW www = Call("login", form);
        yield return www;
        // Answer must be read before Status, so that working is decreased on every path.
        JToken answer = Answer(www);
        if (answer != null)
        {
            yield return Authenticated(answer, false);
        }
        else if (Status(www) == 404)                                            // Unknown account: AuthenticateInterface creates it.
        {
            AuthenticateInterface.status = AuthenticateInterface.STATUS.CREATE_REQUEST;
        }
        else
        {
            // A 403 means the password is wrong. Any other failure is NETWORK when no status came
            // back and SERVER otherwise.
            AuthenticateInterface.error_code = Status(www) == 403 ? ERROR_CODE.WRONG_PASSWORD : ErrorCode(www);
            AuthenticateInterface.status = AuthenticateInterface.STATUS.FAILED;
        }
    }

    public IEnumerator CreateAccount(string id, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("password", password);
        WWW www = Call("account", form);
        yield return www;
        JToken answer = Answer(www);
        if (answer != null)
        {
            yield return Authenticated(answer, true);
        }
        else
        {
            // A 409 means the id is taken. Any other failure is classed as in Login.
            AuthenticateInterface.error_code = Status(www) == 409 ? ERROR_CODE.ALREADY_EXISTS : ErrorCode(www);
            AuthenticateInterface.status = AuthenticateInterface.STATUS.FAILED;
        }
    }

    private IEnumerator Authenticated(JToken answer, bool created)
    {
        // The token is stored before status turns AUTHENTICATED, so anything that reacts to that
        // status can already make calls.
        accessToken = (string)answer["token"];
        AuthenticateInterface.error_code = ERROR_CODE.NONE;
        AuthenticateInterface.status = AuthenticateInterface.STATUS.AUTHENTICATED;
        // The config is fetched alongside the rest and not waited for.
        StartCoroutine(GetConfig());
        if (created)
        {
            // A new account first uploads the local profile, so the GetUserInfo that follows reads
            // back what was just sent.
            yield return SaveUser();                                            // A new account starts with the local profile.
        }
        yield return GetUserInfo();
    }

    public IEnumerator GetConfig()
    {
        WWW www = Call("config", null);
        yield return www;
        JToken answer = Answer(www);
        if (answer == null)
            yield break;
        // A missing api counts as 0 and so never asks for an update. Only a server api above
        // Game.API raises the flag.
        if (((int?)answer["api"] ?? 0) > Game.API)
        {
            Game.instance.openDialog_UpdateRequired = true;
        }
        string message = (string)answer["message"];
        if (!string.IsNullOrEmpty(message))
        {
            // Only flags are set here; the dialogs open wherever Game reads those flags.
            Game.instance.text_GlobalMessage.text = message;
            Game.instance.openDialog_GlobalMessageRequired = true;
        }
    }

    public IEnumerator GetUserInfo()
    {
        WWW www = Call("user", null);
        yield return www;
        JToken answer = Answer(www);
        if (answer != null)
        {
            // The local user data is saved only after the server profile has been merged.
            Game.instance.gameData.UpdateUser(answer.ToObject<JSON_User>());
            Game.instance.gameData.Save();
        }
    }

    public IEnumerator SaveUser()
    {
        DescUser user = Game.instance.gameData.user;
        WWWForm form = new WWWForm();
        form.AddField("fullname", user.name);
        form.AddField("email", user.mail);
        // year and role are sent as text through ToString.
        form.AddField("year", user.year.ToString());
        form.AddField("country", user.country);
        form.AddField("role", user.role.ToString());
        WWW www = Call("user", form);
        yield return www;
        // The reply is not used; Answer is called to balance working.
        Answer(www);
    }

    public IEnumerator SaveUserType()
    {
        WWWForm form = new WWWForm();
        form.AddField("role", Game.instance.gameData.user.role.ToString());
        WWW www = Call("user", form);
        yield return www;
        Answer(www);
    }

    //---------------------------------------------------------- Lists of levels

    public IEnumerator GetListLevelsCampaign(bool force)
    {
        PW_ListLevels listLevels = Data.instance.LoadListLevels(LIST_LEVEL_TYPE.CAMPAIGN);
        // Serves from cache when the list already has levels and the first one was fetched within
        // FirebaseInterface.cache_delay minutes. A cached result reports success without touching
        // the network or working.
        if (!force && listLevels.GetNumberOfLevels() > 0 &&
            (DateTime.Now - listLevels.GetLevel(0).cacheLocal).TotalMinutes < FirebaseInterface.cache_delay)
        {
            Process.SendEvent("GetListLevelsCampaignResult", true);
            yield break;
        }
        WWW www = Call("campaign", null);
        yield return www;
        JToken answer = Answer(www);
        if (answer == null)
        {
            Process.SendEvent("GetListLevelsCampaignResult", false, www.error);
            yield break;
        }
        // The list is loaded again after the wait and levels are merged without Clear, so cached
        // levels missing from the answer stay in it.
        listLevels = Data.instance.LoadListLevels(LIST_LEVEL_TYPE.CAMPAIGN);
        foreach (JToken json in answer["levels"])
        {
            listLevels.AddOrReplace(ToLevel(json, LIST_LEVEL_TYPE.CAMPAIGN));
        }
        listLevels.SaveFile();
        Process.SendEvent("GetListLevelsCampaignResult", true);
    }

    public IEnumerator GetListLevelsCloud(LIST_LEVEL_TYPE levelType, int page, bool force)
    {
        // Replaces the stored list only for page 0 of the favorites. Other pages, and the other
        // types, are merged into what is already stored.
        return GetListLevels("levels?type=" + levelType + "&page=" + page, levelType, page == 0 && levelType == LIST_LEVEL_TYPE.CLOUD_FAVORITES);
    }

    public IEnumerator GetListLevelsTop(LIST_LEVEL_TYPE levelType, BEST_OF_DELAY delay, bool force)
    {
        // A top list always comes as a single page 0 and always replaces what was stored.
        return GetListLevels("levels?type=" + levelType + "&page=0&delay=" + delay, levelType, true);
    }

    // replace: the answer is the whole list (favorites, a top within its delay), so levels no longer in it are dropped (their files stay).
    private IEnumerator GetListLevels(string request, LIST_LEVEL_TYPE levelType, bool replace)
    {
        WWW www = Call(request, null);
        yield return www;
        JToken answer = Answer(www);
        if (answer != null)
        {
            PW_ListLevels listLevels = Data.instance.LoadListLevels(levelType);
            if (replace)
            {
                listLevels.Clear();
            }
            foreach (JToken json in answer["levels"])
            {
                listLevels.AddOrReplace(ToLevel(json, levelType));
            }
            listLevels.SaveFile();
        }
        // The event is sent on failure too, and in that case the stored list is left as it was.
        Process.SendEvent("OnGetListLevelsCloudResult", answer != null);
    }

    public IEnumerator GetListLevelsSearch(string search)
    {
        WWW www = Call("levels/search?q=" + WWW.EscapeURL(search), null);
        yield return www;
        JToken answer = Answer(www);
        if (answer == null)
        {
            Process.SendEvent("GetListLevelsSearchResult", false);
            yield break;
        }
        // Search results are kept only in this new list, never saved, and are handed to the state
        // with the event.
        PW_ListLevels listLevels = new PW_ListLevels(LIST_LEVEL_TYPE.SEARCH);
        foreach (JToken json in answer["levels"])
        {
            listLevels.AddOrReplace(ToLevel(json, LIST_LEVEL_TYPE.SEARCH));
        }
        Process.SendEvent("GetListLevelsSearchResult", true, listLevels);
    }

    // One level by its id (invitations): kept with the favorites, as the invitation likes it.
    public IEnumerator GetLevelSearch(string id)
    {
        WWW www = Call("level?id=" + WWW.EscapeURL(id), null);
        yield return www;
        JToken answer = Answer(www);
        if (answer == null)
        {
            Process.SendEvent("GetLevelSearchResult", false);
            yield break;
        }
        // The event carries the instance that AddOrReplace returns. The favorites list is not
        // saved to file here.
        PW_Level level = Data.instance.LoadListLevels(LIST_LEVEL_TYPE.CLOUD_FAVORITES).AddOrReplace(ToLevel(answer, LIST_LEVEL_TYPE.CLOUD_FAVORITES));
        Process.SendEvent("GetLevelSearchResult", true, level);
    }

    public IEnumerator GetRandomLevel(LIST_LEVEL_TYPE levelType)
    {
        WWW www = Call("levels/random?type=" + levelType, null);
        yield return www;
        JToken answer = Answer(www);
        if (answer == null)
        {
            Process.SendEvent("GetRandomLevelResult", false);
            yield break;
        }
        PW_Level level = ToLevel(answer, levelType);
        // The range test depends on enum order. Only types from CLOUD_EASY to CLOUD_TOP_HARD are
        // merged into their stored list, and the stored instance replaces the parsed one.
        if (levelType >= LIST_LEVEL_TYPE.CLOUD_EASY && levelType <= LIST_LEVEL_TYPE.CLOUD_TOP_HARD)
        {
            level = Data.instance.LoadListLevels(levelType).AddOrReplace(level);
        }
        Process.SendEvent("GetRandomLevelResult", true, level);
    }

    // An untested level of another author, not already tested here, and how many are left.
    public IEnumerator GetRandomLevelUnrated()
    {
        // The ids already tested are joined by commas, so a and b give skip=a,b before escaping.
        string skip = string.Join(",", StateUnratedLevel.listTestedLevels.ToArray());
        WWW www = Call("levels/unrated?skip=" + WWW.EscapeURL(skip), null);
        yield return www;
        JToken answer = Answer(www);
        if (answer == null)
        {
            // Both results go out on failure, so a state waiting on either one is answered.
            Process.SendEvent("CountUnratedLevelResult", false);
            Process.SendEvent("GetRandomLevelUnratedResult", false);
            yield break;
        }
        // On success the count is always sent before the level.
        Process.SendEvent("CountUnratedLevelResult", true, (int)answer["count"]);
        // Either no level field or a JSON null means none is left to test.
        if (answer["level"] == null || answer["level"].Type == JTokenType.Null)
        {
            Process.SendEvent("GetRandomLevelUnratedResult", false);
        }
        else
        {
            Process.SendEvent("GetRandomLevelUnratedResult", true, ToLevel(answer["level"], LIST_LEVEL_TYPE.UNRATED));
        }
    }

    // The server's status of my published levels, applied to my local levels.
    public IEnumerator GetListLevelsLocal()
    {
        WWW www = Call("levels/mine", null);
        yield return www;
        JToken answer = Answer(www);
        if (answer == null)
        {
            Process.SendEvent("OnGetParseListLevelsResult", false);
            yield break;
        }
        PW_ListLevels listLevels = Data.instance.LoadListLevels(LIST_LEVEL_TYPE.LOCAL);
        // Every level except LOCAL and CAMPAIGN ones drops to LOCAL first, so a level the server
        // no longer lists stays LOCAL after the loop.
        for (int i = 0; i < listLevels.GetNumberOfLevels(); i++)
        {
            PW_Level level = listLevels.GetLevel(i);
            if (level != null && level.status != PW_Level.STATUS.LOCAL && level.status != PW_Level.STATUS.CAMPAIGN)
            {
                level.status = PW_Level.STATUS.LOCAL;                           // Unless the server still has it (below).
            }
        }
        foreach (JToken json in answer["levels"])
        {
            PW_Level published = ToLevel(json, LIST_LEVEL_TYPE.LOCAL);
            PW_Level level = listLevels.FindLevel(published._id);
            if (level == null)
            {
                listLevels.AddOrReplace(published);                             // Published from a previous install.
                continue;
            }
            // Status, difficulty and likes come from the server, while the local name and files
            // are kept.
            level.status = published.status;
            level.difficulty = published.difficulty;
            level.likes = published.likes;
            if (published.status == PW_Level.STATUS.REJECTED)
            {
                level.description = published.description;                     // The reject reason.
            }
        }
        listLevels.SaveFile();
        Process.SendEvent("OnGetParseListLevelsResult", true);
    }

    //---------------------------------------------------------- One level

    public IEnumerator SetVote(PW_Level level, PW_Level.DIFFICULTY difficulty)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", level._id);
        form.AddField("difficulty", difficulty.ToString());
        // The level's current description is sent along with the vote.
        form.AddField("description", level.description);
        WWW www = Call("vote", form);
        yield return www;
        Process.SendEvent("SetVoteResult", Answer(www) != null);
    }

    public IEnumerator SetLike(PW_Level level, bool like)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", level._id);
        form.AddField("like", like ? "1" : "0");
        WWW www = Call("like", form);
        yield return www;
        JToken answer = Answer(www);
        if (answer != null)
        {
            // The server's values replace the local ones instead of being guessed from the like
            // argument.
            level.myLike = (bool)answer["myLike"];
            level.likes = (int)answer["likes"];
            var favorites = Game.instance.gameData.user.favorites;
            // The favorites stay in step with myLike and never hold an id twice.
            if (level.myLike && !favorites.Contains(level._id))
            {
                favorites.Add(level._id);
            }
            if (!level.myLike)
            {
                favorites.Remove(level._id);
            }
            Game.instance.gameData.Save();
        }
        // The event is sent even on failure, carrying the level unchanged.
        Process.SendEvent("OnSaveLikeResult", answer != null, level);
    }

    public IEnumerator IncrementRunOnLevel(PW_Level level)
    {
        // Levels with LOCAL status are not counted. No request is made, so working does not move.
        if (level.status == PW_Level.STATUS.LOCAL)
            yield break;
        WWWForm form = new WWWForm();
        form.AddField("id", level._id);
        WWW www = Call("run", form);
        yield return www;
        Answer(www);
    }

    // Uploads the level's fields and files; the server answers where it keeps the files.
    public IEnumerator PublishLevel(PW_Level level, bool publish)
    {
        if (!level.IsLoaded())
        {
            // The files below come from the level's data, which has to be loaded first.
            level.LoadData();
        }
        WWWForm form = new WWWForm();
        form.AddField("level", ToJson(level).ToString(Formatting.None));
        form.AddField("publish", publish ? "1" : "0");
        AddFile(form, "thumb", level.getLevelThumbnailData(), "png");
        for (int p = 0; p < level.pages.Count; p++)
        {
            // Field names carry the page index, so page 0 sends background_0, backscreen_0 and
            // data_0. A page without some data simply sends fewer files.
            AddFile(form, "background_" + p, level.pages[p].getBackgroundData(), "png");
            AddFile(form, "backscreen_" + p, level.pages[p].getLevelBackscreenData(), "png");
            AddFile(form, "data_" + p, level.pages[p].getLevelData(), "dat");
        }
        WWW www = Call("publish", form);
        yield return www;
        JToken answer = Answer(www);
        if (answer != null)
        {
            // Only the server-assigned fields are copied back: author, dates, version and file
            // addresses. The local name, pages and data stay.
            PW_Level published = ToLevel(answer, level.type);
            level.author = published.author;
            level.createdAt = published.createdAt;
            level.updatedAt = published.updatedAt;
            level.version = published.version;
            level.thumb_url = published.thumb_url;
            // The bound on both counts keeps a reply with fewer pages from indexing past its end.
            for (int p = 0; p < level.pages.Count && p < published.pages.Count; p++)
            {
                level.pages[p].backgroundUrl = published.pages[p].backgroundUrl;
                level.pages[p].backscreenUrl = published.pages[p].backscreenUrl;
                level.pages[p].dataUrl = published.pages[p].dataUrl;
            }
        }
        Process.SendEvent("OnSaveLevelOnParseResult", answer != null, level);
    }

    public IEnumerator UnpublishLevel(PW_Level level)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", level._id);
        WWW www = Call("unpublish", form);
        yield return www;
        Process.SendEvent("UnpublishLevelResult", Answer(www) != null, level);
    }

    //---------------------------------------------------------- Requests

    // Starts a request: GET with the query, or POST with the form; the token goes along.
    private WWW Call(string request, WWWForm form)
    {
        working++;
        // Trimming keeps a serverUrl that ends in a slash from producing a double slash before the
        // request.
        string url = serverUrl.TrimEnd('/') + "/" + request;
        if (debug) Debug.Log("Call " + url);
        if (form == null)
        {
            // A GET joins the token with & when the request already has a query, so
            // levels?type=X&page=0 becomes levels?type=X&page=0&token=..., and login becomes
            // login?token=....
            return new WWW(url + (request.Contains("?") ? "&" : "?") + "token=" + WWW.EscapeURL(accessToken ?? string.Empty));
        }
        // A POST carries the token as a form field instead.
        form.AddField("token", accessToken);
        return new WWW(url, form);
    }

    // Ends a request: its JSON answer, or null when it failed.
    private JToken Answer(WWW www)
    {
        // Lowered before anything else, so failed requests are uncounted too.
        working--;
        if (www.error != null)
        {
            if (debug) Debug.Log(www.url + " failed: " + www.error + " " + www.text);
            return null;
        }
        return JToken.Parse(www.text);
    }

    private static int Status(WWW www)
    {
        string status;
        int code;
        // Reads the status line's second word, so HTTP/1.1 404 Not Found gives 404. A missing or
        // malformed header gives 0.
        if (www.responseHeaders.TryGetValue("STATUS", out status) && status.Split(' ').Length > 1 && int.TryParse(status.Split(' ')[1], out code))
            return code;
        return 0;
    }

    private static ERROR_CODE ErrorCode(WWW www)
    {
        // Status 0 means no reply reached the game, which is counted as a network error.
        return Status(www) == 0 ? ERROR_CODE.NETWORK : ERROR_CODE.SERVER;
    }

    private static void AddFile(WWWForm form, string field, byte[] data, string extension)
    {
        // Null data adds nothing to the form.
        if (data != null)
        {
            // The file name is the field plus the extension, as thumb.png. Only png gets an image
            // type.
            form.AddBinaryData(field, data, field + "." + extension, extension == "png" ? "image/png" : "application/octet-stream");
        }
    }

    //---------------------------------------------------------- Level <-> JSON

    private static PW_Level ToLevel(JToken json, LIST_LEVEL_TYPE levelType)
    {
        // Missing values get defaults: empty name and description, 0 for counts, -1 for bestScore,
        // 1 for zoom, and false for myLike.
        PW_Level level = new PW_Level(levelType);
        level._id = (string)json["_id"];
        level.name = (string)json["name"] ?? string.Empty;
        level.description = (string)json["description"] ?? string.Empty;
        level.status = PW_Level.GetStatus((string)json["status"]);
        level.difficulty = PW_Level.GetDifficulty((string)json["difficulty"]);
        level.campaign = (string)json["campaign"];
        level.mode = PW_Level.GetMode((string)json["mode"]);
        // The author is read only when it is a JSON object; otherwise the default from the
        // PW_Level constructor remains.
        if (json["author"] is JObject)
            level.author = json["author"].ToObject<PW_SimpleUser>();
        level.createdAt = ToDate(json["createdAt"]);
        level.updatedAt = ToDate(json["updatedAt"]);
        level.likes = (int?)json["likes"] ?? 0;
        level.runs = (int?)json["runs"] ?? 0;
        level.version = (int?)json["version"] ?? 0;
        level.bestScore = (float?)json["bestScore"] ?? -1f;
        level.zoom = (float?)json["zoom"] ?? 1f;
        if (json["color"] is JObject)
            level.color = new PW_Color(ToColor(json["color"]));
        if (json["startPosition"] is JObject)
            level.startPosition = new Vector2Serializer((float)json["startPosition"]["x"], (float)json["startPosition"]["y"]);
        level.thumb_url = (string)json["thumb_url"];
        level.myLike = (bool?)json["myLike"] ?? false;
        // Marks when the level was fetched; GetListLevelsCampaign compares this with cache_delay.
        level.cacheLocal = DateTime.Now;
        // A missing pages field reads as an empty array, so such a level gets no pages.
        foreach (JToken p in json["pages"] ?? new JArray())
        {
            PW_Page page = new PW_Page(level);
            page.backgroundUrl = (string)p["backgroundUrl"];
            page.backscreenUrl = (string)p["backscreenUrl"];
            page.dataUrl = (string)p["dataUrl"];
            page.backscreenType = PW_Page.GetScreenType((string)p["backscreenType"]);
            if (p["backscreenColor"] is JObject)
                page.backscreenColor = new PW_Color(ToColor(p["backscreenColor"]));
            // block is stored as its number and cast back, with 0 when absent.
            page.block = (PW_Page.BLOCK)((int?)p["block"] ?? 0);
            if (p["position"] is JObject)
                page.position = new Vector2Serializer((float)p["position"]["x"], (float)p["position"]["y"]);
        }
        return level;
    }

    private static JObject ToJson(PW_Level level)
    {
        JArray pages = new JArray();
        foreach (PW_Page page in level.pages)
        {
            pages.Add(new JObject {
                { "backgroundUrl", page.backgroundUrl },
                { "backscreenUrl", page.backscreenUrl },
                { "dataUrl", page.dataUrl },
                { "backscreenType", page.backscreenType.ToString() },
                { "backscreenColor", FromColor(page.backscreenColor) },
                { "block", (int)page.block },
                { "position", new JObject { { "x", page.position.x }, { "y", page.position.y } } },
            });
        }
        // Enums go out by name and colours through FromColor, which turns a null colour into JSON
        // null.
        return new JObject {
            { "_id", level._id },
            { "name", level.name },
            { "description", level.description },
            { "status", level.status.ToString() },
            { "difficulty", level.difficulty.ToString() },
            { "campaign", level.campaign },
            { "mode", level.mode.ToString() },
            { "author", JObject.FromObject(level.author) },
            { "createdAt", level.createdAt },
            { "updatedAt", level.updatedAt },
            { "likes", level.likes },
            { "runs", level.runs },
            { "version", level.version },
            { "bestScore", level.bestScore },
            { "zoom", level.zoom },
            { "color", FromColor(level.color) },
            { "startPosition", new JObject { { "x", level.startPosition.x }, { "y", level.startPosition.y } } },
            { "thumb_url", level.thumb_url },
            { "pages", pages },
        };
    }

    private static DateTime ToDate(JToken json)
    {
        DateTime? date = (DateTime?)json;
        // A missing or null date gives default(DateTime); any other date is converted to local
        // time.
        return date.HasValue ? date.Value.ToLocalTime() : default(DateTime);
    }

    private static Color ToColor(JToken json)
    {
        // r, g and b are required, and alpha defaults to 1 when absent.
        return new Color((float)json["r"], (float)json["g"], (float)json["b"], (float?)json["a"] ?? 1f);
    }

    private static JObject FromColor(PW_Color color)
    {
        if (color == null)
            return null;
        Color c = color.GetColor();
        return new JObject { { "r", c.r }, { "g", c.g }, { "b", c.b }, { "a", c.a } };
    }
}
