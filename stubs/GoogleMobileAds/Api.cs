// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): ads load at once without network; Show logs, and an interstitial closes on the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { TopRight }

    public class AdSize
    {
        /// <summary>
        /// Width and height are dropped in this stub, unlike the real AdSize, which keeps them.
        /// </summary>
        public AdSize(int width, int height) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        private readonly string adUnitId;

        /// <summary>
        /// Size and position are ignored here too.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { Debug.Log("[Ads] banner " + adUnitId + " loaded"); }
        public void Show() { Debug.Log("[Ads] banner " + adUnitId + " shown"); }
        public void Hide() { Debug.Log("[Ads] banner " + adUnitId + " hidden"); }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request) { loaded = true; Debug.Log("[Ads] interstitial " + adUnitId + " loaded"); }
        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Debug.Log("[Ads] interstitial " + adUnitId + " shown");
            Engine.Schedule(0f, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy() { loaded = false; }
    }
}
