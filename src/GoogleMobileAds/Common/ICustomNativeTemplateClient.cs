/*
 * Declares what a platform client exposes for one custom native template ad: its id, text and
 * image assets by name, clicks and impressions.
 */
#region

using System.Collections.Generic;

using GoogleMobileAds.Api;

#endregion

namespace GoogleMobileAds.Common
{
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
