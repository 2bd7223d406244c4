/*
 * A button that exists only in mode 0. It plays a reward video and, when the reward is granted,
 * steps the game back one turn. It is clickable only while GameMaster reports more than one save.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardBackButton : MonoBehaviour {

	GameMaster gm;
	MovieRewardController mrc;
	Button btn;

	// Use this for initialization
	void Start () {
		gm = FindObjectOfType<GameMaster> ();
		mrc = FindObjectOfType<MovieRewardController> ();
		btn = GetComponent<Button> ();

		if (GameMaster.mode != 0) {
			gameObject.SetActive (false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (gm.GetSaveCount () > 1) {
			if (!btn.interactable) {
				btn.interactable = true;
			}
		} else {
			if (btn.interactable) {
				btn.interactable = false;
			}
		}
	}

	public void PlayMovie(){
		// The reward callback is set before the video starts, so the controller knows to run
		// TurnBack.
		mrc.rewardExecute = TurnBack;
		mrc.PlayMovie ();
	}

	void TurnBack(){
		gm.TurnsBack (1);
	}
}
