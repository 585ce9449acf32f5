// Stand-in for the ad service's banner view: no ad service is reached; it works through a blank
// banner client, and a load succeeds at once.
using System;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        private readonly IGoogleMobileAdsBannerClient client = new BlankBannerClient();

        public event EventHandler<EventArgs> AdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            client.CreateBannerView(adUnitId, adSize, position);
        }

        public void LoadAd(AdRequest request)
        {
            client.LoadAd(request);
            if (AdLoaded != null)
            {
                AdLoaded(this, EventArgs.Empty);
            }
        }
    }
}
