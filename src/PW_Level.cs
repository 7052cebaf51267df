/*
 * Models one playable level: its metadata, ratings and counters, its list of pages, and the local
 * and bundled files behind each page. Loading is lazy. LoadData first checks IsLoaded and then
 * IsInCache. If files are missing it queues downloads through DownloadService and returns false
 * until a callback sets progress to 1, so callers must poll again. GenerateMeshes then builds each
 * page's meshes, and pages register recognised shapes into per-type lists held here. File names
 * come from GetFileName (local directory chosen by the type setter) and GetResourceFileName
 * (streaming assets), both keyed by _id and page index.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.UI;

using Image = UnityEngine.UI.Image;

[Serializable]
public class PW_Level
{
	/// <summary>
	/// THUMBNAIL names one file per level; the other three types name one file per page, selected
	/// by the page index argument.
	/// </summary>
	public enum FILETYPE { THUMBNAIL, PAGE_DATA, PAGE_BACKGROUND, PAGE_BACKSCREEN };
	/// <summary>
	/// The mode property maps config to only KILL_BLUE or ESCAPE; INVALID only comes back from
	/// GetMode for an unrecognised string.
	/// </summary>
	public enum MODE { KILL_BLUE, ESCAPE, INVALID };

	/// <summary>
	/// Each side is a separate bit so sides combine with OR, e.g. TOP | LEFT = 9.
	/// </summary>
	[Flags]
	public enum BLOCK
	{
		NONE		= 0,
        TOP			= 1,
		RIGHT		= 2,
		BOTTOM		= 4,
		LEFT		= 8
	}

	public enum STATUS {
		LOCAL,
		PUBLISHED,
		CAMPAIGN,
		UNTESTED,
		REJECTED,
		DELETED,
		SHARE_ONLY,
		/// <summary>
		/// COUNT bounds the loop in GetStatus, so INVALID is never matched from a string and serves
		/// as the not-found result.
		/// </summary>
		COUNT,
		INVALID
	}

	public enum DIFFICULTY {
		EASY,
		NORMAL,
		HARD,
		UNTESTED,
		REJECTED,
		/// <summary>
		/// COUNT is both the loop bound in GetDifficulty and the value it returns when no name
		/// matches.
		/// </summary>
		COUNT
	}
	public enum REJECT_REASON {
		INAPPROPRIATE_CONTENT,
		PERSONNAL_CONTENT,
		COPYRIGHTED_CONTENT,
		TOO_DIFFICULT,
		TOO_EASY,
		NOT_A_DRAWING,
		COLOR_TOO_DARK,
		TOO_MUCH_BLUR,
		LINES_TOO_THIN,
		IMMEDIAT_WIN,
		NO_REASON,
		COUNT
	};
	public STATUS							status;
	[NonSerialized]
	private	const int						THUMB_SIZE = 128;
	[NonSerialized]
	private string							path = null;

	// Game info
	public string							_id						= string.Empty;
	[NonSerialized]
	public string							cache_id_UNUSED			= string.Empty;
	public string							name;
	public PW_Color							color					= null;
	public string							description;
	public PW_Level.DIFFICULTY					difficulty;
	public LevelConfig						config					= new LevelConfig (LEVEL_MODE.MARIO_LEAVE_SHEET);

	// Stats
	public PW_SimpleUser					author;
	public DateTime							createdAt;
	public DateTime 						updatedAt;
	/// <summary>
	/// -1 means no score recorded; SetWithMerge copies myBestScore and myRating only when the
	/// incoming value is above zero.
	/// </summary>
	public float							bestScore				= -1f;
	public string							thumb_url;

	public string							campaign				= null;

	// My info
	public float							myBestScore   			= -1f;
	public float							myRating 				= -1f;
	[NonSerialized]
	private LIST_LEVEL_TYPE					levelType;
	public bool								myLike 					= false;

	// Statitistics
	public int								likes 					= 0;
	public int								runs 					= 0;

	// Version
	public int								version  				=  0;

	// Interface Home
	[NonSerialized]
	public GameObject						itemUI;
	[NonSerialized]
	public Texture2D						thumb					= null;

	public float							zoom					= 1f;

	public Vector2Serializer				startPosition;

	public DateTime							cacheLocal;

	[NonSerialized]
	public volatile float					progress				= 0f;

	public List<PW_Page>					pages					{ get; private set; }
	[NonSerialized]
	private List<PW_Shape>[]				listOfShapesRecon		= new List<PW_Shape>[(int)PW_Shape.SHAPE_TYPE.RED + 1];

	/// <summary>
	/// Builds an empty level with default values and an id made of the first 10 hex digits of a new
	/// GUID in its 32-digit "N" form; assigning type also sets path.
	/// </summary>
	public PW_Level (LIST_LEVEL_TYPE levelType)
	{
		this.color = new PW_Color ();
		this.campaign = null;
		this.pages = new List<PW_Page> ();
		this.type = levelType;

		_id = System.Guid.NewGuid().ToString("N").Substring(0,10);

		description = string.Empty;
		difficulty = PW_Level.DIFFICULTY.UNTESTED;
		name = string.Empty;
		zoom = 1f;

		myBestScore = -1f;
		myRating = -1f;
		myLike = false;
		likes = 0;

		startPosition = new Vector2Serializer (300, 78);

		// Create array of shapes
		for (PW_Shape.SHAPE_TYPE i = PW_Shape.SHAPE_TYPE.BLUE; i <= PW_Shape.SHAPE_TYPE.RED; i++)
			listOfShapesRecon[(int) i]	= new List<PW_Shape>();

		progress	= 0;
	}

	/// <summary>
	/// Each page is cloned and pointed at the new level. The color reference is shared with the
	/// source, and config is rebuilt from the source's mode only. With keepID false the copy gets a
	/// fresh id, so its files get different names.
	/// </summary>
	public PW_Level (PW_Level level, bool keepID = true)
	{
		pages = new List<PW_Page> ();
		foreach (var page in level.pages) {
			PW_Page pwPage = new PW_Page (page);
			pwPage.level = this;
			pages.Add (pwPage);
		}

		// Assigned through the property so that path is recomputed for the copy.
		type = level.type;
		if (keepID)
			_id = level._id;
		else
			_id = System.Guid.NewGuid().ToString("N").Substring(0,10);
		myBestScore = level.myBestScore;
		description = level.description;
		cacheLocal = level.cacheLocal;
		difficulty = level.difficulty;
		color = level.color;
		name = level.name;
		zoom = level.zoom;
		thumb_url = level.thumb_url;
		myLike = level.myLike;
		likes = level.likes;
		runs = level.runs;
		version = level.version;
		startPosition = level.startPosition;
		// The recon lists start empty; shapes registered on the source are not carried over.
		for (PW_Shape.SHAPE_TYPE i = PW_Shape.SHAPE_TYPE.BLUE; i <= PW_Shape.SHAPE_TYPE.RED; i++)
			listOfShapesRecon[(int) i]	= new List<PW_Shape>();
		status = level.status;
		author = level.author;
		createdAt = level.createdAt;
		updatedAt = level.updatedAt;
		myRating = level.myRating;
		campaign = level.campaign;
		bestScore = level.bestScore;

		config = new LevelConfig (level.config.mode);

		progress = 0;
	}

	/// <summary>
	/// Matching is exact and case-sensitive, so "escape" gives INVALID.
	/// </summary>
	public static MODE GetMode (string modeStr)
	{
        switch (modeStr)
        {
            case "KILL_BLUE": return MODE.KILL_BLUE;
            case "ESCAPE": return MODE.ESCAPE;
            default:
                return MODE.INVALID;
        }
	}

	/// <summary>
	/// Compares the string with the name of each value from LOCAL up to COUNT. For example,
	/// "PUBLISHED" returns PUBLISHED, while "COUNT" or "INVALID" return INVALID.
	/// </summary>
	public static PW_Level.STATUS GetStatus (string statusStr)
	{
		for (STATUS i = 0; i < STATUS.COUNT; i++)
			if (statusStr == i.ToString ())
				return i;
		return STATUS.INVALID;
	}

	/// <summary>
	/// Each UTF-16 char is written as at least two lowercase hex digits, e.g. "Az" gives "417a". A
	/// char above 0xFF gives more digits, so the output is not always twice the input length.
	/// </summary>
	public static string ToHex (string str)
	{
		string hex = string.Empty;
		foreach (char c in str)
			hex += ((int)c).ToString ("x2");
		return hex;
	}

	/// <summary>
	/// Same lookup as GetStatus; an unknown name returns COUNT.
	/// </summary>
	public static PW_Level.DIFFICULTY GetDifficulty (string difficultyStr)
	{
		for (PW_Level.DIFFICULTY i = 0; i < PW_Level.DIFFICULTY.COUNT; i++)
			if (difficultyStr == i.ToString ())
				return i;
		return PW_Level.DIFFICULTY.COUNT;
	}

	// ===================================================================

	public MODE mode
	{
		get {
			// Every config mode other than MARIO_KILL_ALL_BLUE, including the default
			// MARIO_LEAVE_SHEET, reads as ESCAPE.
			return config.mode == LEVEL_MODE.MARIO_KILL_ALL_BLUE ? MODE.KILL_BLUE : MODE.ESCAPE;
		}
		// Replaces config with a fresh LevelConfig, so any other settings held by the old one are
		// dropped; INVALID maps to leave-sheet mode.
		set {
			if (value == MODE.KILL_BLUE)
				config = new LevelConfig (LEVEL_MODE.MARIO_KILL_ALL_BLUE);
			else
				config = new LevelConfig (LEVEL_MODE.MARIO_LEAVE_SHEET);
		}
	}

	public LIST_LEVEL_TYPE type
	{
		get {
			return levelType;
		}
		// Keeps path in step with type; writing levelType directly, as SetWithMerge does, leaves
		// path as it was.
		set {
			levelType = value;
			path = PW_ListLevels.GetPath (levelType);
		}
	}

	public bool IsDownloadInProgress ()
	{
		// True only strictly between 0 and 1, so both not-started (0) and finished (1) read as
		// idle.
		return progress > 0 && progress < 1;
	}

	public bool IsValidCacheLocal ()
	{
		// The local cache counts as fresh for five minutes of local time; the default DateTime is
		// always stale.
		return (DateTime.Now - cacheLocal).TotalMinutes < 5;
	}

	/// <summary>
	/// Places the new page 195 units right of the rightmost existing page, at that page's y. With
	/// no pages it goes at (299, 78); with pages at x 104 and 299 it goes at x 494. The page is not
	/// added to pages here.
	/// </summary>
	public PW_Page NewPage ()
	{
		float x = 104;
		float y = 78;
		if (GetNumberOfPages () > 0) {
			x = float.MinValue;
			y = float.MinValue;
			foreach (var page in pages) {
				if (x < page.position.x) {
					x = page.position.x;
					y = page.position.y;
				}
			}
		}
		return new PW_Page (this) {
			position = new Vector2Serializer (195 + x, y)
		};
	}


	public int GetNumberOfPages ()
	{
		return pages.Count;
	}

	public PW_Page GetPage (int index)
	{
		// An out-of-range index logs a warning and yields null instead of throwing.
		if (index < 0 || index >= pages.Count) {
			Debug.LogWarning ("Index out of bounds: GetPage(" + index + ")");
			return null;
		}
		return pages [index];
	}

	// ===================================================================

	private void ClearShapesRecon ()
	{
		for (PW_Shape.SHAPE_TYPE i = PW_Shape.SHAPE_TYPE.BLUE; i <= PW_Shape.SHAPE_TYPE.RED; i++)
			listOfShapesRecon[(int) i].Clear();
	}

	/// <summary>
	/// Types above RED are ignored, and there is no duplicate check, so registering the same shape
	/// twice adds it twice.
	/// </summary>
	public void RegisterShapeRecon (PW_Shape newShape)
	{
		if (newShape.type <= PW_Shape.SHAPE_TYPE.RED)
			listOfShapesRecon[(int)newShape.type].Add(newShape);
	}

	public void ReleaseShapeRecon (PW_Shape newShape)
	{
		// List.Remove drops only the first matching entry.
		if (newShape.type <= PW_Shape.SHAPE_TYPE.RED)
			listOfShapesRecon[(int)newShape.type].Remove(newShape);
	}

	public int CountShapeRecon (PW_Shape.SHAPE_TYPE shapeType)
	{
		if (shapeType <= PW_Shape.SHAPE_TYPE.RED)
			return listOfShapesRecon[(int) shapeType].Count;
		else
			return 0;
	}

	public PW_Shape GetShapeRecon (PW_Shape.SHAPE_TYPE shapeType, int index)
	{
		// Returns null for a type above RED or an index outside that type's list.
		if (shapeType <= PW_Shape.SHAPE_TYPE.RED && index >= 0 && index < listOfShapesRecon[(int) shapeType].Count)
			return listOfShapesRecon[(int)shapeType][index];
		else
			return null;
	}

	/// <summary>
	/// Unconditionally takes status, levelType, zoom, version, author, difficulty, cacheLocal,
	/// bestScore, pages and startPosition from the incoming level. Other fields are kept when the
	/// incoming value is empty, null, a default date, a zero count or a non-positive score. For
	/// example, incoming runs = 0 keeps the local count.
	/// </summary>
	public void SetWithMerge (PW_Level level)
	{
		status = level.status;
		levelType = level.levelType;
		zoom = level.zoom;
		version = level.version;
		author = level.author;
		difficulty = level.difficulty;
		cacheLocal = level.cacheLocal;
		bestScore = level.bestScore;

		if (level._id.Length > 0)
			_id = level._id;
		if (level._id.Length > 0)
			_id = level._id;
		if (level.name.Length > 0)
			name = level.name;
		if (level.description.Length > 0)
			description = level.description;
		if (level.color != null)
			color = level.color;
		if (level.createdAt != default(DateTime))
			createdAt = level.createdAt;
		if (level.updatedAt != default(DateTime))
			updatedAt = level.updatedAt;
		if (level.thumb_url != null)
			thumb_url = level.thumb_url;
		if (level.runs > 0)
			runs = level.runs;
		if (level.likes > 0)
			likes = level.likes;
		if (level.campaign != null)
			campaign = level.campaign;
		if (level.config != null)
			config = level.config;
		// The incoming pages list itself is adopted, and each page's level is pointed at this
		// instance.
		pages = level.pages;
		foreach (var p in pages) {
			p.level = this;
		}
		startPosition = level.startPosition;

		if (level.path.Length > 0)
			path = level.path;

		if (level.myBestScore > 0)
			myBestScore = level.myBestScore;
		if (level.myRating > 0)
			myRating = level.myRating;
		
		// Copied so a download in flight on the incoming level shows as in progress here.
		progress = level.progress;
	}

	// ===================================================================

	public bool IsInCache ()
	{
		// Set to true to trace which check decided the result.
		bool		debug		= false; 

		if (debug) {
			Debug.Log ("IsInCache(" + name + ", " + campaign + ")");
		}

		if (IsLoaded ()) {
			if (debug) {
				Debug.Log ("In Memory - IsInCache => true");
			}
			return true;
		}

		// Only page 0's data and background files are checked; the other pages are assumed to
		// follow.
		string fileData = GetFileName (FILETYPE.PAGE_DATA, 0);
	
		string fileBackground = GetFileName (FILETYPE.PAGE_BACKGROUND, 0);

		if (File.Exists (fileData) && File.Exists(fileBackground)) {
			if (debug) {
				Debug.Log ("Files exists => true");
			}
			progress = 1;
			return true;
		}
		
		// On Android streaming assets sit inside the package where File.Exists cannot see them, so
		// this check is skipped there.
		if (Application.platform != RuntimePlatform.Android) {
			fileData = GetResourceFileName (FILETYPE.PAGE_DATA, 0);
			fileBackground = GetResourceFileName (FILETYPE.PAGE_BACKGROUND, 0);
			if (File.Exists (fileData) && File.Exists(fileBackground)) {
				if (debug) {
					Debug.Log ("Files exists => true");
				}
				progress = 1;
				return true;
			}
		}
		
		if (debug) {
			Debug.Log ("File.Exists(" + fileData + ") = " + File.Exists (fileData));
			Debug.Log ("File.Exists(" + fileBackground + ") = " + File.Exists (fileBackground));
			Debug.Log ("IsInCache => false");
		}
		
		return false;
	}

	/// <summary>
	/// Needs at least one page, pageData on every page, and no download in flight; on success it
	/// also sets progress to 1.
	/// </summary>
	public bool IsLoaded ()
	{
		if (pages == null) {
			return false;
		}
		if (pages.Count <= 0) {
			return false;
		}
		foreach (var page in pages) {
			if (page.pageData == null) {
				return false;
			}
		}
		if (progress > 0 && progress < 1) {
			return false;
		}
		progress = 1;

		return true;
	}

	public bool GenerateMeshes (COLLISION_TYPE collisonType = COLLISION_TYPE.COL_2D_POLYGON)
	{
		// LoadData also returns false when it has just started a download, so a first call on an
		// uncached level fails here.
		if (LoadData () == false) {
			Debug.Log ("Level.Generate: data not loaded");
			return false;
		}
		if (!LoadThumb ()) {
            Debug.LogError ("Level.Generate: Invalid load thumb");
        }

		// Cleared before regeneration so shapes registered by an earlier run do not pile up.
		ClearShapesRecon ();

		int p = 0;
		foreach (var page in pages) {
			// Stops at the first failing page; pages before it keep their new meshes.
			if (page.GenerateMeshes (p, collisonType) == false) {
				Debug.LogError ("Level.Generate: Generate failed");
				return false;
			}
			p++;
		}

		return true;
    }

    // ===================================================================

	private IEnumerator LoadThumbFromCloud (RawImage rawImage)
	{
		if (thumb_url != null) {
			// A 4x4 placeholder is assigned before the request yields, so LoadThumb sees a
			// non-null thumb while the download runs.
			thumb = new Texture2D (4, 4);
			var thumbData = new WWW (thumb_url);
			yield return thumbData;
			if (thumbData.error != null) {
				thumb = null;
				yield break;
			}
			// A successful fetch is also written to disk by SaveThumb, so later calls load it
			// locally.
			thumb.LoadImage (thumbData.bytes);
			SaveThumb ();
			if (rawImage != null) {
				rawImage.texture = thumb;
			}
		}
		yield break;
	}

	/// <summary>
	/// Copies the bundled thumbnail to the local file and loads it; on failure it falls back to the
	/// cloud URL.
	/// </summary>
	private void LoadThumbFromStreaming (RawImage rawImage)
	{
		if (GetResourceFileName (FILETYPE.THUMBNAIL, 0).Length > 0) {
			DownloadService.instance.RequestDownload (GetResourceFileName (FILETYPE.THUMBNAIL, 0), GetFileName (FILETYPE.THUMBNAIL, 0), (bool success) => {
				if (success) {
					if (File.Exists (GetFileName (FILETYPE.THUMBNAIL, 0))) {
						LoadThumb (rawImage);
					}
				}
				else
				{
					Game.instance.StartCoroutine(LoadThumbFromCloud(rawImage));
				}
			});
		}
	}

	public bool LoadThumb ()
	{
		return LoadThumb (null);
	}
	
	public bool LoadThumb (RawImage rawImage)
	{
		// An already loaded thumb is reused at once; otherwise the image is blanked until a result
		// is available.
		if (rawImage != null) {
			if (thumb != null) {
				rawImage.texture = thumb;
				return true;
			} else {
				rawImage.texture = null;
			}
		}
		string filePath = FindFileName (FILETYPE.THUMBNAIL, 0);
		if (!File.Exists (filePath)) {
			// A first-page background already in memory lets a thumbnail be made without any file
			// or download.
			if (GetTexturePresentation () != null) {
				if (GenerateThumb (rawImage)) {
					return true;
				}
			}
			// Nothing usable is available locally, so an asynchronous fetch starts and false is
			// returned; the image is filled in later by the callback.
			if (Application.platform == RuntimePlatform.Android && type == LIST_LEVEL_TYPE.CAMPAIGN) {
				LoadThumbFromStreaming (rawImage);
			} else {
				Game.instance.StartCoroutine (LoadThumbFromCloud (rawImage));
			}
			return false;
		} else {
			var byteArray = File.ReadAllBytes (filePath);
			// Files of 256 bytes or fewer are treated as unusable and the local thumbnail is
			// deleted, so the next call fetches it again.
			if (byteArray != null && byteArray.Length > 256) {
				thumb = new Texture2D (4, 4);
				var ret = thumb.LoadImage (byteArray);
				if (rawImage != null) {
					rawImage.texture = thumb;
				}
				return ret;
			} else {
				if (File.Exists (GetFileName (FILETYPE.THUMBNAIL, 0))) {
					File.Delete (GetFileName (FILETYPE.THUMBNAIL, 0));
				}
				return false;
			}
		}
	}

	public void LoadLevelDataFromGoogle ()
	{
		// Does nothing when the first page has no data URL.
		if (GetFirstPage() != null && string.IsNullOrEmpty (GetFirstPage().dataUrl))
			return;

        int p = 0;
		// Marks a download as in flight so LoadData and IsLoaded return false until the callback
		// runs.
		progress = 0.01f;

		Queue<DownloadService.SubRequest>	requests = new Queue<DownloadService.SubRequest>();
		foreach (var page in pages) {
			if (page == null)
				continue;
			if (!string.IsNullOrEmpty(page.backscreenUrl))
				requests.Enqueue(new DownloadService.SubRequest (page.backscreenUrl, GetFileName (FILETYPE.PAGE_BACKSCREEN, p)));
			if (!string.IsNullOrEmpty(page.backgroundUrl))
				requests.Enqueue(new DownloadService.SubRequest (page.backgroundUrl, GetFileName (FILETYPE.PAGE_BACKGROUND, p)));
			if (!string.IsNullOrEmpty(page.dataUrl))
				requests.Enqueue(new DownloadService.SubRequest (page.dataUrl, GetFileName (FILETYPE.PAGE_DATA, p)));
			
			p++;
		}
		DownloadService.instance.RequestDownload (requests, this, (bool success) => {
			if (!success) {
				if (status == STATUS.CAMPAIGN) {
					Debug.LogError ("Download Failed " + _id + " " + campaign);
				} else {
					Debug.LogError ("Download Failed " + _id);
				}
			}
			// Set to 1 whether or not the download succeeded, so the next LoadData call rechecks
			// files on disk.
			progress = 1;
		});
    }

	/// <summary>
	/// Android-only copy from bundled streaming assets; on failure it falls back to the remote
	/// URLs.
	/// </summary>
	public void LoadLevelDataFromStreamingAssets ()
	{
		if (Application.platform != RuntimePlatform.Android) {
			Debug.LogError ("No Way to be here (streaming)");
			LoadLevelDataFromGoogle ();
			return;
		}

		if (GetFirstPage() != null && string.IsNullOrEmpty (GetResourceFileName (FILETYPE.PAGE_DATA, 0)))
			return;
		
		int p = 0;
		progress = 0.01f;

		Queue<DownloadService.SubRequest>	requests = new Queue<DownloadService.SubRequest>();
		foreach (var page in pages) {
			if (page == null)
				continue;
			if (!string.IsNullOrEmpty(page.backscreenUrl) && !string.IsNullOrEmpty(GetResourceFileName(FILETYPE.PAGE_BACKSCREEN, p)))
				requests.Enqueue(new DownloadService.SubRequest (GetResourceFileName (FILETYPE.PAGE_BACKSCREEN, p), GetFileName (FILETYPE.PAGE_BACKSCREEN, p)));
			// GetResourceFileName never returns empty for these types, so background and data are
			// queued for every page; backscreen is queued only when the page has a backscreen URL.
			if (!string.IsNullOrEmpty(GetResourceFileName(FILETYPE.PAGE_BACKGROUND, p)))
				requests.Enqueue(new DownloadService.SubRequest (GetResourceFileName (FILETYPE.PAGE_BACKGROUND, p), GetFileName (FILETYPE.PAGE_BACKGROUND, p)));
			if (!string.IsNullOrEmpty(GetResourceFileName(FILETYPE.PAGE_DATA, p)))
				requests.Enqueue(new DownloadService.SubRequest (GetResourceFileName (FILETYPE.PAGE_DATA, p), GetFileName (FILETYPE.PAGE_DATA, p)));
			
			p++;
		}
		DownloadService.instance.RequestDownload (requests, this, (bool success) => {
			if (!success) {
				Debug.LogError ("download failed " + _id);
				LoadLevelDataFromGoogle();
			}
			else {
				progress = 1;
			}
		});
	}
	
	/// <summary>
	/// Returns true only when every page has data and its required textures. False means either a
	/// failure or a download that has just started, and the caller is expected to retry.
	/// </summary>
	public bool LoadData ()
	{
		bool		debug		= false;
		
		if (debug) {
			Debug.Log ("LoadData(" + name+ ") pages=" + pages.Count);
		}

		if (IsLoaded ()) {
			if (debug) {
				Debug.Log ("LoadData => Already loaded");
			}
			return true;
		}

		// Repeats the in-flight check: IsLoaded also returns false during a download but may have
		// failed for another reason.
		if (progress > 0 && progress < 1) {
			if (debug) {
				Debug.Log ("loading already in progress: please wait");
			}
			return false;
		}

		if (false == IsInCache ()) {
			// Android campaign levels whose season is 3 or less are copied from streaming assets;
			// all others download from their URLs.
			if (Application.platform == RuntimePlatform.Android && type == LIST_LEVEL_TYPE.CAMPAIGN && Campaign.GetSeason(campaign) <= 3) {
				LoadLevelDataFromStreamingAssets ();
			} else {
				LoadLevelDataFromGoogle ();
			}
			return false;
		}

		int p = 0;
		foreach (var page in pages) {
			if (page.pageData == null) {
				string fname = FindFileName (FILETYPE.PAGE_DATA, p);
				if (debug) {
					Debug.Log ("PW_PageData.LoadFile(" + fname + ")");
				}
				try {
					page.pageData = Serializer.LoadFile<PW_PageData> (fname);
					page.pageData.page = page;
				} catch {
					// A file that cannot be read triggers a fresh download, and the call returns
					// false.
					if (page.pageData == null) {
						LoadLevelDataFromGoogle();
						if (debug) {
							Debug.Log("loading in progress now: please wait");
						}
						return false;
					}
				}
				progress = 1;
			}
			// The background is required: a missing file fails, and an undecodable one is deleted
			// so it is fetched again.
			if (page.pageData.textureBackground == null) {
				string fileName = FindFileName (FILETYPE.PAGE_BACKGROUND, p);
				if (File.Exists (fileName) == false) {
					Debug.LogError ("File " + fileName + " doesn't exist");
					return false;
				}
				var byteArray = File.ReadAllBytes (fileName);
				if (byteArray != null) {
					page.pageData.textureBackground = new Texture2D (4, 4);
					if (!page.pageData.textureBackground.LoadImage (byteArray)) {
						Debug.LogError ("Cannot load image");
						File.Delete (fileName);
						return false;
					}
				}
			}
			// The backscreen is loaded only for _CUSTOM pages. If the local file is missing,
			// backscreenUrl is tried as a file path. If neither exists, the page simply has no
			// backscreen.
			if (page.pageData.textureBackscreen == null && page.backscreenType == PW_Page.BACKSCREEN_TYPE._CUSTOM) {
				string fileName = FindFileName (FILETYPE.PAGE_BACKSCREEN, p);
				if (File.Exists (fileName) == false) {
					fileName = page.backscreenUrl;
				}
				if (File.Exists (fileName) == true) {
					var byteArray = File.ReadAllBytes (fileName);
					if (byteArray != null) {
						page.pageData.textureBackscreen = new Texture2D (4, 4);
						if (!page.pageData.textureBackscreen.LoadImage (byteArray)) {
							Debug.LogError ("Cannot load image");
							File.Delete (fileName);
							return false;
						}
					}
				}
			}
			// Each shape receives its page's background texture.
			for (int i = 0; i < page.pageData.shapes.Count; i++) {
				PW_Shape shape = page.pageData.shapes [i];
				if (shape != null) {
					shape.backgroundTexture = page.pageData.textureBackground;
				}
			}
			p++;
		}
		
		return true;
	}

	/// <summary>
	/// Saves the whole list file the level belongs to; it fails if that list is missing or does not
	/// contain this _id.
	/// </summary>
	public bool SaveLevel ()
	{
		PW_ListLevels		listLevels = Data.instance.FindListLevels (type);

		if (listLevels == null) {
			Debug.LogError ("SaveLevel(" + type + ") = Cannot find listLevels");
			return false;
		}
		
		if (listLevels.FindLevelIndex (_id) < 0) {
			Debug.LogError ("SaveLevel(" + name + ") = Cannot find in listLevels " + type);
			return false;
		}
			
		return listLevels.SaveFile ();
	}

	/// <summary>
	/// The results of SaveThumb and SaveLevel are ignored; only the page-data result is returned.
	/// </summary>
	public bool SaveAll ()
	{
		SaveThumb ();
		SaveLevel ();
		return SaveLevelData ();
	}

	private bool SaveLevelData ()
	{
		bool		debug = false;
		if (debug) {
			Debug.Log ("SaveLevelData(" + name + ") " + ToString ());
		}

		// Each page's data file is named _id plus "_" plus the page index under path. Pages
		// without data are skipped with a warning, and saving stops at the first failed write.
		for (int p = 0; p < pages.Count; p++) {
			if (pages [p].pageData != null) {
				if (false == pages [p].pageData.SaveFile (path, _id.ToString() + '_' + p.ToString ())) {
					return false;
				}
			} else {
				Debug.LogWarning ("Cannot Save (" + name + ") : pages[" + p + "].pageData == null");
			}
		}
		return true;
	}

	/// <summary>
	/// Removes only local copies named by GetFileName; bundled streaming-asset files are left
	/// alone.
	/// </summary>
	public void EraseLocalFile ()
	{
		if (File.Exists (GetFileName (FILETYPE.THUMBNAIL, 0))) {
			File.Delete (GetFileName (FILETYPE.THUMBNAIL, 0));
		}
		for (int p = 0; p < pages.Count; p++) {
			if (File.Exists (GetFileName (FILETYPE.PAGE_DATA, p))) {
				File.Delete (GetFileName (FILETYPE.PAGE_DATA, p));
			}
			if (File.Exists(GetFileName(FILETYPE.PAGE_BACKGROUND, p))) {
				File.Delete(GetFileName(FILETYPE.PAGE_BACKGROUND, p));
			}
			if (File.Exists(GetFileName(FILETYPE.PAGE_BACKSCREEN, p))) {
				File.Delete(GetFileName(FILETYPE.PAGE_BACKSCREEN, p));
			}
		}
	}

	// Save thumb on sdCard
	private void SaveThumb ()
	{
		// Tries to build the thumbnail from the first page background first; nothing is written if
		// that also fails.
		if (thumb == null) {
			GenerateThumb ();
		}
		if (thumb != null) {
			var byteArray = thumb.EncodeToPNG ();
			if (!Directory.Exists (path)) {
				Directory.CreateDirectory (path);
				Debug.Log ("The directory '" + path + "' was created successfully at {0}.");
			}
			// FileMode.Create overwrites any existing thumbnail.
			var writer = new BinaryWriter (new FileStream (GetFileName (FILETYPE.THUMBNAIL, 0), FileMode.Create));
			if (writer != null) {
				writer.Write (byteArray);
				writer.Close ();
			}
		}
	}
	
	public PW_Page GetFirstPage ()
	{
		var count = pages.Count;
		
		if (count < 1)
			return null;
		return pages [0];
	}

	public PW_Page GetLastPage ()
	{
		var count = pages.Count;
		
		// The comparison uses the old count before the decrement, so pages[count] is the last
		// index and an empty list gives null.
		if (count-- <= 0)
			return null;
		return pages[count];
    }

	// first page presentation
	public Texture2D GetTexturePresentation ()
	{
		if (pages.Count <= 0)
			return null;
		if (pages[0].pageData == null)
			return null;
		return pages [0].pageData.textureBackground;
	}
	
	/// <summary>
	/// Only the first page is checked for data and a GameObject.
	/// </summary>
	public bool IsMeshesLoaded ()
	{
		if (pages.Count <= 0)
			return false;
		if (pages [0].pageData == null)
			return false;
		return pages[0].gameObject != null;
	}

	// ===================================================================

	public int FindPageIndex (PW_Page page)
	{
		for (int i = 0; i < pages.Count; i++) {
			if (pages [i] == page) {
				return i;
			}
		}
		return -1;
	}
	
	public void RemovePage (PW_Page page)
	{
		int index = FindPageIndex (page);
		if (index != -1) {
			RemovePage (index);
		}
	}
	
	/// <summary>
	/// The page's data and GameObject are released before it is removed. Later page GameObjects are
	/// then renamed to their new index; removing index 1 of 4 renames old pages 2 and 3 to "1" and
	/// "2".
	/// </summary>
	public void RemovePage (int pageIndex)
	{
		if (pageIndex < 0 || pageIndex >= pages.Count)
			return;
		var p = pages [pageIndex];
		if (p.pageData != null) {
			p.pageData.Clear ();
			p.pageData = null;
		}
		if (p.gameObject != null) {
			UnityEngine.Object.Destroy (p.gameObject);
			p.gameObject = null;
		}
		pages.RemoveAt (pageIndex);
		for (int i = pageIndex; i < pages.Count; i++) {
			p = pages [i];
			if (p != null && p.gameObject != null) {
				p.gameObject.name = i.ToString ();
			}
		}
	}

	public void RemoveLastPage ()
	{
		// On an empty list this passes -1, which RemovePage ignores.
		RemovePage (pages.Count - 1);
	}

	public void ClearData ()
	{
		foreach (var page in pages) {
			page.ClearData ();
		}
	}
	public void ClearMeshes ()
	{
		foreach (var page in pages) {
			page.ClearMeshes ();
		}
	}
	public bool GenerateThumb (bool force = false)
	{
		// With force the saved thumbnail file is deleted; the regenerated thumb stays in memory
		// until SaveThumb runs.
		if (force && File.Exists (GetFileName (FILETYPE.THUMBNAIL, 0))) {
			File.Delete (GetFileName (FILETYPE.THUMBNAIL, 0));
		}
		return GenerateThumb (null);
	}

	public bool GenerateThumb (RawImage rawImage)
	{
		if (pages.Count <= 0) {
			return false;
		}
		if (pages [0].pageData == null) {
			Debug.LogError ("Cannot generate thumb if there is no data level");
			return false;
		}
		Texture2D texture = pages [0].pageData.textureBackground;
		if (texture == null) {
			Debug.LogError ("Cannot generate thumb if there is no texture in Data level");
			return false;
		}
		// Resizes an instantiated copy, leaving the page's background texture untouched; averaging
		// filter, THUMB_SIZE square.
		thumb = UnityEngine.GameObject.Instantiate<Texture2D> (texture);
		thumb = TextureScale2.ResizeTexture (thumb, TextureScale2.ImageFilterMode.Average, THUMB_SIZE, THUMB_SIZE);
		if (rawImage != null) {
			rawImage.texture = thumb;
		}
		return true;
	}

	public int GetNumberOfShape(PW_Shape.SHAPE_TYPE shapeType)
	{
		int			count		= 0;
		
		// Pages whose data is not loaded contribute zero.
		foreach (var page in pages) {
			if (page != null && page.pageData != null) {
				count += page.pageData.GetNumberOfShapes (shapeType);
			}
		}
		
		return count;
	}
	
	public void ColliderOnSreen ()
	{
		foreach (var page in pages) {
			if (page != null) {
				// Only 3D Collider components are enabled; Collider2D components are not looked up
				// here.
				if (page.gameObject != null && page.gameObject.GetComponent<Collider>() != null) {
					page.gameObject.GetComponent<Collider>().enabled = true;
				}
			}
		}
	}

	// ===================================================================

	public byte[] getLevelThumbnailData ()
	{
		// PNG bytes of the thumbnail, or null when none can be produced.
		if (thumb == null) {
			GenerateThumb ();
		}
		if (thumb != null) {
			return thumb.EncodeToPNG ();
		}
		return null;
	}
	
    // ===================================================================

    public bool OnDeserialized()
    {
        // The recon array is rebuilt here because it is not serialized.
        listOfShapesRecon = new List<PW_Shape>[(int)PW_Shape.SHAPE_TYPE.RED + 1];

        // Create array of shapes
        for (PW_Shape.SHAPE_TYPE i = PW_Shape.SHAPE_TYPE.BLUE; i <= PW_Shape.SHAPE_TYPE.RED; i++)
            listOfShapesRecon[(int)i] = new List<PW_Shape>();

        // Parent for pages
        foreach (var page in pages) {
            page.level = this;

            // Resets the backscreen colour to white unless the page is _UNI and already has a
            // colour. Always returns true.
            if (page.backscreenColor == null || page.backscreenType != PW_Page.BACKSCREEN_TYPE._UNI) {
                page.backscreenColor = new PW_Color();
                page.backscreenColor.SetWhite();
            }
        }

        return true;
    }

	// ===================================================================
	
	public override string ToString ()
	{
		// A multi-line dump with one field per line, followed by each page's own text separated by
		// dashes.
		string s = string.Empty;
		
		s += "id : \t" + _id + ")\n";
		s += "version : \t" + version + "\n";
		s += "likes : \t" + likes + "\n";
		s += "my_like : \t" + myLike + "\n";
		s += "runs : \t" + runs + "\n";
		s += "status : \t" + status + "\n";
		s += "description : \t" + description + "\n";
		s += "campaign : \t" + campaign + "\n";
		s += "createdAt : \t" + createdAt + "\n";
		s += "updatedAt : \t" + updatedAt + "\n";
		s += "zoom : \t" + zoom + "\n";
		s += "color : \t" + color.ToString () + "\n";
		s += "type : \t" + type + "\n";
		s += "progress : \t" + progress + "\n";
		s += "bestScore : \t" + bestScore + "\n";
		s += "myBestScore : \t" + myBestScore + "\n";
		s += "position : \t" + startPosition.ToString () + "\n";
		s += "nb pages : \t" + pages.Count + "\n";
		foreach (var page in pages) {
			s += "--------------------\n";
			s += page.ToString ();
		}
		
		return s;
	}

	// Do not change this function ! Network conflict
	public string FindFileName (FILETYPE fileType, int page = 0)
	{
		// Non-Android campaign levels of season 3 or less use the bundled copy when it exists;
		// everything else uses the local path.
		if (Application.platform != RuntimePlatform.Android && type == LIST_LEVEL_TYPE.CAMPAIGN && Campaign.GetSeason(campaign) <= 3) {
			string	path = GetResourceFileName (fileType, page);
			if (File.Exists (path)) {
				return path;
			}
		}
		return GetFileName (fileType, page);
	}

	// Do not change this function ! Network conflict
	public string GetFileName (FILETYPE fileType, int page = 0)
	{
		// No separator is added between path and _id. For _id "abc": thumbnail "abcs.png", page 2
		// data "abc_2.dat", background "abc_2.png", backscreen "abc_2bs.png".
		string	path = this.path + _id.ToString();
		
		switch (fileType) {
		case FILETYPE.THUMBNAIL: return path + "s.png";
		case FILETYPE.PAGE_BACKGROUND: return path + '_' + page.ToString () + ".png";
		case FILETYPE.PAGE_BACKSCREEN: return path + '_' + page.ToString () + "bs.png";
		case FILETYPE.PAGE_DATA: return path + '_' + page.ToString () + ".dat";
		}
		return string.Empty;
	}

	public string GetResourceFileName (FILETYPE fileType, int page = 0)
	{
		// Same naming scheme under the streaming assets path; on Android these names serve as
		// download sources, not for File.Exists.
		string	path		= (Application.streamingAssetsPath + "/" + _id.ToString());
		
		switch (fileType) {
		case FILETYPE.THUMBNAIL: return path + "s.png";
		case FILETYPE.PAGE_BACKGROUND: return path + '_' + page.ToString () + ".png";
		case FILETYPE.PAGE_BACKSCREEN: return path + '_' + page.ToString () + "bs.png";
		case FILETYPE.PAGE_DATA: return path + '_' + page.ToString () + ".dat";
		}
		return string.Empty;
	}
}
