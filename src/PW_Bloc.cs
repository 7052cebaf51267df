/*
 * Describes a block with a position and a type. Its object is created from the prefab in
 * Game.instance.blocList at the type's enum index and parented under the page's object when one
 * exists.
 */
using System;
using UnityEngine;

[Serializable]
public class PW_Bloc {
	public enum TYPE {
		CRATE,
		KILL,
		COUNT
	}

	public Vector2Serializer position;
	[NonSerialized]
	public GameObject gameObject;

	private PW_Bloc.TYPE type;

	public PW_Bloc(PW_Bloc.TYPE _type) {
		type = _type;
	}

	public bool GenerateMesh(PW_Page page) {
		UnityEngine.Object objectToCreate = Game.instance.blocList [(int)type];
		// Z is zero; the block still returns true when the page is missing.
		gameObject = UnityEngine.Object.Instantiate (objectToCreate, new Vector3 (position.x, position.y), Quaternion.identity) as GameObject;
		if (page != null && page.gameObject != null) {
			gameObject.transform.SetParent (page.gameObject.transform);
		} else {
			Debug.LogError ("page == null");
			if (page != null && page.gameObject == null) {
				Debug.LogError ("age.gameObject == null");
			}
		}
		return true;
	}	
}
