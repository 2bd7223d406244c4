/*
 * One piece on the board. It holds its value, type and grid coordinates, draws its sprite, and
 * slides between squares. SquareController.SetNumber calls SetSquare, which records the new square
 * in sc while preSc keeps the old one; Update then lerps the position from preSc to sc over
 * moveSpeed seconds. While the piece is dragged in a group, GetDropPoint checks the square under
 * it and moves the frame highlight there. DropOffOnSc places the piece, registers it with
 * GameMaster, and for a user drop may start a turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class NumberController : MonoBehaviour {
	public TextMeshPro numberText;
	Sprite[] sprites;

	protected int number;
	SquareController sc;
	SquareController preSc;
	protected SpriteRenderer sr;
	public GameObject frameObj;
	protected GameMaster gm;
	public int X {
		get;
		set;
	}
	public int Y{
		get;
		set;
	}
	protected bool isTarget;
	bool onScTrigger;
	public GameObject targetIcon;
	public bool IsSum {
		get;
		set;
	}

	float moveTimer;

	public NUMBER_STATUS status;
	public enum NUMBER_STATUS{
		NONE,
		MOVING,
		CHANGING,
	}

	public bool movingToSc;
	List<SquareController> movePathScs = new List<SquareController> ();
	float moveSpeed = 0.3f;

	public NUMBER_TYPE Type {
		get;
		set;
	}

	public enum NUMBER_TYPE{
		NUMBER,
		OBSTACLE,
		DYNAMITE,
	}

	public bool CheckedXInAllCheck {
		get;
		set;
	}

	public bool CheckedYInAllCheck {
		get;
		set;
	}

	SeController SeC;

	// Use this for initialization
	void Start () {
		if (frameObj) {
			frameObj.SetActive (false);
		}
		gm = FindObjectOfType<GameMaster> ();
		SeC = FindObjectOfType<SeController> ();
		numberText.GetComponent<MeshRenderer> ().sortingOrder = 2;
		numberText.GetComponent<MeshRenderer> ().sortingLayerName = "Number";
	}

	// Update is called once per frame
	void Update () {
		// A slide runs only when both squares exist, they differ, and the previous square has a
		// non-negative Y.
		if (sc && preSc && preSc.Y >= 0 && sc != preSc) {
			this.moveTimer += Time.deltaTime;
			// The timer is clamped to moveSpeed so the lerp lands exactly on sc. The exact
			// equality check below then makes sc the new start square and resets the timer.
			if (this.moveTimer >= this.moveSpeed) {
				this.moveTimer = this.moveSpeed;
				this.movingToSc = false;
			}
			transform.position = Vector2.Lerp (preSc.transform.position, sc.transform.position, this.moveTimer / this.moveSpeed);
			if (this.moveTimer == this.moveSpeed) {
				this.preSc = sc;
				this.moveTimer = 0.0f;
			}
		}
	}

	public void DropOffOnSc(){
		// Takes the first Square collider under the piece that holds no number and places the
		// piece there; occupied squares are passed over.
		Collider2D[] cols = Physics2D.OverlapPointAll (this.transform.position);
		foreach (Collider2D col in cols) {
			if (col && col.tag == "Square" && !col.GetComponent<SquareController> ().GetNumberController ()) {
				SquareController dropSc = col.GetComponent<SquareController> ();
				DropOffOnSc (dropSc);
				break;
			}
		}
	}

	public bool GetDropPoint(){
		bool drop = false;
		Collider2D[] cols = Physics2D.OverlapPointAll (this.transform.position);
		// Unlike DropOffOnSc(), this loop stops at the first Square whether it is empty or not. If
		// an occupied square comes first in the results, the method returns false.
		foreach (Collider2D col in cols) {
			if (col && col.tag == "Square" && !col.GetComponent<SquareController> ().GetNumberController ()) {
				// The frame is reparented only when it is hidden or sits under a different square.
				// This lets it follow the pointer from square to square without being reset every
				// frame.
				if (!frameObj.activeSelf || frameObj.transform.parent != col.transform) {
					frameObj.transform.SetParent (col.transform, false);
					frameObj.transform.localPosition = Vector2.zero;
				}
				drop = true;
				break;
			}else if(col && col.tag == "Square" && col.GetComponent <SquareController>().GetNumberController ())
				break;
		}
		return drop;
	}

	public void SetFrameObj(bool enabled){
		frameObj.SetActive (enabled);
	}

	public void PickUp(){
		Color color = sr.color;
		color.a = 0.8f;
		sr.color = color;
		// Sorting orders are multiplied by 10 here and divided by 10 in DropOff, so the two calls
		// must be paired. An order of 2 becomes 20 while held and returns to 2.
		sr.sortingOrder = sr.sortingOrder * 10;
		numberText.GetComponent<MeshRenderer> ().sortingOrder = numberText.GetComponent<MeshRenderer> ().sortingOrder * 10;
	}

	public void DropOff(){
		Color color = sr.color;
		color.a = 1f;
		sr.color = color;
		sr.sortingOrder = sr.sortingOrder / 10;
		numberText.GetComponent<MeshRenderer> ().sortingOrder = numberText.GetComponent<MeshRenderer> ().sortingOrder / 10;
	}

	public void DropOffOnSc(SquareController onSc, bool userDrop = true){
		// Only a user drop starts a turn and plays the put sound. A drop from code passes
		// !userDrop to the square as its fromCreateAll flag.
		if (userDrop) {
			StartCoroutine (this.TurnStart ());
			SeC.PlayPutSe ();
		}
		// The old square is cleared before the new one is set, so no square keeps a reference to
		// this piece.
		if (sc) {
			sc.SetNumber (null);
		}
		GetComponent <BoxCollider2D>().enabled = false;
		GetComponent <Animator>().SetTrigger("DropOff");
		onSc.SetNumber (this, !userDrop);
		if (gm) {
			gm.AddNumber (this,userDrop);
		} else {
			gm = FindObjectOfType<GameMaster> ();
			gm.AddNumber (this,userDrop);
		}
		transform.localScale = Vector2.one;
		// The frame highlight, which GetDropPoint may have parented to a square, is destroyed
		// along with the drop.
		Destroy (this.frameObj);
	}

	IEnumerator TurnStart(){
		// Waits one frame and leaves if a turn has already begun. Otherwise it waits 0.4 s and
		// sets START only if the status is still NONE, so several pieces dropped together start a
		// single turn.
		yield return null;
		if(gm & gm.turnStatus != GameMaster.TURN_STATUS.NONE){
			yield break;
		}
		yield return new WaitForSeconds (0.4f); 
		if (gm && gm.turnStatus == GameMaster.TURN_STATUS.NONE) {
			gm.turnStatus = GameMaster.TURN_STATUS.START;
		}
	}

	public virtual void SetNumber(int num){
		this.number = num;
		numberText.enabled = false;

		// The renderer and the number sprites are fetched on the first call. For the NUMBER type
		// the value indexes the sprite array, so num must lie within its length.
		if (!sr) {
			sr = GetComponent<SpriteRenderer> ();
			if (Type == NUMBER_TYPE.NUMBER) {
				if (this.sprites == null || this.sprites.Length == 0) {
					this.sprites = FindObjectOfType<NumberDesignMaster> ().GetNumberSprites ();
				}
			}
		}
		if (this.Type == NUMBER_TYPE.NUMBER) {
			sr.sprite = sprites [this.number];
		}
	}

	public void SetSquare(SquareController s){
		sc = s;
		if (s) {
			X = sc.X;
			Y = sc.Y;
		}
		// preSc is the square the slide starts from. If the previous square has a non-negative Y,
		// the piece is snapped onto it so the Update slide begins there. If that Y is negative,
		// preSc becomes the new square and the piece does not slide.
		if (!this.preSc) {
			this.preSc = sc;
		}else if(preSc.Y >= 0){
			transform.position = this.preSc.transform.position;
		}else{
			this.preSc = sc;
		}
	} 

	public SquareController GetSquare(){
		return sc;
	}

	public int GetNumber(){
		return number;
	}

	public void SetTarget(bool isTarget){
		this.isTarget = isTarget;

		if (!targetIcon) {
			return;
		}
		if (isTarget) {
			targetIcon.SetActive (true);
		} else {
			targetIcon.SetActive (false);
		}
	}

	public bool GetTarget(){
		return this.isTarget;
	}

	public void SetMovePath(SquareController ssc){
		this.movePathScs.Add (ssc);
	}

	public void ClearMovePath(){
		this.movePathScs.Clear ();
	}

	public bool HasMovePath(){
		return this.movePathScs.Count > 0;
	}

	public bool CheckPath(SquareController sc){
		// Returns true when sc is not yet in the move path. The Find result is tested with Unity's
		// object truthiness, so a null match counts as absent.
		return (!movePathScs.Find (delegate(SquareController c) {
			return c == sc;
		}));
	}
}
