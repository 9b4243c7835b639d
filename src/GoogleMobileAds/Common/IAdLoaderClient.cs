#region

using System;

using GoogleMobileAds.Api;

#endregion

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Platform client behind an ad loader; after LoadAd, results arrive only through the two
    /// events.
    /// </summary>
    public interface IAdLoaderClient
    {
        // An event that is triggered when an ad failed to load.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // An event that is triggered when an ad is loaded into a custom native ad.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Call to start loading ads.
        void LoadAd(AdRequest request);
    }
}
