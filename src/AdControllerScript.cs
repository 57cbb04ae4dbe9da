/*
 * Keeps one persistent ad controller around the Heyzap SDK. Start registers listeners for
 * interstitial, incentivised and banner ads, and those listeners update the flags that the public
 * methods read. A banner is visible only when three things agree: the caller's request in
 * bannerAdsEnabled, the suspend flag and the remote BannerAdsEnabled setting, and both
 * EnableBannerAds and SuspendAllAdvertising recompute this. Video ads run in a loop: a fetch is
 * requested, the listener clears the fetching flag once an ad is available or the fetch fails, and
 * each finished or abandoned view grants any reward and then fetches the next. An AdInterval of
 * zero turns off both interstitial and video ads.
 */
using UnityEngine;

public class AdControllerScript : MonoBehaviour
{
    public static AdControllerScript instance { get; private set; } //create as singleton

    /// <summary>
    /// Stays empty until the platform's asynchronous request answers; in the editor it is set to a
    /// fixed text instead.
    /// </summary>
    public string advertisingId { get; private set; }
    public bool trackingEnabled { get; private set; }
    public bool debugOutput;
    /// <summary>
    /// Awake replaces this with the common config value whenever that config exists.
    /// </summary>
    public int rewardForVideoAd = 20;

    /// <summary>
    /// Holds the caller's latest banner request even while advertising is suspended, so lifting the
    /// suspension can show the banner again.
    /// </summary>
    private bool bannerAdsEnabled;
    private bool suspendAllAdvertising;
    /// <summary>
    /// Set and cleared by the show and hide events of both the interstitial and the incentivised
    /// listener.
    /// </summary>
    private bool fullscreenAdDisplaying;
    private bool incentivisedAdDisplaying;
    /// <summary>
    /// Stops fetches from overlapping; only the incentivised listener's available and fetch_failed
    /// events clear it.
    /// </summary>
    private bool fetchingIncentivisedAd;

    public enum ERewardType
    {
        Tokens,
        Continue,
    }
    /// <summary>
    /// Kept from DisplayVideoAd until the completion event arrives, so the listener grants the
    /// reward the caller asked for.
    /// </summary>
    private ERewardType rewardType;
    private Heyzap.HZBannerShowOptions bannerShowOptions = new Heyzap.HZBannerShowOptions();


    void Awake()
    {
        //Singleton check
        if (instance != null)
        {
            // A second copy destroys itself, so the first copy stays the only instance and
            // survives scene loads.
            Destroy(gameObject);
            return;
        }
        instance = this;

        advertisingId = string.Empty;
        trackingEnabled = false;

        if (ConfigCommonScript.instance != null)
        {
            rewardForVideoAd = ConfigCommonScript.instance.rewardForVideoAd;
        }


        DontDestroyOnLoad(gameObject);
    }

	void Start ()
    {
        if (Application.isEditor)
        {
            advertisingId = "UnityEditor";
            trackingEnabled = true;
        }
        else
        {
            // The callback can arrive later, so until then the id stays empty and tracking stays
            // off; the error text is ignored.
            Application.RequestAdvertisingIdentifierAsync((string advertisingIdIn, bool trackingEnabledIn, string error) => 
            {
                advertisingId = advertisingIdIn;
                trackingEnabled = trackingEnabledIn;
            });
        }

        Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
        
        bannerShowOptions.Position = "bottom";
        
        // A NoAds purchase suspends advertising from the start; without one, this clears the
        // suspend flag.
        SuspendAllAdvertising(SaveDataScript.instance.GetIAPPurchaseItem(EIAPProducts.NoAds));

        // Show and hide bracket the fullscreen flag, and the audio events pause and resume all
        // game audio for the length of the ad's own sound.
        Heyzap.HZInterstitialAd.AdDisplayListener interstitialListener = delegate(string adState, string adTag)
        {
            if (adState.Equals("show"))
            {
                fullscreenAdDisplaying = true;
            }
            if (adState.Equals("hide"))
            {
                fullscreenAdDisplaying = false;
            }
            if (adState.Equals("click"))
            {
                FlurryControllerScript.instance.LogEvent("ClickedInterstitialAd");
            }
            if (adState.Equals("failed"))
            {                
            }
            if (adState.Equals("available"))
            {                
            }
            if (adState.Equals("fetch_failed"))
            {                
            }
            if (adState.Equals("audio_starting"))
            {
                AudioListener.pause = true;
            }
            if (adState.Equals("audio_finished"))
            {
                AudioListener.pause = false;
            }
        };
        Heyzap.HZInterstitialAd.SetDisplayListener(interstitialListener);


        // Both result events fetch the next video, so a new one is requested after every finished
        // or skipped view; only the complete result pays out.
        Heyzap.HZIncentivizedAd.AdDisplayListener incentivisedListener = delegate(string adState, string adTag)
        {
            if (adState.Equals("show"))
            {
                fullscreenAdDisplaying = true;
                incentivisedAdDisplaying = true;
            }
            if (adState.Equals("hide"))
            {
                fullscreenAdDisplaying = false;
                incentivisedAdDisplaying = false;
            }
            if (adState.Equals("incentivized_result_complete"))
            {
                RewardVideoAd();
                FetchIncentivisedAd();
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {                
                FetchIncentivisedAd();
            }
            if (adState.Equals("click"))
            {
                FlurryControllerScript.instance.LogEvent("ClickedVideoAd");
            }
            if (adState.Equals("failed"))
            {                
            }
            if (adState.Equals("available"))
            {
                fetchingIncentivisedAd = false;
            }
            if (adState.Equals("fetch_failed"))
            {                
                fetchingIncentivisedAd = false;
            }
            if (adState.Equals("audio_starting"))
            {
                AudioListener.pause = true;
            }
            if (adState.Equals("audio_finished"))
            {
                AudioListener.pause = false;
            }
        };
        Heyzap.HZIncentivizedAd.SetDisplayListener(incentivisedListener);

        // A banner that finishes loading after ads were suspended, or after banners were switched
        // off remotely, is hidden at once. An error clears bannerAdsEnabled, so the next
        // EnableBannerAds(true) gets past its unchanged-request check and asks to show the banner
        // again.
        Heyzap.HZBannerAd.AdDisplayListener bannerListener = delegate(string adState, string adTag)
        {
            if (adState == "loaded")
            {
                if (suspendAllAdvertising || !DramemexConfigControllerScript.instance.BannerAdsEnabled())
                {
                    Heyzap.HZBannerAd.Hide();
                }
            }
            if (adState == "error")
            {
                bannerAdsEnabled = false;
            }
            if (adState == "click")
            {
                FlurryControllerScript.instance.LogEvent("ClickedBannerAd");
            }
        };
        Heyzap.HZBannerAd.SetDisplayListener(bannerListener);

        // Release builds silence the SDK's own logging and the logging of its third-party
        // networks.
        if (Debug.isDebugBuild == false)
        {
            Heyzap.HeyzapAds.HideDebugLogs();
            Heyzap.HeyzapAds.HideThirdPartyDebugLogs();
        }

        // Prefetches a video only when video ads can be shown at all.
        if ((DramemexConfigControllerScript.instance.AdInterval() != 0) && DramemexConfigControllerScript.instance.VideoAdsEnabled())
        {
            FetchIncentivisedAd();
        }
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Logs the reward type and then either awards the remotely configured VideoReward token amount
    /// or continues the game.
    /// </summary>
    private void RewardVideoAd()
    {
        FlurryControllerScript.instance.LogEventWithParameters("RewardVideoAd", "Type", rewardType.ToString());
        switch (rewardType)
        {
            case ERewardType.Tokens:
                GameControllerScript.instance.AwardTokens(DramemexConfigControllerScript.instance.VideoReward(), string.Empty);
                break;
            case ERewardType.Continue:
                GameControllerScript.instance.ContinueGame();
                break;
        }
    }

    /// <summary>
    /// Repeating the current request does nothing. Otherwise the banner shows only when it is
    /// requested, not suspended and allowed remotely; every other case hides it.
    /// </summary>
    public void EnableBannerAds(bool enable)
    {
        if (enable == bannerAdsEnabled)
        {
            return;
        }        

        bannerAdsEnabled = enable;
        if (enable && !suspendAllAdvertising && DramemexConfigControllerScript.instance.BannerAdsEnabled())
        {
            Heyzap.HZBannerAd.ShowWithOptions(bannerShowOptions);
            if (Debug.isDebugBuild && debugOutput) Debug.Log("HZBannerAd show");
        }
        else
        {
            Heyzap.HZBannerAd.Hide();
            if (Debug.isDebugBuild && debugOutput) Debug.Log("HZBannerAd hide");
        }
    }

    /// <summary>
    /// Returns false only when an interstitial is allowed but none is loaded. It returns true both
    /// when ads are off and when an ad was shown.
    /// </summary>
    public bool DisplayInterstitialAd()
    {
        if (suspendAllAdvertising || (DramemexConfigControllerScript.instance.AdInterval() == 0) || !DramemexConfigControllerScript.instance.InterstitialAdsEnabled())
        {
            return true;
        }

        if (Heyzap.HZInterstitialAd.IsAvailable())
        {
            FlurryControllerScript.instance.LogEvent("DisplayInterstitialAd");
            Heyzap.HZInterstitialAd.Show();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Does nothing while video ads are off. In the editor the reward is granted at once without an
    /// ad; on a device the reward waits for the listener's completion event.
    /// </summary>
    public void DisplayVideoAd(ERewardType reward)
    {
        if ((DramemexConfigControllerScript.instance.AdInterval() == 0) || !DramemexConfigControllerScript.instance.VideoAdsEnabled())
        {
            return;
        }

        rewardType = reward;

        if (Application.isEditor)
        {
            RewardVideoAd();
        }
        else
        {
            FlurryControllerScript.instance.LogEventWithParameters("DisplayVideoAd", "Type", rewardType.ToString());
            Heyzap.HZIncentivizedAd.Show();
        }
    }

    /// <summary>
    /// Reports not ready while a video is already playing. When no video is loaded it also starts a
    /// fetch, so polling this method keeps a video on the way.
    /// </summary>
    public bool VideoAdReady()
    {
        if (Application.isEditor)
        {
            return true;
        }

        if ((DramemexConfigControllerScript.instance.AdInterval() == 0) || !DramemexConfigControllerScript.instance.VideoAdsEnabled())
        {
            return false;
        }

        if (incentivisedAdDisplaying)
        {
            return false;
        }

        bool available = Heyzap.HZIncentivizedAd.IsAvailable();

        if (available == false)
        {
            FetchIncentivisedAd();
        }

        return available;
    }

    /// <summary>
    /// Only one fetch can be outstanding at a time; calls made during a fetch are dropped.
    /// </summary>
    private void FetchIncentivisedAd()
    {
        if (fetchingIncentivisedAd == true)
        {
            return;
        }

        fetchingIncentivisedAd = true;
        Heyzap.HZIncentivizedAd.Fetch();
    }

    /// <summary>
    /// Once NoAds has been bought, any attempt to lift the suspension is refused, so a later call
    /// cannot undo the purchase. Suspending hides a requested banner; resuming shows it again if it
    /// is requested and allowed remotely.
    /// </summary>
    public void SuspendAllAdvertising(bool suspend)
    {
        if ((suspend == false) && SaveDataScript.instance.GetIAPPurchaseItem(EIAPProducts.NoAds))
        {
            return;
        }

        suspendAllAdvertising = suspend;
        if (suspendAllAdvertising)
        {
            if (bannerAdsEnabled)
            {
                Heyzap.HZBannerAd.Hide();
                if (Debug.isDebugBuild && debugOutput) Debug.Log("HZBannerAd hide");
            }
        }
        else if(bannerAdsEnabled && DramemexConfigControllerScript.instance.BannerAdsEnabled())
        {
            Heyzap.HZBannerAd.ShowWithOptions(bannerShowOptions);
            if (Debug.isDebugBuild && debugOutput) Debug.Log("HZBannerAd show");
        }
    }

    public bool IsDisplayingFullscreenAd()
    {
        return fullscreenAdDisplaying;
    }
}
