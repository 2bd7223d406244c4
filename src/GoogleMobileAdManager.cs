/*
 * Runs Google Mobile Ads for the whole game from one object that persists across scenes. The first
 * Awake initializes the SDK, wires the reward-video callbacks and starts loading a reward video.
 * Unless "NoAds" is saved, it also loads an interstitial and a banner. Update retries any ad that
 * is neither loaded nor loading, and while a reward video has been requested it either shows it
 * once ready or reports a timeout. Every request uses the Android ID fields. Results reach other
 * code through static delegate events and flags, and the static MainController.insteOK flag is
 * shared with MainController.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using System.Collections;

public class GoogleMobileAdManager : MonoBehaviour
{

    /// <summary>
    /// These are filled by SetInterstitialAdId and read by RequestInterstitial. When NoAds is saved
    /// they stay empty, so no interstitial is ever requested.
    /// </summary>
    public static string ConfigInterstitialAndroidAdId = string.Empty;
    public static string ConfigInterstitialIosAdId = string.Empty;
    public static string ConfigInterstitialOtherAdId = string.Empty;
    
    /// <summary>
    /// These are filled by SetMovieAdId in Awake and read by LoadMovieReward.
    /// </summary>
    public static string ConfigMovieRewardAndroidAdId = string.Empty;
    public static string ConfigMovieRewardIosAdId = string.Empty;

    public string ApplicationAndroidId = string.Empty;
    public string ApplicationIosId = string.Empty;

    public string BannerAndroidAdId = string.Empty;
    public string BannerIosAdId = string.Empty;
    public string BannerOtherAdId = string.Empty;

    public string InterstitialAndroidAdId = string.Empty;
    public string InterstitialIosAdId = string.Empty;
    public string InterstitialOtherAdId = string.Empty;

    /// <summary>
    /// RequestBanner recognizes only "Bottom" and "Banner"; any other text gives Top and
    /// SmartBanner.
    /// </summary>
    public string BannerAdPosition = "Top";
    public string BannerSize = "SmartBanner";

    public string MovieRewardAndroidAdId = string.Empty;
    public string MovieRewardIosAdId = string.Empty;

    public BannerView bannerView;
    public static InterstitialAd interstitial;

    /// <summary>
    /// This is the number of seconds between retries for any ad that is neither loaded nor loading.
    /// </summary>
    private float reLoadTime = 30;
    /// <summary>
    /// A requested reward video that is not ready within this many seconds leads to LoadingFailed.
    /// </summary>
    private float timeOutTime = 30;

    private static bool isInstance = false;
    /// <summary>
    /// The flag is static so the hidden state is shared. HideBanner and ShowBanner act only when it
    /// changes.
    /// </summary>
    private static bool isBannerHide = false;

    /// <summary>
    /// ShowAdRewardMovie sets this flag, and while it is true Update polls for the video to be
    /// ready.
    /// </summary>
    private bool isMoviePlay = false;

    /// <summary>
    /// With the default of 3, ShowInterstitial tries to show an ad only on every third call.
    /// </summary>
    public static int interstitialFrequencyCap = 3;

    public delegate void InterstitialClosed();
    public static InterstitialClosed interstitialClosedEvent;

    public delegate void InterstitialFailed();
    public static InterstitialFailed interstitialFailedEvent;

    public delegate void AdMovieRewardPlaying();
    public static AdMovieRewardPlaying AdMovieRewardPlayingEvent;

    public delegate void AdMovieRewardClosed();
    public static AdMovieRewardClosed AdMovieRewardClosedEvent;

    public delegate void AdMovieRewardFailed();
    public static AdMovieRewardFailed AdMovieRewardFailedEvent;

    public delegate void AdMovieRewardTimeOut();
    public static AdMovieRewardTimeOut AdMovieRewardTimeOutEvent;

    private GameObject loadingMovie;
    private GameObject failedPanel;

    /// <summary>
    /// This is cleared when a new interstitial is requested and set again when that ad finishes
    /// loading.
    /// </summary>
    public static bool isInterstitialLoaded { get; private set;}
    public static bool isDisplayInterstitial;

    private bool isShowingMovie
    {
        get;
        set;
    }

    private bool isMovieLoading = false;
    private bool isBannerLoading = false;
    private bool isInsteLoading = false;

    /// <summary>
    /// The timers start at zero, so the first retry runs on the next frame after a load ends
    /// without success.
    /// </summary>
    private float movieReloadTimer;
    private float bannerReloadTimer;
    private float insteReloadTimer;
    private float timeOutTimer;

    public static RewardBasedVideoAd rewardBasedVideo;

    private bool bannerLoaded = false;

    /// <summary>
    /// This records whether the banner was hidden before a reward video, so closing the video
    /// restores the same state.
    /// </summary>
    private bool isBannerHideBeforeMovie = false;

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

        InitMobileAds();

        SetMovieAdId();
        // The handlers are attached once, to the shared RewardBasedVideoAd instance. Duplicate
        // objects return above and never add handlers again.
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

        LoadMovieReward();

        // With NoAds saved, no banner or interstitial is created, so their retry branches in
        // Update never run.
        if (!PlayerPrefs.HasKey("NoAds"))
        {
            SetInterstitialAdId();
            RequestInterstitial();
            RequestBanner();
        }
    }

    void Update()
    {
        if (isMoviePlay)
        {
            // MoviePlay clears isMoviePlay before its first yield, so it starts only once. The
            // return skips the retry checks for this frame.
            if(rewardBasedVideo.IsLoaded())
            {
                StartCoroutine(MoviePlay());
                return;
            }
            else
            {
                timeOutTimer -= Time.deltaTime;
                // After timeOutTime seconds (30 by default) without a ready video, LoadingFailed
                // runs. It also clears isMoviePlay before yielding, so it starts only once.
                if(timeOutTimer<0)
                {
                    StartCoroutine(LoadingFailed());
                }
            }
        }

        // The countdown is skipped while a video is on screen or a load is in progress.
        if(rewardBasedVideo!=null && !rewardBasedVideo.IsLoaded() && !isMovieLoading && !isShowingMovie)
        {
            movieReloadTimer -= Time.deltaTime;
            if(movieReloadTimer <= 0)
            {
                LoadMovieReward();
                movieReloadTimer = reLoadTime;
            }
        }

        // bannerView is null when NoAds is saved, when no banner ID is set, or after
        // DestroyBanner, so in those cases no banner retry runs.
        if (bannerView != null && !bannerLoaded && !isBannerLoading)
        {
            bannerReloadTimer -= Time.deltaTime;
            if (bannerReloadTimer <= 0)
            {
                RequestBanner();
                bannerReloadTimer = reLoadTime;
            }
        }

        if(interstitial!=null && !interstitial.IsLoaded() && !isInsteLoading)
        {
            insteReloadTimer -= Time.deltaTime;
            if(insteReloadTimer<=0)
            {
                RequestInterstitial();
                insteReloadTimer = reLoadTime;
            }
        }
    }


    IEnumerator MoviePlay()
    {
        // Clearing insteOK makes MainController's next resume only reset the flag rather than call
        // ShowInterstitial.
        MainController.insteOK = false;
        // The current hidden state is saved before hiding, so HandleRewardBasedVideoClosed can
        // decide whether to show the banner again.
        isBannerHideBeforeMovie = isBannerHide;
        HideBanner();
        if (loadingMovie)
        {
            Destroy(loadingMovie);
        }
        isMoviePlay = false;
        isShowingMovie = true;

        yield return new WaitForSeconds(0.3f);
        rewardBasedVideo.Show();
    }

    IEnumerator LoadingFailed()
    {
        isMoviePlay = false;
        // failedPanel is created in ShowAdRewardMovie, which is the only method that sets
        // isMoviePlay.
        failedPanel.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        if(loadingMovie)
        {
            Destroy(loadingMovie);
        }
        // Listeners hear about the timeout only after the failure panel has been visible for 2
        // seconds.
        if(AdMovieRewardTimeOutEvent!=null)
        {
            AdMovieRewardTimeOutEvent();
        }
    }

    void InitMobileAds()
    {
        string appId = ApplicationAndroidId;

        MobileAds.Initialize(appId);
    }

    void SetInterstitialAdId()
    {
        ConfigInterstitialAndroidAdId = InterstitialAndroidAdId;
        ConfigInterstitialIosAdId = InterstitialIosAdId;
        ConfigInterstitialOtherAdId = InterstitialOtherAdId;
    }

    void SetMovieAdId()
    {
        ConfigMovieRewardAndroidAdId = MovieRewardAndroidAdId;
        ConfigMovieRewardIosAdId = MovieRewardIosAdId;
    }

    

    public void LoadMovieReward()
    {
        string adId = ConfigMovieRewardAndroidAdId;

        // An empty ID sends no request and leaves isMovieLoading false. Update then calls this
        // again every reLoadTime seconds.
        if (adId != string.Empty)
        {
            rewardBasedVideo.LoadAd(createAdRequest(), adId);
            isMovieLoading = true;
        }
    }

    void HandleRewardBasedVideoLoaded(object sender, System.EventArgs e)
    {
        isMovieLoading = false;
    }

    void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        // Clearing the loading flag lets Update's countdown request another video.
        isMovieLoading = false;
        if(AdMovieRewardFailedEvent!=null)
        {
            AdMovieRewardFailedEvent();
        }
    }

    void HandleRewardBasedVideoRewarded(object sender, System.EventArgs e)
    {
        isMovieLoading = false;
        // The reward callback reaches other code through AdMovieRewardPlayingEvent.
        if(AdMovieRewardPlayingEvent!=null)
        {
            AdMovieRewardPlayingEvent();
        }
    }

    void HandleRewardBasedVideoClosed(object sender, System.EventArgs e)
    {
        isShowingMovie = false;
        // The banner comes back only if it was visible before the video started.
        if (!isBannerHideBeforeMovie) {
            ShowBanner();
        }

        if(AdMovieRewardClosedEvent!=null)
        {
            AdMovieRewardClosedEvent();
        }
    }

    public static bool IsAdRewardLoaded()
    {
        return rewardBasedVideo.IsLoaded();
    }

    /// <summary>
    /// This method only asks for playback; Update shows the video once it is loaded. The
    /// "MovieLoadingCanvas" prefab from Resources must contain a child named "FailedPanel". The
    /// canvas is created only when none exists yet.
    /// </summary>
    public void ShowAdRewardMovie()
    {
        isMoviePlay = true;
        timeOutTimer = timeOutTime;
        if (loadingMovie == null)
        {
            loadingMovie = Instantiate(Resources.Load<GameObject>("MovieLoadingCanvas"));
            failedPanel = loadingMovie.transform.Find("FailedPanel").gameObject;
            failedPanel.SetActive(false);
        }
    }

    void RequestBanner()
    {
        string bannerAndroidId = BannerAndroidAdId;

        if (bannerAndroidId != string.Empty)
        {
            // create banner
            AdPosition pos = AdPosition.Top;
            if (BannerAdPosition == "Bottom")
            {
                pos = AdPosition.Bottom;
            }

            AdSize size = AdSize.SmartBanner;
            if(BannerSize == "Banner")
            {
                size = AdSize.Banner;
            }

            // The old banner is destroyed before the new one is built, so only one BannerView
            // exists at a time.
            DestroyBanner();
            bannerView = new BannerView(bannerAndroidId, size, pos);

            bannerView.OnAdFailedToLoad += BannerFailtoLoad;
            bannerView.OnAdLoaded += BannerLoaded;
            isBannerLoading = true;
            bannerView.LoadAd(createAdRequest());
        }
    }

    void BannerFailtoLoad(object sender, AdFailedToLoadEventArgs args) {
        isBannerLoading = false;
        bannerLoaded = false;
    }

    void BannerLoaded(object sender,System.EventArgs args) {
        isBannerLoading = false;
        bannerLoaded = true;
    }

    void RequestInterstitial()
    {
        string adId = ConfigInterstitialAndroidAdId;

        if(interstitial!=null)
        {
            interstitial.Destroy();
        }

        // An empty ID leaves interstitial as it was after the Destroy above, so no load is
        // started.
        if (adId != string.Empty)
        {
            isInterstitialLoaded = false;
            interstitial = new InterstitialAd(adId);

            interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            interstitial.OnAdClosed += HandleInterstitialClosed;
            interstitial.OnAdLoaded += HandleInterstitialLoaded;

            isInsteLoading = true;
            interstitial.LoadAd(createAdRequest());
        }
    }

    public static bool IsInterstitialLoad()
    {
        return isInterstitialLoaded;
    }

    void HandleInterstitialClosed(object sender, System.EventArgs e)
    {
        isDisplayInterstitial = false;
        // A shown interstitial can't load again, so a new one replaces it.
        RequestInterstitial();

        if(interstitialClosedEvent!=null)
        {
            interstitialClosedEvent();
        }
    }

    /// <summary>
    /// Clearing isInsteLoading lets Update's countdown request a fresh interstitial.
    /// </summary>
    void HandleOnAdFailedToLoad(object sender, System.EventArgs e)
    {
        isInsteLoading = false;
        isDisplayInterstitial = false;
        if(interstitialFailedEvent!=null)
        {
            interstitialFailedEvent();
        }
    }

    void HandleInterstitialLoaded(object sender, System.EventArgs e)
    {
        isInsteLoading = false;
        isInterstitialLoaded = true;
    }

    /// <summary>
    /// Every ad request is a default AdRequest with no extra options.
    /// </summary>
    private static AdRequest createAdRequest()
    {
        return new AdRequest.Builder()
            .Build();
    }

    public void DestroyBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }
    }

    public void HideBanner() {
        // The isBannerHide check means repeated calls hide the banner only once.
        if(bannerView!=null && !isBannerHide)
        {
            bannerView.Hide();
            isBannerHide = true;
        }
    }

    public void ShowBanner() {
        // While NoAds is saved, the banner is never shown again.
        if (PlayerPrefs.HasKey("NoAds")) return;
        
        if (bannerView != null && isBannerHide)
        {
            bannerView.Show();
            isBannerHide = false;
        }
    }

    /// <summary>
    /// The counter is static and never reset. With a cap of 3, calls 1 and 2 return early and call
    /// 3 tries to show an ad. A call counts even when no ad is loaded.
    /// </summary>
    static int interstitialCount = 0;
    public static void ShowInterstitial() {
        if (PlayerPrefs.HasKey("NoAds")) return;

        interstitialCount++;
        if (interstitialCount % interstitialFrequencyCap != 0) return;
        if (interstitial == null) return;
        if (interstitial.IsLoaded())
        {
            // The same insteOK handshake as in MoviePlay keeps the resume that follows this ad
            // from starting another interstitial.
            MainController.insteOK = false;
            isDisplayInterstitial = true;
            interstitial.Show();
        }
    }
}
