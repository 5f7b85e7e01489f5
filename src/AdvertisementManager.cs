/*
 * Keeps one ad component alive across scenes that loads a banner and two full-screen ads at
 * startup and shows them on request. Awake makes the first instance Main, requests all three ads
 * and hides the banner; later copies destroy themselves. Both Open methods share one 300-second
 * cooldown and one stored callback. They answer false at once when the cooldown is running or the
 * ad is not loaded. The close handler answers true, then destroys the shown ad and loads a fresh
 * one.
 */
using UnityEngine;

using System;

using GoogleMobileAds.Api;

public class AdvertisementManager : MonoBehaviour
{
    #region KEYS
    private const string RewardedVideoId = "ca-app-pub-0000000000000000/0000000000";
    private const string VideoId = "ca-app-pub-0000000000000000/1111111111";
    private const string BannerId = "ca-app-pub-0000000000000000/2222222222";
    #endregion



    public static AdvertisementManager Main;

    #region VideoAds
    private InterstitialAd RewardedVideoAd;
    private InterstitialAd VideoAd;
    public delegate void VideoAdClosedCallback(bool videoPlayed);

    /// <summary>
    /// The callback of the last Open call; each call replaces the one before, so a close or
    /// refusal answers only the call that asked.
    /// </summary>
    protected VideoAdClosedCallback CallbackFunction;
    private BannerView BannerAd;

    /// <summary>
    /// Starting at -300 lets the first Open pass as soon as Time.time is above zero, since -300 +
    /// 300 = 0 is then below it.
    /// </summary>
    private float LastVideoTime = -300.0f;
    #endregion

    void Awake()
    {
        if (Main == null)
        {
            Main = this;
            DontDestroyOnLoad(this.gameObject);
            RequestBannerAd();
            RequestVideoAd();
            RequestRewardedVideoAd();
            // Hidden right after the load request, so the banner stays off screen until ShowBanner
            // is called.
            BannerAd.Hide();
        }
        else if (Main != this)
        {
            Destroy(this.gameObject);
        }
    }

    private void RequestBannerAd()
    {
        BannerAd = new BannerView(BannerId, new AdSize(265, 40), AdPosition.TopRight);
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice("TEST_DEVICE_ID")
            .Build();

        BannerAd.LoadAd(request);
    }

    public void ShowBanner()
    {
        BannerAd.Show();
    }

    public void HideBanner()
    {
        BannerAd.Hide();
    }

   

    #region VideoAd
    private void RequestVideoAd()
    {
        VideoAd = new InterstitialAd(VideoId);
        VideoAd.OnAdClosed += HandleOnVideoAdClosed;
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice("TEST_DEVICE_ID")
            .Build();
        VideoAd.LoadAd(request);
    }

    private void HandleOnVideoAdClosed(object sender, EventArgs args)
    {
        if (CallbackFunction != null)
            CallbackFunction(true);
        // A shown interstitial is not reused: it is destroyed, and RequestVideoAd builds and loads
        // a new one with its own close subscription.
        VideoAd.Destroy();
        RequestVideoAd();
    }


    public void OpenVideoAd(VideoAdClosedCallback callback, bool forceVideo = false)
    {
        Debug.Log("Show Video");
        CallbackFunction = callback;
        // Example: a show at t = 100 blocks further shows until t passes 400, so a call at 350
        // gets false; forceVideo skips this check but still restarts the cooldown.
        if (forceVideo || LastVideoTime + 300 < Time.time)
        {
            // The cooldown restarts before the load check, so an attempt that finds no loaded ad
            // still blocks the next one for 300 seconds.
            LastVideoTime = Time.time;
            if (VideoAd.IsLoaded())
            {
                Debug.Log("Show Video working");
                VideoAd.Show();
            }
            else
            {
                Debug.Log("Show Video Failed (Loading)");
                CallbackFunction(false);
            }
        }
        else
        {
            Debug.Log("Show Video Failed (Time)");
            CallbackFunction(false);
        }
    }
    #endregion

    #region RewardedVideoAd
    private void RequestRewardedVideoAd()
    {
        RewardedVideoAd = new InterstitialAd(RewardedVideoId);
        RewardedVideoAd.OnAdClosed += HandleOnRewardedVideoAdClosed;
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice("TEST_DEVICE_ID")
            .Build();
        RewardedVideoAd.LoadAd(request);
    }

    private void HandleOnRewardedVideoAdClosed(object sender, EventArgs args)
    {
        if (CallbackFunction != null)
            CallbackFunction(true);
        RewardedVideoAd.Destroy();
        RequestRewardedVideoAd();
    }


    /// <summary>
    /// Same flow as OpenVideoAd on its own ad, but it shares LastVideoTime and CallbackFunction, so
    /// a show of either kind delays the other.
    /// </summary>
    public void OpenRewardedVideoAd(VideoAdClosedCallback callback, bool forceVideo = false)
    {
        Debug.Log("Show rewareded Video");
        CallbackFunction = callback;
        if (forceVideo || LastVideoTime + 300 < Time.time)
        {
            LastVideoTime = Time.time;
            if (RewardedVideoAd.IsLoaded())
            {
                Debug.Log("Show rewareded Video working");
                RewardedVideoAd.Show();
            }
            else
            {
                Debug.Log("Show rewareded Video Failed (Loading)");
                CallbackFunction(false);
            }
        }
        else
        {
            Debug.Log("Show rewareded Video Failed (Time)");
            CallbackFunction(false);
        }
    }
    #endregion
}
