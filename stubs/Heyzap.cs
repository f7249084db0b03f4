// Stand-in for the Heyzap ad SDK: no network; it prints what a phone would show and keeps
// one loaded interstitial and one loaded rewarded video.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        public static bool gdprConsent;

        public static void Start(string publisherId, int options) => HZInterstitialAd.loaded = true;

        public static void SetGdprConsent(bool consent)
        {
            gdprConsent = consent;
            Console.WriteLine("[ad] GDPR consent: " + consent);
        }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position;
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions options) => Console.WriteLine("[ad] banner shows at the " + options.Position);
    }

    public class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        internal static bool loaded;
        static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener l) => listener = l;

        public static bool IsAvailable() => loaded;

        public static void Show()
        {
            Console.WriteLine("[ad] interstitial shows");
            listener?.Invoke("show", null);
            listener?.Invoke("hide", null);
        }
    }

    public class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        static bool loaded;
        static AdDisplayListener listener;
        /// <summary>Set by the host when the player closes the next video before it ends.</summary>
        public static bool closeEarly;

        public static void SetDisplayListener(AdDisplayListener l) => listener = l;

        public static void Fetch()
        {
            loaded = true;
            listener?.Invoke("available", null);
        }

        public static bool IsAvailable() => loaded;

        /// <summary>
        /// Every listener event fires before Show returns, whereas the SDK sends them later, as the
        /// video opens and ends.
        /// </summary>
        public static void Show()
        {
            loaded = false;
            Console.WriteLine("[ad] rewarded video plays" + (closeEarly ? ", closed early" : ""));
            listener?.Invoke("show", null);
            listener?.Invoke(closeEarly ? "incentivized_result_incomplete" : "incentivized_result_complete", null);
            listener?.Invoke("hide", null);
            closeEarly = false;
        }
    }
}
