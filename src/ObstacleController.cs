/*
 * An obstacle piece. Damage lowers its value, and GameMaster removes it at zero or below. Values
 * of 99 or more show a separate sprite and ignore damage.
 */
using UnityEngine;

public class ObstacleController : NumberController {

	public Sprite notBreakSp;
	protected int obstacleBaseNum;
	protected SeController seC;

	void Awake(){
		seC = FindObjectOfType<SeController> ();
	}

	public override void SetNumber(int num){
		// The base value is recorded only on the first SetNumber, while number is still 0.
		// BreakObstacle later awards that value as points.
		if (number == 0) {
			this.obstacleBaseNum = num;
		}
		base.SetNumber (num);
		// At 99 or more, the normal sprite is swapped for notBreakSp and the number text is
		// blanked.
		if (num >= 99) {
			sr.sprite = notBreakSp;
			sr.color = new Color (255,255,0);
			this.numberText.text = string.Empty;
		}
	}

	public virtual void BreakObstacle(){
		gm.GetPoint (this.obstacleBaseNum);
		GetComponent <Animator>().SetTrigger("Break");
		seC.PlayBreakobstSe ();
	}

	public void Damage(int damage){
		if (this.number >= 99) {
			return;
		}
		SetNumber (number - damage);
		if (this.number <= 0) {
			gm.DestroyNumber (this, false);
		}
	}
}
