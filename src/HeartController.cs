/*
 * Shows remaining life as a row of heart images. Start caches each heart object's Image, and
 * SetHeart starts a coroutine that waits one frame and then sets the sprite of every heart.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HeartController : MonoBehaviour {

	public Sprite[] heartSprites;
	public GameObject[] heartObjs;

	Image[] heartLists;

	// Use this for initialization
	void Start () {
		heartLists = new Image[heartObjs.Length];
		for (int i = 0; i < heartObjs.Length; i++) {
			heartLists [i] = heartObjs [i].GetComponent<Image>();
		}
	}

	public void SetHeart(int life){
		StartCoroutine ("SetHP", life);
	}

	IEnumerator SetHP(int life){
		yield return null;
		for(int i = 0; i < heartLists.Length; i++){
			// Hearts below the life count get sprite 0 and the rest get sprite 1. With life 2 and
			// four hearts, indices 0 and 1 get sprite 0 and indices 2 and 3 get sprite 1.
			if (life <= i) {
				heartLists [i].sprite = heartSprites [1];
			} else {
				heartLists [i].sprite = heartSprites [0];
			}
		}
	}
}
