// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.RewardBasedVideoAd: the one rewarded video; watched to the end, it rewards one coin.
using System;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;

        protected override string Kind => "rewarded video";

        RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load(adUnitId);
        }

        protected override void Shown()
        {
            OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
        }
    }
}
