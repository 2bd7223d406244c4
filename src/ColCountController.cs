/*
 * Puts the saved "ColCount" choice (default 1) into the Dropdown on start. Each Change call after
 * the first plays the AudioSource clip.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColCountController : MonoBehaviour {

    private int count;

    void Start()
    {
        GetComponent<Dropdown>().value = PlayerPrefs.GetInt("ColCount",1);
    }

	void Update () {
	
	}

    public void Change()
    {
        if (count >= 1)
        {
            GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
        }
        count++;
    }
}
