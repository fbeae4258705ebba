// Stand-in for Google Mobile Ads (GoogleMobileAds.Api). Not the ads SDK: no ad server is reachable
// here, so every LoadAd raises OnAdFailedToLoad; Show, Hide and Destroy change nothing else.
using System;

namespace GoogleMobileAds
{
}

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom,
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        /// <summary>
        /// Fails at once, on the calling thread, and never raises OnAdLoaded; the real SDK requests
        /// an ad from the network and reports either outcome later.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            if (OnAdFailedToLoad != null)
            {
                OnAdFailedToLoad(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
        }

        public void Hide()
        {
        }

        public void Destroy()
        {
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            if (OnAdFailedToLoad != null)
            {
                OnAdFailedToLoad(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
        }

        public void Destroy()
        {
        }
    }
}
