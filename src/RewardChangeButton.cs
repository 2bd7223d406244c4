/*
 * A reward button tied to one reserve square. The add variant shows only when the square has no
 * group, and the other variant only when it has one. Pressing it plays a video; on reward,
 * GameMaster creates a group on the square and saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardChangeButton : MonoBehaviour {

	public ReserveSquareController sc;
	GameMaster gm;
	MovieRewardController mrc;
	Button btn;
	Image img;
	public bool addButton;
	NumberController number;

	// Use this for initialization
	void Start () {
		gm = FindObjectOfType<GameMaster> ();
		mrc = FindObjectOfType<MovieRewardController> ();
		btn = GetComponent<Button> ();
		img = GetComponent<Image> ();
		CheckDisp ();
	}
	
	// Update is called once per frame
	void Update () {
		// number caches the last piece seen, so CheckDisp runs only when the square's piece
		// changes.
		if (sc.GetNumberController () != number) {
			CheckDisp ();
			number = sc.GetNumberController ();
		}
		// Clicks are disabled while any turn is running.
		if (gm.turnStatus != GameMaster.TURN_STATUS.NONE) {
			if (btn.interactable) {
				btn.interactable = false;
			}
		} else {
			if (!btn.interactable) {
				btn.interactable = true;
			}
		}
	}

	void CheckDisp(){
		if (sc.GetNumberGroup ()) {
			if (addButton) {
				if (btn.enabled) {
					Enabled (false);
				}
			}else{
				if (!btn.enabled) {
					Enabled (true);
				}
			}
		}else{
			if (addButton) {
				if (!btn.enabled) {
					Enabled (true);
				}
			}else{
				if (btn.enabled) {
					Enabled (false);
				}
			}

		}
	}

	public void PlayMovie(){
		mrc.rewardExecute = AddNumber;
		mrc.PlayMovie ();
	}

	void AddNumber(){
		gm.CreateNumberGroup (sc);
		gm.SaveData (true);
		Enabled (false);
	}

	/// <summary>
	/// A hidden button is disabled and gray with alpha 0; passing disp as true leaves it visibly
	/// gray instead.
	/// </summary>
	void Enabled(bool b, bool disp = false){
		btn.enabled = b;
		if (b) {
			img.color = Color.white;
		} else {
			Color col = Color.gray;
			if (!disp) {
				col.a = 0;
			}
			img.color = col;
		}
	}
}
