using UnityEngine;
using System.Collections.Generic;

// The main purpose of this class is to managed all level lists
// certe il y a de nombreuse listes de niveaux : creation, telechargé, etc..
// cette classe data charge le fichier dans une liste et cree un array de PWListLevels
// pour afficher une liste de ptit niveaux, il faut appeler data.LoadListLevels(LIST_LEVEL_TYPE.CAMPAIGN)
// pour vider la memoire apres le rendu on peut appeler data.CleanMemory()

public class Data {
	private Data() {
		allListLevels = new List<PW_ListLevels>();
		player = null;
	}
	public bool		AddNewLevel(PW_Level newLevel, LIST_LEVEL_TYPE levelType) {
		if (newLevel == null) {
			Debug.LogError("null newLevel");
			return false;
		}
		PW_ListLevels listLevels = LoadListLevels(levelType);
		if (listLevels == null) {
			listLevels = new PW_ListLevels(levelType);
			allListLevels.Add(listLevels);
		}
		listLevels.AddOrReplace(newLevel);
		return true;
	}

	// Set a brand new pwListLevels
	public bool			SetListLevels(PW_ListLevels newListLevels) {
		if (newListLevels == null) {
			Debug.LogError("null newListLevels");
			return false;
		}
		int indexToReplace = FindListLevelsIndex(newListLevels.levelType);
		if (indexToReplace != -1) {
			allListLevels[indexToReplace] = newListLevels;
		} else {
			allListLevels.Add(newListLevels);
		}
		return true;
	}
		
	// returns true is there's no data loaded
	public bool			EmptyLevel() {
		if (allListLevels == null || allListLevels.Count == 0) {
			return true;
		}
		return false;
	}

	// search in the list if there already a pwlistlevels with this type
	public PW_ListLevels FindListLevels(LIST_LEVEL_TYPE listType) {
		for(int i = 0; i < allListLevels.Count; i++) {
			PW_ListLevels currentList = allListLevels [i];
			if (currentList != null) {
				if (currentList.levelType == listType) {
					return currentList;
				}
			}
		}
		return null;
	}

	// search in the list if there already a pwlistlevels with this type
	public int			FindListLevelsIndex(LIST_LEVEL_TYPE levelType) {
		for(int i = 0; i < allListLevels.Count; i++) {
			PW_ListLevels currentList = allListLevels [i];
			if (currentList != null) {
				if (currentList.levelType == levelType) {
					return i;
				}
			}
		}
		return -1;
	}

	public void ClearCache() {
		CleanMemory();
		for (LIST_LEVEL_TYPE listType = LIST_LEVEL_TYPE.CAMPAIGN; listType < LIST_LEVEL_TYPE.NONE; listType++) {
			EraseFile(listType);
		}
	}
		
	public bool EraseFile(LIST_LEVEL_TYPE levelType) {
		PW_ListLevels listToErase = FindListLevels(levelType);
		if (listToErase == null) {
			return false;
		}
		if (!listToErase.EraseListLevelsFiles()) {
			Debug.LogError("Failed to erase files from " + levelType);
			return false;
		}
		allListLevels.Remove(listToErase);
		return true;
	}

	// sauvegarde cote file today
	public bool Save(LIST_LEVEL_TYPE levelType) {
		PW_ListLevels listLevels = FindListLevels(levelType);
		if (listLevels == null) {
			Debug.LogError("Data.Save(" + levelType.ToString() + ") = Cannot find listLevels");
			return false;
		}
		return listLevels.SaveFile();
	}

	// Load le ptit array temporelement en memoire
	public PW_ListLevels LoadListLevels(LIST_LEVEL_TYPE leveltype, bool forceReload = false) {
		PW_ListLevels ret = FindListLevels(leveltype);
		// if list levels has just been loaded, keep it
		if (!forceReload) {
			if (ret != null) {
				if (ret.GetNumberOfLevels() > 0) {
					return ret;
				}
			}
		}
		PW_ListLevels newListLevels = PW_ListLevels.LoadFile(leveltype);
		if (newListLevels == null) {
			if (ret != null) {
				ret.EraseListLevelsFiles();
			}
			newListLevels = PW_ListLevels.LoadFile(leveltype);
			if (newListLevels == null) {
				return new PW_ListLevels (leveltype);
			}
		}
		if (ret != null) {
			allListLevels.Remove (ret);
		}
		allListLevels.Add (newListLevels);
		return newListLevels;
	}

	public void Clear(LIST_LEVEL_TYPE levelType) {
		if (levelType == LIST_LEVEL_TYPE.ALL) {
			allListLevels.Clear();
		} else {
			int index = FindListLevelsIndex(levelType);
			if (index != -1) {
				allListLevels.RemoveAt(index);
			}
		}
	}
//porque pas de levelType en parametre de CleanMemory() ? puceque incrementer(levelType) ne fonctionne pas en c#
	public void CleanMemory() {
		foreach (PW_ListLevels listLevels in allListLevels) {
			if (listLevels == null) {
				continue;
			}
			for (int i = 0; i < listLevels.GetNumberOfLevels(); i++) {
				PW_Level currentLevel = listLevels.GetLevel(i);
				if (currentLevel == null) {
					continue;
				}
				if (currentLevel.IsLoaded()) {
					currentLevel.ClearData();
				}
			}
		}
	}
	
	public static Data instance = new Data();
	
	// List de pw_listlevels. C'est a dire des petites listes niveaux.
	private List<PW_ListLevels>	allListLevels;
	public GameObject player;
}
