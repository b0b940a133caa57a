/*
 * Shows a new interstitial ad on each call, except when GameControl.noAds is set.
 */
using GoogleMobileAds.Api;
using UnityEngine;

public class GoogleAds : MonoBehaviour
{
    private const string interstitialUnit = "interstitial";

    public void ShowInterstitial()
    {
        // The no-ads purchase removes every ad.
        if (GameControl.noAds) return;
        new InterstitialAd(interstitialUnit).Show();
    }
}
