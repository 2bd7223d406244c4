/*
 * One grid cell that holds at most one piece. SetNumber links the cell and the piece both ways by
 * calling the piece's SetSquare, and by default reparents the piece to the cell's centre.
 */
using UnityEngine;

public class SquareController : MonoBehaviour {
	
	public int X;
	public int Y;

	protected NumberController numbercontroller;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// A piece marked MOVING is set back to NONE once its movingToSc flag is false.
		if (numbercontroller && numbercontroller.status == NumberController.NUMBER_STATUS.MOVING && !numbercontroller.movingToSc) {
			numbercontroller.status = NumberController.NUMBER_STATUS.NONE;
		}
	}

	public virtual void SetNumber(NumberController num, bool fromCreateAll = false, bool changePos = true){
		numbercontroller = num;
		if(num){
			num.SetSquare(this);
			if (changePos) {
				num.transform.SetParent (transform, false);
				num.transform.localPosition = Vector2.zero;
			} else {
				// With changePos false the piece is reparented but keeps its world position, so
				// NumberController's slide can carry it over from the old square.
				num.transform.SetParent (transform);
			}
		}
	}

	public NumberController GetNumberController(){
		return numbercontroller;
	}
}
