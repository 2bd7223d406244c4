/*
 * Picks the first scene at launch from PlayerPrefs. Without the Tutorial key it goes straight to
 * stage 0 of the Normal map. Otherwise it grants the first number design once and signs in the
 * local social user. It then resumes the saved scene, or opens the title when there is no save.
 * Saves are kept as a JSON SaveGroup under the Save key, and LoadData counts entries back from the
 * newest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// 一つ目のシーンからの初期化処理をまとめたクラス
/// </summary>
public class InitializeMaster : MonoBehaviour {

	static Action<bool> hb;

	void Awake() {
		// NOTE:ローカルにユーザーが未登録.

		if (!PlayerPrefs.HasKey ("Tutorial")) {
			SceneManager.LoadScene("stageMain");
            // The static stage fields are written after LoadScene is requested; the scene itself
            // loads later in the frame, so it sees these values when it starts.
            MapStageController.selectedStageNo = 0;
            MapStageController.mapId = "Normal";
            return;
		}
		if (!PlayerPrefs.HasKey ("NumberDesign")) {
			ItemMaster im = FindObjectOfType<ItemMaster> ();
			Item design = im.GetItemList (Item.ITEM_TYPE.NUMBER_DESIGN) [0];
			im.inventory.IncreaseItem (design, 1);
			PlayerPrefs.SetInt ("NumberDesign", design.id);
		}
		Social.localUser.Authenticate((bool success) => {
			Debug.Log("Auth Success: " + success);
		});

		if (PlayerPrefs.HasKey ("Save")) {
			Save save = LoadData ();
			SceneManager.LoadScene (save.sceneName);
			GameMaster.colCount = save.colCount;
            if (save.sceneName == "stageMain") {
                MapStageController.selectedStageNo = save.selectedStageNo;
                MapStageController.mapId = save.selectedMapId;
            }

		} else {
			SceneManager.LoadScene ("title");
		}
	}

	protected Save LoadData(){
		return LoadData (0);
	}

	protected Save LoadData(int preCount){
		SaveGroup saveGrp = this.LoadGroupData ();
		// preCount counts back from the newest save and is clamped to the oldest one. With 3
		// saves, preCount 5 becomes 2, which returns index 0.
		if (saveGrp != null && saveGrp.saves.Count != 0 && preCount >= saveGrp.saves.Count) {
			preCount = saveGrp.saves.Count - 1;
		}
		return saveGrp.saves [saveGrp.saves.Count - 1 - preCount];
	}

	protected virtual SaveGroup LoadGroupData(){
		SaveGroup saveGrp = null;
		string json = PlayerPrefs.GetString ("Save", string.Empty);
		if (json != string.Empty) {
			saveGrp = JsonUtility.FromJson<SaveGroup> (json);
		}
		return saveGrp;
	}

	protected void ChangeFPS (int fps){
		// Setting vSyncCount to 0 is needed for targetFrameRate to take effect, because Unity
		// ignores targetFrameRate while vsync is on.
		Application.targetFrameRate = fps;
		QualitySettings.vSyncCount = 0;
	}
}
