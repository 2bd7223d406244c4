using UnityEngine;

public class ReserveSquareController : SquareController {

	NumberGroupController numberGrp;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Passes the slot's column to the group so a save records which reserve slot it sits in.
	/// </summary>
	public void SetNumberGroup(NumberGroupController grp){
		this.numberGrp = grp;
		grp.X = X;
	}

	public NumberGroupController GetNumberGroup(){
		return numberGrp;
	}
}
