/*
 * Sends Firebase Analytics events. At start it sets the current screen to the active scene's name.
 * After that, each public method logs one event: a stage result, a score, a high score, a ranking
 * view, a share, an ad page visit or a purchase. Each method builds a Parameter array from its
 * arguments, static fields of other classes and PlayerPrefs counters. It then logs the array under
 * a predefined or custom event name.
 */
using UnityEngine;
using Firebase;
using Firebase.Analytics;

/// <summary>
/// An attribute with no behavior; its constructor ignores the Type it is given.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
public MonoPInvokeCallbackAttribute(System.Type type) {  }
}

public class GAManager : MonoBehaviour {

    void Start ()
    {
		FirebaseAnalytics.SetCurrentScreen(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

    }

    public void GaPlayStageLog(bool clear)
    {
        // The stage number is made one-based and zero-padded to four digits, so selectedStageNo 4
        // gives "Stage 0005". The clear flag is sent as "True" or "False".
        Parameter[] LParameters = {
            new Parameter(FirebaseAnalytics.ParameterContentType, "Stage "+(MapStageController.selectedStageNo+1).ToString("0000")),
            new Parameter(FirebaseAnalytics.ParameterItemId,clear.ToString())};
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSelectContent, LParameters);
    }

    public void GaPlayLog(int point, int level, float time)
    {
        Parameter[] LParameters = {
            new Parameter(FirebaseAnalytics.ParameterCharacter,GameMaster.mode.ToString()),
            new Parameter(FirebaseAnalytics.ParameterLevel,level),
            new Parameter(FirebaseAnalytics.ParameterScore,point)
            };
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventPostScore, LParameters);

    }

    public void GaHighScoreLog(int level)
    {
        Parameter[] LParameters = {
            new Parameter("Mode", GameMaster.mode),
            new Parameter("Level", level),
            new Parameter("Play_Count", PlayerPrefs.GetInt("PlayCount",0)),
            new Parameter(FirebaseAnalytics.ParameterScore,PlayerPrefs.GetInt("HighScore"+GameMaster.mode+"_"+GameMaster.colCount,0))
            };
        FirebaseAnalytics.LogEvent("HighScore", LParameters);
    }

    public void GaRankingViewLog()
    {
        FirebaseAnalytics.LogEvent("RankignVew");
    }

    public void GaShareLog()
    {
        Parameter[] LParameters = {
                new Parameter(FirebaseAnalytics.ParameterContentType,Application.systemLanguage.ToString())};
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventShare, LParameters);
    }

    public void GaAdseedPageLog()
    {
        Parameter[] LParameters = {
            new Parameter("Langage", Application.systemLanguage.ToString()),
            new Parameter("Play_Count", PlayerPrefs.GetInt("PlayCount",0)) };
        FirebaseAnalytics.LogEvent("Adseed_Page", LParameters);
    }

    public void GaPurchaseItem(Item item)
    {
        Parameter[] LParameters = {
            new Parameter(FirebaseAnalytics.ParameterItemId,item.id),
            new Parameter(FirebaseAnalytics.ParameterValue,item.price)
            };
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase, LParameters);

    }

    public void GaPurchaseNoads()
    {
        Parameter[] LParameters = {
            new Parameter(FirebaseAnalytics.ParameterItemId,"NoAds"),
            new Parameter(FirebaseAnalytics.ParameterValue,420)
            };
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase, LParameters);
    }
}
