// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): an interstitial loads on the next frame
// and counts what is shown. No ad network is reached.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class InterstitialAd
    {
        /// <summary>How many interstitials were shown since the last reset.</summary>
        public static int shown;
        public event EventHandler<EventArgs> OnAdLoaded;
        readonly string adUnitId;
        bool loaded, destroyed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            Engine.NextFrame(() => { if (destroyed) return; loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); });
        }

        /// <summary>Releases the ad: it neither loads nor shows after this.</summary>
        public void Destroy() { destroyed = true; loaded = false; }

        public void Show()
        {
            if (!loaded) return;
            shown++;
            Debug.Log("Interstitial ad shown: " + adUnitId);
        }
    }
}
