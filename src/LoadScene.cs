/*
 * Loads the scene named in sceneName asynchronously behind a loading canvas, with activation held
 * back for half a second. For the "map" scene, Load first deletes the "Save" preference and shows
 * an interstitial ad.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour
{
    public string sceneName;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Load()
    {
        if(sceneName == "map") {
            if(PlayerPrefs.HasKey("Save")) {
                PlayerPrefs.DeleteKey("Save");
            }
            GoogleMobileAdManager.ShowInterstitial();
            
        } 
        StartLoading();
        
        
    }

    private void StartLoading()
    {
        
        StartCoroutine (Loading());
    }

    private IEnumerator Loading ()
    {
        
        AsyncOperation async = SceneManager.LoadSceneAsync (sceneName);
        GameObject loading = Instantiate (Resources.Load<GameObject> ("LoadingCanvas"));
        // Holding activation keeps the loading canvas on screen for at least 0.5 s, even when
        // loading finishes sooner.
        async.allowSceneActivation = false;
        yield return new WaitForSeconds (0.5f);
        async.allowSceneActivation = true;
        yield return async;
    }
}
