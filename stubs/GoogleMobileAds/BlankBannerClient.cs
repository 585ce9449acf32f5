// Stand-in for the ad service's native banner client: shows nothing and logs each ad request.
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    class BlankBannerClient : IGoogleMobileAdsBannerClient
    {
        private string adUnitId;
        private AdSize adSize;
        private AdPosition position;

        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.adSize = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Banner ad request: unit " + adUnitId + ", " + adSize + " at " + position + ", " + request);
        }

        /// <summary>
        /// Show, hide and destroy are empty here; platform clients act on the native banner.
        /// </summary>
        public void ShowBannerView()
        {
        }

        public void HideBannerView()
        {
        }

        public void DestroyBannerView()
        {
        }
    }
}
