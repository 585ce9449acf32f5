// IGoogleMobileAdsBannerClient.cs
//
// Interface defining banner ad client functionalities.
//
// The specifications of this object are present on the reference page at:
// https://developers.google.com/mobile-ads-sdk/reference/csharp/namespace/GoogleMobileAds

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // This is an internal interface intentionally not included in reference documentation.

    interface IGoogleMobileAdsBannerClient
    {
        // Creates a new BannerView
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        // Loads an ad on the BannerView
        void LoadAd(AdRequest request);

        // Adds the BannerView to view
        void ShowBannerView();

        // Removes the BannerView from view
        void HideBannerView();

        // Destroys the BannerView
        void DestroyBannerView();
    }
}
