/*
 * Moves on to the next stage of the current map. It hides itself on the map's last stage;
 * otherwise it deletes the "Save" key, increments selectedStageNo and loads "stageMain" with a
 * delayed scene activation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NextStage : MonoBehaviour
{
    void Start()
    {
		// With stageLength 10, stage numbers 9 and above hide the object.
		if(MapStageController.selectedStageNo >= MapStageController.stageLength - 1)
		{
			//Mapクリア後のステージ進行を抑止する
			gameObject.SetActive(false);
		}
    }

    public void Load()
    {
        StartLoading();
    }

    void StartLoading()
    {
        if (PlayerPrefs.HasKey("Save"))
        {
            PlayerPrefs.DeleteKey("Save");
        }
        MapStageController.selectedStageNo++;

		StartCoroutine(Loading());
    }

	IEnumerator Loading()
	{
		var async = SceneManager.LoadSceneAsync("stageMain");

		var loading = Instantiate(Resources.Load<GameObject>("LoadingCanvas"));

		async.allowSceneActivation = false;

		yield return new WaitForSeconds(0.5f);

		async.allowSceneActivation = true;
		yield return async;
	}

}
