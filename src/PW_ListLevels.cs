/*
 * Keeps one in-memory list of PW_Level objects for a single LIST_LEVEL_TYPE and saves it to, and
 * loads it from, an .llv file under a per-type folder. AddOrReplace is the entry point for new
 * levels: it retags or copies them to the list's type and merges duplicates by _id. For CAMPAIGN
 * lists it also keeps one level per campaign stage. GetCustomListLevels builds an unsaved CUSTOM
 * list by filtering with a SCOPE and sorting with a SORT_BY through CompareLevel. LoadFile must be
 * followed by OnDeserialized, which LoadFile calls itself, before the levels are used.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

[Serializable] 
public class PW_ListLevels
{
	/// <summary>
	/// Filter used by GetCustomListLevels to choose which levels go into a derived CUSTOM list.
	/// </summary>
	public enum SCOPE
	{
		ALL,
		CAMPAIGN_SEASON,
		ONLY_UNTESTED,
		ALL_BUT_UNTESTED
	};
		
    /// <summary>
    /// Sort keys understood by CompareLevel. RATING, FAVORITES and COUNT have no case of their own
    /// and fall back to the name order. NONE makes Sort leave the list as it is.
    /// </summary>
    public enum SORT_BY
    {
		RUNS,
		UPDATE_DATE,
		CREATE_DATE,
		REVERSE_CREATE_DATE,
        RATING,
        LIKE,
        CREATOR,
        NAME,
		CAMPAIGN,
		FAVORITES,

		COUNT,
		NONE,
    };

	/// <summary>
	/// Comparer passed to List.Sort. Negative results place x first, so the date, like and run keys
	/// put the larger value first.
	/// </summary>
	public class CompareLevel : IComparer<PW_Level>
	{
		private SORT_BY sortBy;

		public CompareLevel(SORT_BY _sortBy)
		{
			sortBy = _sortBy;
		}
		
		// Implement IComparer<PW_Level>.
		public int Compare(PW_Level x, PW_Level y)
		{
			// Every key except CREATOR and CAMPAIGN breaks ties by level name, so equal dates or
			// counts still give a repeatable order.
			switch (sortBy)
			{
				// Newest first: y is compared against x. For example, a level created later
				// returns a negative value when it is x and sorts ahead.
				case PW_ListLevels.SORT_BY.CREATE_DATE:
				{
					int c = DateTime.Compare(y.createdAt, x.createdAt);
					if (c != 0)
						return c;
					return String.Compare(x.name, y.name);
				}

				// Oldest first: the same as CREATE_DATE with the operands swapped.
				case PW_ListLevels.SORT_BY.REVERSE_CREATE_DATE:
				{
					int c = DateTime.Compare(x.createdAt, y.createdAt);
					if (c != 0)
						return c;
					return String.Compare(x.name, y.name);
				}

				case PW_ListLevels.SORT_BY.UPDATE_DATE:
				{
					int c = DateTime.Compare(y.updatedAt, x.updatedAt);
					if (c != 0)
						return c;
					return String.Compare(x.name, y.name);
				}

				// The most liked come first. Ties are broken by the number of runs, then by name.
				// For example, likes 5 against 3 gives 3 - 5 = -2, so the level with 5 likes sorts
				// first.
				case PW_ListLevels.SORT_BY.LIKE:
					if (y.likes != x.likes)
						return y.likes - x.likes;
                    
					// Both liked or not, sort by NB runs						
					if(y.runs != x.runs)
						return y.runs - x.runs;
					
					return String.Compare(x.name, y.name);

				case PW_ListLevels.SORT_BY.RUNS:
					if(y.runs != x.runs)
						return y.runs - x.runs;

					return String.Compare(x.name, y.name);

				// Compares only the author names, with no name tie-break, so levels by one author
				// keep no fixed order among themselves.
				case PW_ListLevels.SORT_BY.CREATOR:
					return String.Compare(x.author.name, y.author.name);

                case PW_ListLevels.SORT_BY.NAME:
					return String.Compare(x.name, y.name);

				case PW_ListLevels.SORT_BY.CAMPAIGN:
					return String.Compare(x.campaign, y.campaign);
			
				// RATING, FAVORITES, COUNT and any other key without a case fall back to the name.
				default:
					return String.Compare(x.name, y.name);
            }
        }
    }

	public const int				CACHE_SIZE = 3;
	private LIST_LEVEL_TYPE 		_levelType;
	/// <summary>
	/// Backing store for every lookup. Entries may be null, and each search skips them.
	/// </summary>
	private List<PW_Level> 			levels = null;
	
	[NonSerialized] static string[]	filePaths;

	/// <summary>
	/// Starts with an empty list. CUSTOM lists are built this way and are never written to disk.
	/// </summary>
	public PW_ListLevels(LIST_LEVEL_TYPE m_levelType)
	{
		_levelType = m_levelType;
		
		levels = new List<PW_Level>();
	}
	
	public LIST_LEVEL_TYPE levelType { get { return _levelType; } }

	/// <summary>
	/// Returns the position of the first level with the given _id, or -1. AddOrReplace, Remove and
	/// EraseLevelFiles rely on the -1 sentinel.
	/// </summary>
	public int FindLevelIndex(string cache_id)
	{
		for(int i=0;i<levels.Count;i++)
		{
			PW_Level cache = levels[i];
			if(cache != null && cache._id == cache_id)
			{
				return i;
			}
		}
		
		return -1;
	}

	public PW_Level FindLevel(string _id)
	{
		for(int i=0;i<levels.Count;i++)
		{
			PW_Level level = levels[i];
			if(level != null && level._id == _id)
			{
				return level;
			}
		}
		
		return null;
	}

	public PW_Level FindLevelByName(string name)
	{
		for(int i=0;i<levels.Count;i++)
		{
			PW_Level level = levels[i];
			if(level != null && level.name == name)
			{
				return level;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Returns the first match in the current order, so the result depends on any earlier Sort.
	/// </summary>
	public PW_Level FindLevelByStatus(PW_Level.STATUS status)
	{
		for(int i=0;i<levels.Count;i++)
		{
			PW_Level level = levels[i];
			if(level != null)
			{
				if(level.status == status)
				{
					return level;
				}
			}
		}
		
        return null;
	}

    /// <summary>
    /// Returns the first level whose campaign equals stage, skipping the level whose _id is skipID.
    /// AddOrReplace uses this to find another level already holding a stage.
    /// </summary>
    public PW_Level FindLevelByStage(string stage, string skipID = null)
    {
        if (stage == null)
            return null;

        for (int i=0; i < levels.Count; i++)
		{
			PW_Level level = levels[i];
			if(level != null)
			{
				if(level.campaign == stage)
                {
                    if (skipID == null || (skipID != level._id))
                        return level;
				}
			}
		}

		return null;
	}    

	public PW_Level FindLevelById(string _id)
	{
		for(int i=0;i<levels.Count;i++)
		{
			PW_Level level = levels[i];
			if(level != null)
			{
				if(level._id == _id)
				{
					return level;
				}
			}
		}
		
		return null;
	}

    /// Campaign

    public int FindLatestSeason()
    {
        // Returns 0 when no CAMPAIGN level has a campaign string that Campaign.GetSeasonEpisode
        // can parse.
        int maxSeason = 0;

        for (int i = 0; i < levels.Count; i++)
        {
            PW_Level level = levels[i];
            if (level != null)
            {
                if (level.status == PW_Level.STATUS.CAMPAIGN)
                {
                    var campaign = level.campaign;

                    int season, step;
                    if (Campaign.GetSeasonEpisode(campaign, out season, out step) == true)
                    {
                        if (maxSeason < season)
                            maxSeason = season;
                    }
                }
            }
        }

        return maxSeason;
    }

    public int FindLatestEpisode(int season)
    {
        int maxStep = 0;

        for (int i = 0; i < levels.Count; i++)
        {
            PW_Level level = levels[i];
            if (level != null)
            {
                if (level.status == PW_Level.STATUS.CAMPAIGN)
                {
                    var campaign = level.campaign;

                    int _season, _step;
                    if (Campaign.GetSeasonEpisode(campaign, out _season, out _step) == true)
                    {
                        if (_season == season && maxStep < _step)
                            maxStep = _step;
                    }
                }
            }
        }

        return maxStep;
    }

    /// <summary>
    /// Like FindLatestEpisode, but returns the level itself. Because maxStep starts at 0, only
    /// steps above 0 qualify, and on equal steps the first level in list order is kept.
    /// </summary>
    public PW_Level FindLatestLevel(int season)
    {
        int maxStep = 0;

        PW_Level last = null;
        for (int i = 0; i < levels.Count; i++)
        {
            PW_Level level = levels[i];
            if (level != null)
            {
                if (level.status == PW_Level.STATUS.CAMPAIGN)
                {
                    var campaign = level.campaign;

                    int _season, _step;
                    if (Campaign.GetSeasonEpisode(campaign, out _season, out _step) == true)
                    {
                        if (_season == season && maxStep < _step)
                        {
                            maxStep = _step;
                            last = level;
                        }
                    }
                }
            }
        }

        return last;
    }

	/// <summary>
	/// Returns the instance that is actually stored, which may be a copy or an existing entry, so
	/// callers should use the return value rather than their argument. Returns null when the level
	/// is rejected.
	/// </summary>
	public PW_Level AddOrReplace(PW_Level newLevel)
	{
		bool m_debug = false;

		if(m_debug) Debug.Log("AddOrReplace("+newLevel.name+", "+newLevel.status+")");
		
		if(newLevel == null)
		{
			Debug.LogError("Null Level: Cannot AddOrReplace!");
			return null;
		}
		
		// A level whose createdAt was never set is refused, because the date sorts depend on it.
		if(newLevel.createdAt == default(DateTime))
		{
			Debug.LogError("Cannot Add level with NULL createdAt");
            return null;
		}

		// Change the level type toward its own type
		if(levelType != LIST_LEVEL_TYPE.CUSTOM)
		{
			// A non-CUSTOM list stores a copy retagged to its own type, so the caller's level
			// keeps its type. A CUSTOM list stores the caller's instance itself, so a derived list
			// shares level objects with its source.
			if(newLevel.type != levelType)
			{
				if(m_debug) Debug.Log("Change type to "+newLevel.type+" : duplicate level ("+levelType+")");

				// Copy it
				newLevel = new PW_Level(newLevel, true);

				// Change the type
				newLevel.type = levelType;
			}
		}

		// For the campaign list, make sure the list does not contain
		// multiple levels with the same campaign.
		if(levelType == LIST_LEVEL_TYPE.CAMPAIGN)
		{
			// Only the first other level found with the same stage is removed, and Remove also
			// erases its local file.
			PW_Level level = FindLevelByStage(newLevel.campaign, newLevel._id);
			if(level != null)
			{
				Remove(level._id);
			}
		}
		
		int index = FindLevelIndex(newLevel._id);
		if(index == -1)
		{
			if(m_debug) Debug.Log("Level not already registered => Add");

			levels.Add(newLevel);
		}
		else
		{
			// If the new one is newer
			// delete all the existing serialized data
			if (levels[index].version < newLevel.version)
			{
                // When the incoming version is higher, the incoming level's EraseLocalFile is
                // called before merging, and the two objects share the same _id.
                Debug.Log("levels[index].version=" + levels[index].version);
                Debug.Log("newLevel.version=" + newLevel.version);
				newLevel.EraseLocalFile();
			}

            // Merges into the existing object rather than replacing it, so references already held
            // to that entry stay valid.
            levels[index].SetWithMerge(newLevel);
            newLevel = levels[index];
		}
		
		if(m_debug) Debug.Log("NB Elems "+newLevel.status+" = "+GetNumberOfLevels(newLevel.status));
		if(m_debug) Debug.Log("AddOrReplace() Done");

        return newLevel;
    }

	public void Sort(SORT_BY sortBy)
	{
        // NONE leaves the list in its current order. List.Sort is not a stable sort, so elements
        // that compare equal may change places.
        if (sortBy != SORT_BY.NONE)
        {
            CompareLevel compare = new CompareLevel(sortBy);
            levels.Sort(compare);
        }
    }

	/// <summary>
	/// Removes only the list entry, without erasing files. It returns true even when index is -1
	/// and nothing is removed.
	/// </summary>
	public bool Remove(int index)
	{
        if(index != -1)
			levels.RemoveAt(index);

		return true;
	}

	/// <summary>
	/// Unlike Remove(int), this also erases the level's local file. A missing id is ignored, and
	/// the method still returns true.
	/// </summary>
	public bool Remove(string id)
	{
		int index = FindLevelIndex(id);
		if(index != -1)
		{
			PW_Level level = levels[index];
			if(level != null)
			{
				level.EraseLocalFile();
			}

			levels.RemoveAt(index);
		}

		return true;
	}

	public int GetNumberOfLevels()
	{
		return levels.Count;
	}

	public int GetNumberOfLevels(PW_Level.STATUS status)
	{
		int nb=0;
		
		for(int i=0;i<levels.Count;i++)
		{
			PW_Level level = levels[i];
			if(level != null)
			{
				if(level.status == status)
				{
					nb++;
				}
			}
		}

		return nb;
	}

	public string GetPath()
	{
		return GetPath(levelType);
	}

	/// <summary>
	/// CAMPAIGN and LOCAL each get their own folder named after the enum value. Every other type
	/// shares a CLOUD folder. For example, with a base path of "/data/", LOCAL gives "/data/LOCAL/"
	/// and any other type gives "/data/CLOUD/".
	/// </summary>
	public static string GetPath(LIST_LEVEL_TYPE levelType)
	{
		string path = Game.instance.path;

		// CAMPAIGN & LOCAL
		if(levelType == LIST_LEVEL_TYPE.CAMPAIGN || levelType == LIST_LEVEL_TYPE.LOCAL)
			path += levelType;
		// CLOUD BROWSE & MY LEVELS
		else
			path += "CLOUD";

		path += "/";
		
		return path;
	}

	public PW_Level GetLevel(int index)
	{
		if(index < 0 || index >= levels.Count)
		{
			Debug.LogError("index ("+index+") out of bound");
			return null;
		}
		
		return levels[index];
	}

	/// <summary>
	/// CUSTOM lists are never saved, and this reports success for them. Other lists are written to
	/// the type folder as "&lt;type&gt;.llv", for example LOCAL/LOCAL.llv, and the folder is
	/// created first if needed.
	/// </summary>
	public bool SaveFile()
	{
		if(levelType == LIST_LEVEL_TYPE.CUSTOM)
			return true;
		
		string path = GetPath();
		
		// Create the folder if necessary
		if(!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		
		return Serializer.Save(path+levelType+".llv", this);
	}

	/// Manage serialisation
	bool OnDeserialized()
	{
		// Runs on every loaded level even after a failure. Because of &=, a single level returning
		// false makes the whole result false.
		bool ret = true;
		
		// Make sure all data is available
		for(int i=0;i<GetNumberOfLevels();i++)
		{
			PW_Level level = GetLevel(i);
			if(level == null)
			{
				continue;
			}
	
			// The list level type may have changed (editor)
			level.type = levelType; // For level
			// The list's type overrides whatever type was stored in each level, and calling
			// SetMode again with the current mode re-applies it after loading.
			level.config.SetMode(level.config.mode); // For Groups/Joints
			ret &= level.OnDeserialized();
		}

		return ret;
	}
	
    public static PW_ListLevels LoadFile(LIST_LEVEL_TYPE _levelType)
    {
		bool m_debug = false;

        // When the PlayerPrefs key "pureColor" is present, the LOCAL list is not read: an empty
        // LOCAL list is returned and the key is deleted, so the next load reads the file normally.
        if (_levelType == LIST_LEVEL_TYPE.LOCAL && PlayerPrefs.HasKey("pureColor"))
        {
            Debug.Log("HACK DETECTED");

            PW_ListLevels temp = new PW_ListLevels(LIST_LEVEL_TYPE.LOCAL);
            PlayerPrefs.DeleteKey("pureColor");
            return temp;
        }

		// CUSTOM lists have no file. The caller gets null here, as it does when the file cannot be
		// read.
		if(_levelType == LIST_LEVEL_TYPE.CUSTOM)
		{
			return null;
		}
			
		string path = PW_ListLevels.GetPath(_levelType) + _levelType + ".llv";
		
		if(m_debug) Debug.Log("LoadFile("+path+")");

		PW_ListLevels data = new PW_ListLevels(_levelType);
		
		// A missing file is not an error; the caller gets an empty list of the requested type.
		if(!File.Exists(path))
		{
			Debug.Log("Cannot find '"+path+"'");
			return data;
		}

		try
		{
			data = Serializer.LoadFile<PW_ListLevels>(path);
		}
		catch(Exception e)
		{
			Debug.LogError("Invalid "+_levelType+" serialisation: "+e.Message);
			// A file that cannot be read is treated as corrupt. The empty list of the same type is
			// used to delete the .llv file and every .dat file in the folder, and null is
			// returned.
			data.EraseListLevelsFiles();
			return null;
		}

		data.OnDeserialized();

        if (m_debug) Debug.Log("LOADED: "+data.GetNumberOfLevels().ToString()+" levels in "+data.levelType.ToString());
		return data;
    }

	/// <summary>
	/// Per-level files are erased first, while the list still holds the levels. After that the main
	/// .llv file and every .dat file in the folder are deleted, and the list is emptied. Because
	/// every non-CAMPAIGN, non-LOCAL type shares the CLOUD folder, the .dat sweep covers files of
	/// all those types.
	/// </summary>
	public bool EraseListLevelsFiles()
	{
		bool m_debug = false;

		if(levelType == LIST_LEVEL_TYPE.CUSTOM)
			return false;

		for(int i=0; i<GetNumberOfLevels(); i++)
		{
			PW_Level level = GetLevel(i);
			if(level == null)
			{
				continue;
			}

			level.EraseLocalFile();

            level.ClearData();
		}
		
		// Delete main file
		if (m_debug) Debug.Log ("Remove "+this.GetPath()+levelType+".llv");
		File.Delete(this.GetPath()+levelType+".llv");
		
		// remove every *.dat files
		string[] extFiles = Directory.GetFiles(this.GetPath(), "*.dat");
		foreach(string file in extFiles)
		{
			if (m_debug) Debug.Log ("Remove "+file);
			File.Delete(file);
		}
		
		levels.Clear();
		return true;
	}

	/// <summary>
	/// Keeps the entry in the list but erases its local file and unloads its data. Remove(string)
	/// is the call that also drops the entry.
	/// </summary>
	public bool EraseLevelFiles(string id)
	{
		if(levelType == LIST_LEVEL_TYPE.CUSTOM)
			return false;

		int i = FindLevelIndex(id);
		if(i != -1)
		{
			PW_Level level = GetLevel(i);
			if(level != null)
			{
				level.EraseLocalFile();

                level.ClearData();
            }
		}

		return true;
	}
	
	public override string ToString()
	{
		string str = "listLevels \""+levelType+"\" =\n";

		for(int i=0;i<GetNumberOfLevels();i++)
		{
			PW_Level level = GetLevel(i);
			if(level == null)
			{
				continue;
			}

			str += "- "+level.name+" ("+level._id+")\n";
		}

		return str;
	}

    /// <summary>
    /// Returns the smallest campaign string that sorts after stage, or null when none does. For
    /// example, with stages S01E02, S01E05 and S02E01 and stage "S01E03", the result is "S01E05". A
    /// null stage sorts before every string, so it yields the smallest stage.
    /// </summary>
    public string NextStage(string stage)
    {
        string nextStage = null;

        // Browse the level list to find the next stage level
        for (int i = 0; i < GetNumberOfLevels(); i++)
        {
            PW_Level level = GetLevel(i);
            if (level == null || level.campaign == null)
            {
				continue;
			}
			
			// Next Stage
			if(level.campaign.CompareTo(stage) > 0)
			{
				// If never had anything OR next one is closer to current level
				if(nextStage == null || nextStage.CompareTo(level.campaign) > 0)
				{
					nextStage = level.campaign;
				}
			}
		}

		return nextStage;
	}

	public PW_ListLevels GetCustomListLevels(SORT_BY sortParam, SCOPE scope)
	{
		return GetCustomListLevels(sortParam, scope, -1);
	}
				
	/// <summary>
	/// The result is a CUSTOM list. Its AddOrReplace does no copying and no stage de-duplication,
	/// so it holds the same level objects as this list. The season argument matters only for
	/// CAMPAIGN_SEASON.
	/// </summary>
	public PW_ListLevels GetCustomListLevels(SORT_BY sortParam, SCOPE scope, int season)
	{
		PW_ListLevels newListLevels = new PW_ListLevels(LIST_LEVEL_TYPE.CUSTOM);

		for(int i=0; i<levels.Count; i++)
		{
			PW_Level level = levels[i];
			if(level != null)
			{
				bool condition = false;
				
				switch(scope)
				{
					case SCOPE.CAMPAIGN_SEASON:
						// Matches the season by substring: for season 3 the campaign must contain
						// "S03".
						condition = (level.status == PW_Level.STATUS.CAMPAIGN && level.campaign != null && level.campaign.Contains("S"+season.ToString("00")));
						break;
					case SCOPE.ONLY_UNTESTED:
                        // In debug mode, REJECTED levels are listed together with UNTESTED ones.
                        if (Game.IsDebugMode)
                        {
                            condition = (level.status == PW_Level.STATUS.UNTESTED || level.status == PW_Level.STATUS.REJECTED);
                        }
                        else
                        {
                            condition = (level.status == PW_Level.STATUS.UNTESTED);
                        }
						break;
					case SCOPE.ALL_BUT_UNTESTED:
						condition = (level.status != PW_Level.STATUS.UNTESTED && level.status != PW_Level.STATUS.REJECTED);
						break;
					case SCOPE.ALL:
						condition = true;
						break;
				}
				
				if(condition)
				{
					// Levels that fail the createdAt check in AddOrReplace are logged and left out
					// of the result.
					newListLevels.AddOrReplace(level);
				}
			}
		}
		
		// sort the list
		newListLevels.Sort(sortParam);
		
		return newListLevels;
	}

    public void Clear()
    {
		levels.Clear();
    }

	private static string FromHex(String str)
	{
		string text = string.Empty;
		for (int i = 0; i < str.Length; i+=2)
		{
			string hs = str.Substring(i, 2);
			int decval = System.Convert.ToInt32(hs, 16);
		
			text += char.ConvertFromUtf32(decval);
		}
		return text;
	}
}
