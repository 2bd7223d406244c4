/*
 * The draggable group of one to three pieces waiting to be placed. Update turns mouse input into
 * one of two gestures: a tap rotates the group 90 degrees clockwise, and a drag starts after a 0.5
 * s hold or a 0.1 unit move. While dragging, every piece checks the square under it, and the frame
 * highlights show only if all pieces can land. On release the group either drops each piece onto
 * its square and destroys itself, or snaps back to its slot. AddNumber lays the pieces out inside
 * the rotating group transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumberGroupController : MonoBehaviour {
	float pickupOffset;
	protected GameMaster gm;
	bool droppable = false;
	List<NumberController> numbers = new List<NumberController>();
	public Transform group;

	float dragStartTime = 0.5f;
	float tapTimer;
	Vector2 tapStartPos;
	bool isPicked;

	public bool IsDraggable {
		get;
		set;
	}

	public int X {
		get;
		set;
	}

	bool IsGrasping {
		get;
		set;
	}

	// Use this for initialization
	void Start () {
		IsDraggable = true;
	}
	
	// Update is called once per frame
	void Update () {
		// When play is stopped or dragging is off, input is ignored. If the game finishes
		// mid-drag, the held group is put back and its scale and sorting are restored.
		if (!gm.isPlaying || !IsDraggable) {
			if (gm.isFinished && IsGrasping && isPicked) {
				this.DropOff ();
				transform.localPosition = Vector2.zero;
			}
			return;
		}
		if (Input.GetMouseButtonDown (0)) {
			Vector3 pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			Collider2D col = Physics2D.OverlapPoint (pos);
			// Only a press that hits this group's own collider begins grasping.
			if (col && col.gameObject == gameObject) {
				IsGrasping = true;
				tapTimer = 0;
				tapStartPos = pos;
			}
		} else if (Input.GetMouseButton (0)) {
			if (IsGrasping) {
				tapTimer += Time.deltaTime;
				Vector2 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				// A hold longer than dragStartTime, or a move of at least 0.1 world units, turns
				// the press into a drag. isPicked makes PickUp run only once per drag.
				if (tapTimer > this.dragStartTime || (mousePos - tapStartPos).magnitude >= 0.1f) {
					if (!isPicked) {
						PickUp ();
						isPicked = true;
					}
					Drag (mousePos);
				}
			}
		}else if(Input.GetMouseButtonUp(0) && IsGrasping){
			if (isPicked) {
				// The pieces are placed only if the last Drag found an empty square for all of
				// them and no turn is in progress; otherwise the group returns to local zero.
				if (droppable && gm.turnStatus == GameMaster.TURN_STATUS.NONE) {
					foreach (NumberController number in numbers) {
						number.DropOffOnSc ();
					}
					Destroy (gameObject);
				} else {
					transform.localPosition = Vector2.zero;
				}
				// DropOff still runs after Destroy, because Unity destroys the object at the end
				// of the frame.
				DropOff ();
				isPicked = false;
			} else {
				// A release without a pick-up counts as a tap.
				Rotate ();
				gm.PlayRotateSe ();
				IsGrasping = false;
			}
			droppable = false;
		}
	}

	void Rotate(){
		group.Rotate (new Vector3(0, 0, -90));
	}

	void Drag(Vector2 pos){
		pos.y += this.pickupOffset;
		transform.position = pos;
		this.droppable = true;
		// droppable is true only if every piece has an empty square under it, and a single failure
		// hides every frame.
		foreach (NumberController n in numbers) {
			if (!n.GetDropPoint ()) {
				this.droppable = false;
				break;
			}
		}
		foreach (NumberController n in numbers) {
			n.SetFrameObj (this.droppable);
		}
	}

	public void PickUp(){
		Vector2 scale = transform.localScale;
		// PickUp scales by 1.5 and DropOff divides by 1.5, so the two must alternate to keep the
		// original size.
		scale *= 1.5f;
		transform.localScale = scale;
		GetComponent <BoxCollider2D>().enabled = false;
		foreach (NumberController n in numbers) {
			n.PickUp ();
		}
	}

	public void DropOff(){
		Vector2 scale = transform.localScale;
		scale /= 1.5f;
		transform.localScale = scale;
		GetComponent<BoxCollider2D>().enabled = true;
		foreach (NumberController n in numbers) {
			n.DropOff ();
			n.SetFrameObj (false);
		}
		IsGrasping = false;
	}

	public void AddNumber(NumberController nc, bool verticle){
		if (!gm) {
			gm = FindObjectOfType<GameMaster> ();
		}
		// Pieces are parented to group, the child that is rotated, so a rotation turns the whole
		// layout while the outer transform handles dragging and scale.
		nc.transform.SetParent (group.transform, false);
		numbers.Add (nc);
		if (numbers.Count == 3) {
			// Three pieces form an L at the upper right, upper left and lower right. With
			// numberDistance 1 and scale 1, each offset is 1/2.1 ≈ 0.48, so neighbouring pieces
			// sit about 0.95 apart.
			numbers [0].transform.localPosition = new Vector2 (gm.numberDistance / transform.lossyScale.x / 2.1f, gm.numberDistance / transform.lossyScale.y / 2.1f);
			numbers [1].transform.localPosition = new Vector2 (-gm.numberDistance / transform.lossyScale.x / 2.1f, gm.numberDistance / transform.lossyScale.y / 2.1f);
			numbers [2].transform.localPosition = new Vector2 (gm.numberDistance / transform.lossyScale.x / 2.1f, -gm.numberDistance / transform.lossyScale.y / 2.1f);
			// When verticle is set, the finished layout is turned 90 degrees clockwise once.
			if (verticle) {
				Rotate ();
			}
		} else if (numbers.Count == 2) {
			numbers [0].transform.localPosition = new Vector2 (gm.numberDistance / transform.lossyScale.x / 2.1f, 0);
			numbers [1].transform.localPosition = new Vector2 (-gm.numberDistance / transform.lossyScale.x / 2.1f, 0);
			if (verticle) {
				Rotate ();
			}
		} else {
			numbers [0].transform.localPosition = new Vector2 (0, 0);
		}
	}

	public List<NumberController> GetNumbers(){
		return numbers;
	}

	public float GetRotate(){
		return group.transform.localEulerAngles.z;
	}

	public void SetRotate(float z){
		group.transform.localEulerAngles = new Vector3 (0, 0, z);
	}
}
