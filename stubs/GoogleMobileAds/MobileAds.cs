// Stand-in for Google Mobile Ads' GoogleMobileAds.Api.MobileAds: the SDK start-up, which the stand-in ads do not need.
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }
}
