/*
 * Keeps one background-music object alive across scene loads. On startup it applies the saved
 * volume to the global AudioListener and starts its AudioSource. Copies created by later scene
 * loads destroy themselves in Awake.
 */
using UnityEngine;

public class BgmController : MonoBehaviour {

    private static bool isInstance = false;
    private AudioSource audioS;

    void Awake()
    {
        if (!isInstance)
        {
            DontDestroyOnLoad(this.gameObject);
            isInstance = true;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }
        
        // On first run a default of 1 (full volume) is saved, so the GetFloat below always reads a
        // stored value.
        if (!PlayerPrefs.HasKey("BgmVolume"))
        {
            PlayerPrefs.SetFloat("BgmVolume", 1f);
        }
        AudioListener.volume = PlayerPrefs.GetFloat("BgmVolume");
    }

    // Use this for initialization
    void Start () {
        audioS = this.GetComponent<AudioSource>();
        playMusic();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void stopMusic()
    {
        audioS.Stop();

    }

    public void playMusic()
    {
        // The check keeps a repeated call from restarting the track.
        if (!audioS.isPlaying)
        {
            audioS.Play();
        }
    }
}
