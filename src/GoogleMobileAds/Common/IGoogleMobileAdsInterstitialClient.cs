// IGoogleMobileAdsInterstitialClient.cs
//
// Interface defining interstitial ad client functionalities.
//
// The specifications of this object are present on the reference page at:
// https://developers.google.com/mobile-ads-sdk/reference/csharp/namespace/GoogleMobileAds

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // This is an internal interface intentionally not included in reference documentation.

    interface IGoogleMobileAdsInterstitialClient
    {
        // Creates a new InterstitialAd
        void CreateInterstitialAd(string adUnitId);

        // Loads an ad on the InterstitialAd
        void LoadAd(AdRequest request);

        // Checks if an InterstitialAd is loaded.
        bool IsLoaded();

        // Shows the InterstitialAd
        void ShowInterstitial();

        // Destroys the InterstitialAd
        void DestroyInterstitial();
    }
}
