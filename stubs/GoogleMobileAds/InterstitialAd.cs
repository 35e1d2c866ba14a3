// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.InterstitialAd: a full-screen ad of a unit id.
namespace GoogleMobileAds.Api
{
    public class InterstitialAd : Ad
    {
        protected override string Kind => "interstitial";

        public InterstitialAd(string adUnitId)
        {
            unitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load(unitId);
        }
    }
}
