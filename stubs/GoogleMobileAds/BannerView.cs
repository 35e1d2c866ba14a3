// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.BannerView: a banner of a unit id at a screen position.
namespace GoogleMobileAds.Api
{
    public class BannerView : Ad
    {
        protected override string Kind => "banner";

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            unitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load(unitId);
        }
    }
}
