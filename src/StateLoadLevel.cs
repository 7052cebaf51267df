/*
 * Loads a level and builds its meshes before play. Init accepts either a PlayScenario or a bare
 * PW_Level, which it wraps with the previous state as origin. It then starts data loading, or
 * returns to the main menu when an already loaded level has no shapes. FixedUpdate steps through
 * clearing root objects, requesting GenerateMeshes and waiting for IsMeshesLoaded, then switches
 * to StatePlayLevel with the scenario.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StateLoadLevel : StateProcess
{
	private bool debug=false;
	public RawImage downloadImageLevel;
	public Text downloadText;
	public Text textLevelTitle;
	public Transform loadingIcon;

	private bool generateMeshesRequest;
	private bool generateMeshesRequestDone;

	private PW_Level level;
	private StatePlayLevel.PlayScenario playScenario;

	public override void Init () {
		playScenario = extra as StatePlayLevel.PlayScenario;
		if (playScenario == null) {
			playScenario = new StatePlayLevel.PlayScenario();
			playScenario.level = extra as PW_Level;
			playScenario.fromProcess = previousState;
		}

		level = playScenario.level;
		if (level==null) {
			Debug.LogError("Level.Generate: Null level extra");
			return;
		}

		if (!level.IsLoaded()) {
			level.LoadData();
		} else {
			int nShapes=0;
			foreach (PW_Page page in level.pages) {
				if (page.pageData!=null) {
					nShapes+=page.pageData.shapes.Count;
				}
			}
			// A loaded level with no shapes has its local file erased before leaving.
			if (nShapes==0) {
				level.EraseLocalFile();
				Process.SetState(typeof(StateMainMenu));
				return;
			}
		}
		downloadImageLevel.texture = level.thumb;

		downloadText.text = "0%";

		generateMeshesRequest = false;
		generateMeshesRequestDone = false;

		textLevelTitle.text = level.name;
	}


	public void FixedUpdate () {
		downloadText.text = level.progress.ToString ("0%");

		if (level.progress >= 1f && !generateMeshesRequest) {
			if(debug)
				Debug.Log("generateMeshesRequest");
			GameObject go;
			int i=0;
			// Destroys root objects named "0", "1" and so on, stopping at the first missing name.
			// If "/2" is absent, "/3" is left alone.
			while( (go = GameObject.Find("/"+i))!=null) {
				Destroy(go);
				i++;
			}
			generateMeshesRequest = true;
		} else if (generateMeshesRequest && !generateMeshesRequestDone) {
			if(debug)
				Debug.Log("generateMeshesRequestDone");
			generateMeshesRequestDone = true;
			// Runs one fixed step after the cleanup, so meshes are generated once the Destroy
			// calls have taken effect.
			level.GenerateMeshes(COLLISION_TYPE.COL_2D_POLYGON);
		} else if (generateMeshesRequestDone && level.IsMeshesLoaded()){
			if(debug)
				Debug.Log("generateMeshesRequestDone");
			Process.SetState(typeof(StatePlayLevel), playScenario);
		} else {
			loadingIcon.Rotate(Vector3.forward, 2f);
		}
	}

	public void Update () {
		if (Input.GetButtonDown ("Cancel")) {
			OnClickClose ();
		}
	}

	public override void Exit () {
	}

	/// <summary>
	/// Unrated levels go back to StateUnratedLevel with the flag false. Local levels go to the
	/// local list, and all others to the detail screen.
	/// </summary>
	public void OnClickClose () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		if (level.type==LIST_LEVEL_TYPE.LOCAL) {
			Process.SetState(typeof(StateListLevelsLocal));
		} else if (level.type==LIST_LEVEL_TYPE.UNRATED) {
			Process.SetState(typeof(StateUnratedLevel), level, false);
		} else {
			Process.SetState(typeof(StateDetailLevel), level);
		}
	}
}
