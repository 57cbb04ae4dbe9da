// Stand-in for the Heyzap ads SDK. An ad service is not rebuilt: fetching makes an ad available
// and reports "available"; showing one writes it to the console and reports "show", for a
// rewarded video "incentivized_result_complete", then "hide"; a banner reports "loaded".
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        internal static bool started;

        /// <summary>
        /// publisherId and options are ignored and no service starts; the stub only sets started,
        /// which HZInterstitialAd.IsAvailable returns, whereas the Heyzap SDK starts its ad service
        /// for that publisher.
        /// </summary>
        public static void Start(string publisherId, int options)
        {
            started = true;
        }

        public static void HideDebugLogs() { }
        public static void HideThirdPartyDebugLogs() { }
    }

    /// <summary>Full-screen ads, fetched by the SDK itself once it has started.</summary>
    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        private static AdDisplayListener listener = delegate { };

        public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }
        public static bool IsAvailable() { return HeyzapAds.started; }

        public static void Show()
        {
            Console.WriteLine("ad: interstitial shown");
            listener("show", string.Empty);
            listener("hide", string.Empty);
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        private static AdDisplayListener listener = delegate { };
        private static bool available;

        public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }
        public static bool IsAvailable() { return available; }

        public static void Fetch()
        {
            available = true;
            listener("available", string.Empty);
        }

        public static void Show()
        {
            if (!available)
            {
                listener("failed", string.Empty);
                return;
            }
            available = false;
            Console.WriteLine("ad: rewarded video shown");
            listener("show", string.Empty);
            listener("incentivized_result_complete", string.Empty);
            listener("hide", string.Empty);
        }
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public static class HZBannerAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        private static AdDisplayListener listener = delegate { };

        public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            Console.WriteLine("ad: banner shown at " + options.Position);
            listener("loaded", string.Empty);
        }

        public static void Hide()
        {
            Console.WriteLine("ad: banner hidden");
        }
    }
}
