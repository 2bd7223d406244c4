/*
 * Animates a LineRenderer that grows from one point to another. SetLine must be called first,
 * because it caches the renderer and puts both line ends and both marker objects on the start
 * point. Each Update then moves the far end toward the target over lineTime seconds.
 */
using UnityEngine;

public class LineController : MonoBehaviour {

	Vector2 linePos1;
	Vector2 linePos2;
	LineRenderer lr;
	float lineTime = 0.3f;
	float lineTimer;
	bool isExtend = true;

	public GameObject startPoint;
	public GameObject endPoint;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update(){
		if (isExtend) {
			this.lineTimer += Time.deltaTime;
			ExtendLine (this.lineTimer / this.lineTime);
		} 
	}

	void ExtendLine(float rate){
		Vector2 dif = this.linePos2 - this.linePos1;
		// rate is capped at 1 so the end never passes the target. At 0.15 s into a 0.3 s lineTime
		// the end sits halfway.
		if (rate >= 1) {
			rate = 1.0f;
			isExtend = true;
		}
		lr.SetPosition (1, this.linePos1 + (dif * rate));
		this.endPoint.transform.position = this.linePos1 + (dif * rate);
		// The end marker is turned -90 degrees when the line's two ends differ in x, and 0 degrees
		// when they share x.
		if (lr.GetPosition (0).x != lr.GetPosition (1).x) {
			endPoint.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, -90));
		} else {
			endPoint.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
		}
	}

	public void SetLine(Vector2 pos1, Vector2 pos2){
		this.linePos1 = pos1;
		this.linePos2 = pos2;
		this.lr = GetComponent<LineRenderer> ();
		this.lr.SetPosition (0, pos1);
		this.lr.SetPosition (1, pos1);

		this.startPoint.transform.position = pos1;
		this.endPoint.transform.position = pos1;
	}
}
