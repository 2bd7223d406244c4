/*
 * Adjusts the cameras for each scene, handles the Android back key and triggers interstitials when
 * the app resumes. On tall screens it widens the orthographic view of every camera. The back key
 * runs escapeEvent if one is set. Otherwise it quits in scene 0, asks for confirmation through
 * RefreshController before loading scene 0, or loads scene 0 directly. The static insteOK flag is
 * shared with GoogleMobileAdManager, which clears it whenever it shows an ad.
 */
using UnityEngine;

public class MainController : MonoBehaviour {

    public static bool insteOK = true;
    public static int showCount = 0;
    public delegate void EscapeEvent();
    public EscapeEvent escapeEvent;
    public RefreshController rc;
    private bool isEscape = false;

    void Awake()
    {
        // On a 1080x2160 screen the aspect is 2.0, so each orthographic size is multiplied by 2.0
        // / 1.778, about 1.125. An exact 16:9 screen gives a factor of 1, and less tall screens
        // are not changed.
        float aspect = (float)Screen.height / Screen.width;
        if (aspect >= (16f / 9f))
        {
            Camera[] arC = FindObjectsOfType<Camera>();
            foreach (Camera c in arC)
            {
                c.orthographicSize = c.orthographicSize * (aspect / (16f / 9f));
            }
        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                // isEscape makes a held key act only once; it resets when the key is released.
                if (!isEscape)
                {
                    isEscape = true;
                    if (escapeEvent == null)
                    {
                        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0)
                        {
                            Application.Quit();
                        }
                        else if (rc)
                        {
                            // The panel's accept action is pointed at LoadTitle before the panel
                            // is activated.
                            rc.refreshEvent = new RefreshController.RefreshEvent(LoadTitle);
                            rc.gameObject.SetActive(true);
                        }
                        else
                        {
                            this.LoadTitle();
                        }
                    }
                    else
                    {
                        escapeEvent();
                    }
                }
            }
            else
            {
                isEscape = false;
            }

        }
    }

    private void LoadTitle()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (insteOK)
            {
                // The first resume with insteOK set only increments showCount. Every later one
                // calls ShowInterstitial, which applies its own frequency cap.
                if (showCount == 0)
                {
                    showCount++;
                }
                else
                {
                    GoogleMobileAdManager.ShowInterstitial();
                }
            }
            else
            {
                // A resume after an ad only restores insteOK, so no interstitial is triggered
                // right after that ad.
                insteOK = true;
            }
        }
    }
}
