using UnityEngine;

/// <summary>
/// 動画広告を再生し、視聴が完了したら報酬処理を実行するクラス。
/// </summary>
public class MovieRewardController : MonoBehaviour
{
    public delegate void RewardExecute();
    public RewardExecute rewardExecute;

    public void PlayMovie()
    {
        // The reward runs only from the rewarded event, never on failure or time-out.
        GoogleMobileAdManager.AdMovieRewardPlayingEvent = Rewarded;
        FindObjectOfType<GoogleMobileAdManager>().ShowAdRewardMovie();
    }

    private void Rewarded()
    {
        GoogleMobileAdManager.AdMovieRewardPlayingEvent = null;
        rewardExecute();
    }
}
