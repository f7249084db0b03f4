using UnityEngine;
using System;
using Heyzap;
/// <summary>
/// Singleton set in Awake, so other scripts must not reach instance before this object has awoken.
/// </summary>
public class AdManager : MonoBehaviour {
    [HideInInspector]
    public static AdManager instance;

    /// <summary>
    /// Seconds an interstitial must wait after the last interstitial or completed rewarded video.
    /// </summary>
    private int ad2adDelayTime = 45;

    private bool timeCheck;

    private Action adSuccess;

    //   1     - GDPR yes
    //   0     - GDPR no
    private int HAS_ACCEPTED_GDPR
    {
        get { return PlayerPrefs.GetInt("HAS_ACCEPTED_GDPR", 0); }
        set { PlayerPrefs.SetInt("HAS_ACCEPTED_GDPR", value); }
    }

    private static HZInterstitialAd.AdDisplayListener onInterstitialListener;
    private static Action onShowedInterstitial;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Start the SDK
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

        // Specify a listener to call when an ad is dismissed
        HZIncentivizedAd.AdDisplayListener incentivizedListener = delegate (string adState, string adTag) {
            if (adState.Equals("incentivized_result_complete"))
            {
                // The user has watched the entire video and should be given a reward.
                onIncentivizedAdSuccess();

            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                // Closed before the end: no reward, but the next video is fetched so a second chance
                // can be offered again.
                fetchIncentivizedAd();
            }
            if (adState.Equals("available"))
            {
                // This is the state that is fired when an ad is fetched and available for display
            }
        };

        // Specify a listener to call when an ad is dismissed
        HZInterstitialAd.AdDisplayListener interstitialListener = delegate (string adState, string adTag) {
            if (adState.Equals("hide"))
            {

            }
            if (adState.Equals("available"))
            {
                // This is the state that is fired when an ad is fetched and available for display
            }
        };

        HZInterstitialAd.SetDisplayListener(interstitialListener);
        HZIncentivizedAd.SetDisplayListener(incentivizedListener);
        fetchIncentivizedAd();

        HZBannerAd.ShowWithOptions(new HZBannerShowOptions
        {
            Position = HZBannerShowOptions.POSITION_BOTTOM
        });

        // No interstitial can show during the first 20 seconds after start.
        CooldownAdInvoke(20);

        if (HAS_ACCEPTED_GDPR == 0)
        {
            // The user has not accepted, so consent is withheld.
            HeyzapAds.SetGdprConsent(false);
        }
    }

    
    /// <summary>
    /// Cancelling first means only the latest delay counts; calling with 45 while a 20-second timer
    /// is pending restarts the wait at 45.
    /// </summary>
    public void CooldownAdInvoke(int delayTime)
    {
        timeCheck = false;
        CancelInvoke("timeCheckActivate");
        // Invoked by name, so renaming timeCheckActivate stops the cooldown from ever ending.
        Invoke("timeCheckActivate", delayTime);
    }
    private void timeCheckActivate()
    {
        timeCheck = true;
    }

    public void showAd()
    {
        // Both the cooldown and a loaded ad are needed; showing one restarts the cooldown.
        if (timeCheck && isInterstitialAdAvailable())
        {
            HZInterstitialAd.Show();
            CooldownAdInvoke(ad2adDelayTime);
        }
    }
    public bool canShowAd()
    {
        return timeCheck && isInterstitialAdAvailable();
    }
    public void showIncentivizedAd()
    {
        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Show();
        }
    }
    public void fetchIncentivizedAd()
    {
        if (!HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
        }
    }
    public bool isIncentivizedAvailable()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    public bool isInterstitialAdAvailable()
    {
        return HZInterstitialAd.IsAvailable();
    }

    public void onIncentivizedAdSuccess()
    {
        // A finished rewarded video also pushes back the next interstitial.
        CooldownAdInvoke(ad2adDelayTime);

        // The reward runs at most once per request and is cleared, so a later completion does not
        // grant it again.
        if (adSuccess != null)
        {
            adSuccess();
            adSuccess = null;
        }

        // Preloads the next rewarded video so a second chance can be offered again.
        HZIncentivizedAd.Fetch();
    }

    public void ShowIncentivizedAdForContinue()
    {
        adSuccess = () =>
        {
            UIController.instance.secondChanceClicked();
        };

        showIncentivizedAd();
    }
}
