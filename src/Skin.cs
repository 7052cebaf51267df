using System;
using UnityEngine;

public enum SKIN_MODE {
	INVALID,
	OBJECT,
	MATERIAL,
	TEXTURES,
	COLORS,
	SHADER
}

// The purpose of this file is to handle customisation of player and chat
// A skin corresponds to a part of the drawing of chat ou player
// There are as many skin as "chat part".
// Each skin has different sets (prefered, son, angle, bad 1, bad 2,...)

[System.Serializable]
public class SkinSet {
	public Sprite				sprite_menu = null;

	// There is one asset for each kind of "skin" that there are several "variation" of
	// Exemple : The head of character, there is 2 variations
	// Skin.head should have 2 sets
	// Skin.head.sets[0] = head01
	// Skin.head.sets[1] = head02

	// All these "skin" are generated in the global prefab chat or player
	// When a skin value is selected, it activates its skin asset
	// All other skin assets are deactivate
	public GameObject			gameObjectToActive = null;
	public Texture2D			texture_choice = null;

	// Price : i didn't use a constructor to initialize the price
	// because this class is instanciate in editor
	// Actually there is no easy way to have a constructor that initialize public value
	[SerializeField]
	private int					price = 0;

	public int GetPrice() {
		if (price > 0) {
			return Prices.Inflation(price);
		}
		return Prices.Inflation(20);
	}
}

[System.Serializable]
public class Skin {
	/* MESH
	 * each kind of skin is a sub asset in the player/chat prefab mesh
	 * and each player group as at least one set
	 * when user change a skin value, we just active skin set asset
	 * and disable olders
	 * */
	private bool		debug = false;

	[SerializeField]
	private string		name = null;
	public SKIN_MODE	mode = SKIN_MODE.INVALID;
	public				SkinSet[] sets = null;

	// Material / textures.
	// There is two material per player : Chat and Bravo
	public Material material = null;
	public string	textureName = null;

	// Same as skinset, no build constructor in editor
	private PLAYER_TYPE playerType = PLAYER_TYPE.INVALID;

	// an array of 4 to handle shader brain in editor
	[HideInInspector]
	public Vector4 vector4_skin = Vector4.zero;

	public Skin (PLAYER_TYPE playerType) {
		this.playerType = playerType;
	}

	public bool IsMode(SKIN_MODE mode) {
		return (this.mode == mode);
	}

	public SkinSet GetSet(int setIndex) {
		if (setIndex < 0 || setIndex >= sets.Length) {
			Debug.LogError("set Index out of range " + setIndex);
			return null;
		}
		return sets[setIndex];
	}

	public string GetName() {
		return name;
	}

	public void SetPlayerType(PLAYER_TYPE playerType) {
		this.playerType = playerType;
	}

	public PLAYER_TYPE GetPlayerType() {
		return playerType;
	}

	public string GetUnlockName(int setIndex = -1) {
		string strSetIndex = (setIndex == -1) ? string.Empty : setIndex.ToString();
		return "SK_" + playerType.ToString() + name + strSetIndex; 
	}

	public void Apply(int skinValue) {
		if (IsMode (SKIN_MODE.OBJECT)) {
			for (int i = 0; i < sets.Length; i++) {
				GameObject obj = sets [i].gameObjectToActive;
				if (obj != null) {
					if (debug) {
						Debug.Log("Object " + obj.name + " founded => " + (skinValue == i));
					}
					obj.SetActive (skinValue == i);
				}
			}
		} else if (IsMode (SKIN_MODE.TEXTURES)) {
			if (sets != null && skinValue < sets.Length && skinValue >= 0) {
				if (playerType == PLAYER_TYPE.GARCON || playerType == PLAYER_TYPE.CHAT) {
					vector4_skin = material.GetColor("_Skin");
					switch (name) {
					case "X":
						vector4_skin.x = skinValue;
						break;
					case "Y":
						vector4_skin.y = skinValue;
						break;
					case "Z":
						vector4_skin.z = skinValue;
						break;
					case "BX":
						vector4_skin.x = (skinValue == 0) ? 7 : skinValue;
						break;
					case "BY":
						vector4_skin.y = (skinValue == 0) ? 7 : skinValue;
						break;
					case "BZ":
						vector4_skin.z = (skinValue == 0) ? 7 : skinValue;
						break;
					default:
						break;
					}
					material.SetColor("_Skin", vector4_skin);
				} else {
					if (material != null)
						material.SetTexture (textureName, sets [skinValue].texture_choice);
				}
			} else {
				if (skinValue >= 0) {
					Debug.LogError("Skin tex out of range " + name + " -> " + skinValue);
				}
			}
		}
	}

	// On reset au debut d'un UNLOCK, il faut que le flow relock cette skin set
	public void Reset() {
		if (sets == null) {
			return ;
		}
		for (int i = 0; i < sets.Length; i++) {
			GameFlowService.instance.Relock(this, i);
		}
		Game.instance.gameData.SetSkinValue(this, 0);
	}
}
