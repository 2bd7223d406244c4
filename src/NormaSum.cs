/*
 * Hooks that ask the GameMaster to show the next norma and play the next-number sound.
 */
using UnityEngine;

public class NormaSum : MonoBehaviour {

	public AudioSource audioS;
	public AudioClip nextNumSe;

	public void SetNextSum() {
		FindObjectOfType<GameMaster>().DispNorma();
	}

	public void PlayNextNumSe(){
		audioS.PlayOneShot (nextNumSe);
	}
}
