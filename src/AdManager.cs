/*
 * Loads and shows Google Mobile Ads banner, interstitial and rewarded video ads once ad unit IDs
 * arrive through GPManager.OnGSAdsIdsFetched. The first set of IDs is stored, and a flag makes
 * Update initialize the SDK, which requests all three ad types a second later. Ad event handlers
 * only set bool flags. Update clears each flag and turns it into a delayed reload or a call to the
 * caller's static close callback. Interstitials are also rationed: a counter raised from outside
 * must reach a random threshold between minFreq and maxFreq before one may show.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdManager : MonoBehaviour
{
    public static AdManager Instance;

    /// <summary>
    /// Each Show call replaces the stored delegate, and Update invokes it once per raised callback
    /// flag.
    /// </summary>
    public static AdManagerVoid      OnInterstitialAdClose;
    public static AdManagerBool      OnRewardedVideoAdClose;

    /// <summary>
    /// appId doubles as the guard in OnGSAdsIdsFetched: incoming IDs are accepted only while it is
    /// empty.
    /// </summary>
    string   appId          = string.Empty;
    string   bannerId       = string.Empty;
    string   interstitialId = string.Empty;
    string   rewardedId     = string.Empty;

    string   testIDRewardedAd   = "ca-app-pub-0000000000000000/0000000000";

    int     minFreq;
    int     maxFreq;

    /// <summary>
    /// Drawn with Random.Range(minFreq, maxFreq). The int overload excludes the upper bound, so
    /// minFreq 2 and maxFreq 5 yield 2, 3 or 4.
    /// </summary>
    int     nextInterstatialShowCount;
    int     currentInterstitialShowCount;

    BannerView           bannerView;
    InterstitialAd       interstitialView;
    RewardBasedVideoAd   rewardBasedVideo;

    /// <summary>
    /// Work requests raised outside Update. Each is cleared in Update before it is acted on, so one
    /// raise causes one action.
    /// </summary>
    bool    initializeAdNetwork;
    bool    loadBannerAd;
    bool    loadInterstitialAd;
    bool    loadRewardedVideoAd;

    bool    hasInterstitialCallback;
    bool    hasRewardedVideoCallback;

    /// <summary>
    /// True from a successful ShowRewardedVideoAd until RewardedVideoStopped runs, 0.5 seconds
    /// after the close callback is handled.
    /// </summary>
    public  bool   IsRewardedVideoAdShowing;
    bool    isBannerLoaded;

    #region Unity lifecycle

    void OnEnable()
    {
        GPManager.OnGSAdsIdsFetched += OnGSAdsIdsFetched;
    }

    void OnDisable()
    {
        GPManager.OnGSAdsIdsFetched -= OnGSAdsIdsFetched;
    }

    // Use this for initialization
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    #endregion

    #region Initializing

    /// <summary>
    /// Only the first event with a non-empty app ID is applied. If the fetched app ID is itself
    /// empty, the guard stays open and a later event overwrites all six values.
    /// </summary>
    void OnGSAdsIdsFetched(string _appID, string _bannerID, string _interstitialID, string _rewardedID, int _minFreq, int _maxFreq)
    {
        if (appId != string.Empty)
        {
            return;
        }

        appId           = _appID;

        bannerId        = _bannerID;
        interstitialId  = _interstitialID;
        rewardedId      = _rewardedID;
        minFreq         = _minFreq;
        maxFreq         = _maxFreq;

        initializeAdNetwork = true;
    }

    public void InitializeAdNetwork()
    {
        MobileAds.Initialize(appId);
        // The first threshold is drawn here, so with currentInterstitialShowCount at zero no
        // interstitial is eligible until the counter reaches it.
        nextInterstatialShowCount = UnityEngine.Random.Range(minFreq, maxFreq);

        // Invoked by method name, so renaming RequestAds breaks this call without a compile error.
        Invoke("RequestAds", 1f);
    }

    void RequestAds()
    {
        RequestBanner();
        RequestInterstitial();

        // Must run before RequestRewardBasedVideo, which calls IsLoaded on rewardBasedVideo and
        // would otherwise hit a null reference.
        InitializeRewardBasedVideoAdReference();
        RequestRewardBasedVideo();
    }

    #endregion

    // Update is called once per frame
    void Update()
    {
        if (initializeAdNetwork)
        {
            initializeAdNetwork = false;
            InitializeAdNetwork();
        }

        if (loadBannerAd)
        {
            loadBannerAd = false;
            Invoke("RequestBanner", 2f);
        }
        if (loadInterstitialAd)
        {        
            loadInterstitialAd = false;
            Invoke("RequestInterstitial", 5f);
        }
        if (loadRewardedVideoAd)
        {
            loadRewardedVideoAd = false;
            Invoke("RequestRewardBasedVideo", 2f);
        }

        if (hasInterstitialCallback)
        {
            hasInterstitialCallback = false;
            if (OnInterstitialAdClose != null)
            {
                OnInterstitialAdClose();
            }
        }

        if (hasRewardedVideoCallback)
        {
            hasRewardedVideoCallback = false;
            Invoke("RewardedVideoStopped", 0.5f);

            if (OnRewardedVideoAdClose != null)
            {
                // Update handles loadRewardedVideoAd above before this point, so the reload that
                // resets hasReward is still two seconds away and the callback receives the reward
                // state of the ad just closed.
                OnRewardedVideoAdClose(hasReward);
            }
        }
    }

    #region Public methods

    /// <summary>
    /// With nextInterstatialShowCount 3 and the counter at 0, this returns false until
    /// IncreaseInterstitialShowCounter has been called three times.
    /// </summary>
    public bool IsEligibleToShowInterstatialAd()
    {
        if (currentInterstitialShowCount >= nextInterstatialShowCount)
        {
            return true;
        }
        return false;
    }

    public void IncreaseInterstitialShowCounter()
    {
        currentInterstitialShowCount++;
    }

    public bool HasInterstitialAd()
    {
        if (!IsEligibleToShowInterstatialAd())
        {
            return false;
        }

        // A missing or unloaded interstitial is discarded and a fresh request started, so checking
        // eligibility can itself trigger a load; the caller still gets false this time.
        if (interstitialView == null || !interstitialView.IsLoaded())
        {
            if (interstitialView != null)
            {
                interstitialView.Destroy();
            }
            RequestInterstitial();
            return false;
        }
        return true;
    }

    public delegate void AdManagerVoid();
    public void ShowInterstitialAd(AdManagerVoid callback)
    {
        // Stored before the availability check so both branches end in the callback: after the ad
        // closes via HandleOnAdClosedInterstitial, or on the next frame when nothing was shown.
        OnInterstitialAdClose = callback;
        
        if (HasInterstitialAd())
        {
            currentInterstitialShowCount = 0;
            // The counter is reset and a new threshold drawn before showing, so the next
            // interstitial needs a fresh run of increments.
            nextInterstatialShowCount = UnityEngine.Random.Range(minFreq, maxFreq);
            interstitialView.Show();
        }
        else
        {
            hasInterstitialCallback = true;
        }
    }

    public bool HasRewardedVideoAd()
    {
        // The first call only fetches the shared RewardBasedVideoAd instance and returns false. It
        // does not attach the event handlers that InitializeRewardBasedVideoAdReference adds.
        if (rewardBasedVideo == null)
        {
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            return false;
        }

        if (!rewardBasedVideo.IsLoaded())
        {
            RequestRewardBasedVideo();
            return false;
        }
        return true;
    }

    public delegate void AdManagerBool(bool hasReward);
    public void ShowRewardedVideoAd( AdManagerBool callback )
    {
        OnRewardedVideoAdClose = callback;

        if (HasRewardedVideoAd())
        {
            //Added just for avoiding reconnection of photon network
            IsRewardedVideoAdShowing = true;
            rewardBasedVideo.Show();
        }
        else
        {
            hasRewardedVideoCallback = true;
        }
    }

    #endregion

    #region Actions

    void RequestBanner()
    {
        if (isBannerLoaded)
        {
            return;
        }

        print("RequestBanner");

        bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Bottom);

        bannerView.OnAdLoaded       += HandleOnAdLoadedBanner;
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoadBanner;
        bannerView.OnAdClosed       += HandleOnAdClosedBanner;

        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
    }

    public void HandleOnAdLoadedBanner(object sender, EventArgs args)
    {
        loadBannerAd        = false;
        isBannerLoaded      = true;
    }

    public void HandleOnAdFailedToLoadBanner(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
        bannerView.Destroy();
        loadBannerAd = true;
    }

    public void HandleOnAdClosedBanner(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");

        isBannerLoaded      = false;
        bannerView.Destroy();
        loadBannerAd = true;
    }

    void RequestInterstitial()
    {
        print("RequestInterstitial");

        // Each call replaces interstitialView with a new ad that carries its own handler
        // subscriptions.
        interstitialView = new InterstitialAd(interstitialId);

        interstitialView.OnAdLoaded       += HandleOnAdLoadedInterstitial;
        interstitialView.OnAdFailedToLoad += HandleOnAdFailedToLoadInterstitial;
        interstitialView.OnAdClosed       += HandleOnAdClosedInterstitial;

        AdRequest request = new AdRequest.Builder().Build();
        interstitialView.LoadAd(request);
    }

    public void HandleOnAdLoadedInterstitial(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received");
    }

    /// <summary>
    /// Destroys the ad that raised the event, which need not be the current interstitialView if a
    /// later request replaced it, then schedules a retry through Update.
    /// </summary>
    public void HandleOnAdFailedToLoadInterstitial(object sender, AdFailedToLoadEventArgs args)
    {
        ((InterstitialAd)sender).Destroy();
        loadInterstitialAd = true;
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleOnAdClosedInterstitial(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");

        // Closing destroys the shown ad, queues a reload five seconds later and fires the caller's
        // callback on the next frame.
        interstitialView.Destroy();
        loadInterstitialAd      = true;
        hasInterstitialCallback = true;
    }

    void InitializeRewardBasedVideoAdReference()
    {
        // Handlers attach to the plugin's shared rewarded-video instance. RequestAds calls this
        // once, and a second call would subscribe them again.
        rewardBasedVideo                        = RewardBasedVideoAd.Instance;

        rewardBasedVideo.OnAdLoaded             += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad       += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded           += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed             += HandleRewardBasedVideoClosed;
    }

    void RequestRewardBasedVideo()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            return;
        }

        // Cleared before each new load so a reward granted for an earlier ad is not reported for
        // the next one.
        hasReward = false;

        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, rewardedId);
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
    }

    /// <summary>
    /// Failure only logs and queues no retry. The next load starts when HasRewardedVideoAd or a
    /// close event requests one.
    /// </summary>
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoClosed event received");

        loadRewardedVideoAd = true;
        hasRewardedVideoCallback = true;
    }

    bool hasReward;
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {        
        hasReward = true;

        string type = args.Type;
        double amount = args.Amount;
        print("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
    }

    void RewardedVideoStopped()
    {
        //Added just for avoiding photon reconnection
        IsRewardedVideoAdShowing = false;
        NMPhoton.Instance.PhotonSilentReconnect();
    }

    #endregion

}
