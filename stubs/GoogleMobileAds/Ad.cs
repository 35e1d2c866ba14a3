// Stand-in only (Google Mobile Ads has no such class): what BannerView, InterstitialAd and RewardBasedVideoAd share.
// A load with a non-empty unit id succeeds and raises OnAdLoaded at once; an empty id raises OnAdFailedToLoad.
// Show prints one line naming the ad, then the ad counts as closed: it raises OnAdClosed and must be loaded again.
using System;

namespace GoogleMobileAds.Api
{
    public abstract class Ad
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        protected string unitId;
        bool loaded;

        protected abstract string Kind { get; }

        protected void Load(string adUnitId)
        {
            unitId = adUnitId;
            loaded = false;
            if (string.IsNullOrEmpty(adUnitId))
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad unit id for the " + Kind });
                return;
            }
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Console.WriteLine("[ads] Showing " + Kind + " " + unitId);
            Shown();
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Shown()
        {
        }

        public void Destroy()
        {
            loaded = false;
        }
    }
}
