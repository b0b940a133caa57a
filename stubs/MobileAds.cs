// Stand-in for the mobile ads SDK (not the SDK itself): showing an interstitial prints that it was shown.
using System;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private readonly string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void Show() => Console.WriteLine("interstitial ad shown (" + adUnitId + ")");
    }
}
