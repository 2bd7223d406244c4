/*
 * Runs a confirmation panel. Its text is either a one-time message from SetTempMessage or a
 * default reset question chosen by the system language. Accepting plays a sound and calls
 * refreshEvent after 0.3 seconds. Closing plays a sound and deactivates the panel after 0.3
 * seconds. Both actions restore the default message for the next showing.
 */
using UnityEngine;
using System.Collections;

public class RefreshController : MonoBehaviour {

    public delegate void RefreshEvent();
    public RefreshEvent refreshEvent;
    public UnityEngine.UI.Text txt;
    private string defaultMessage;
    private string message = string.Empty;


    // Use this for initialization
    void Start () {
        if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            defaultMessage = "現在のゲームがリセットされます。\nよろしいですか？";
        }
        else
        {
            defaultMessage = "This game will be reset.\n Is it OK ？";
        }
        // A message set before Start is kept; the default only fills an empty message.
        if (message == string.Empty) message = defaultMessage;
        txt.text = message;
    }

    public void SetTempMessage(string s)
    {
        message = s;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void RefreshExecute(){
        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
        message = defaultMessage;
        StartCoroutine(EventExecute());
    }

    IEnumerator EventExecute() {
        yield return new WaitForSeconds(0.3f);
        // refreshEvent is called without a null check, so it must be assigned before
        // RefreshExecute runs. MainController assigns it before activating the panel.
        refreshEvent();
    }

    public void Close(){
        message = defaultMessage;
        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
        StartCoroutine(DisableExecute());
    }

    IEnumerator DisableExecute(){
        yield return new WaitForSeconds(0.3f);
        this.gameObject.SetActive(false);
    }

    void OnEnable(){
        // The text is refreshed each time the panel is enabled, so a message set while the panel
        // was inactive is shown.
        txt.text= message;
    }
}
