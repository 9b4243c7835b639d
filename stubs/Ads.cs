// Stand-ins for the ad services: Unity Ads (UnityEngine.Advertisements), which plays no video and answers
// ShowResult.Finished; the AdMob controller of the scene, whose SceneLoading does nothing; and the Google Mobile Ads
// types that src/GoogleMobileAds names.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions showOptions) => showOptions.resultCallback(ShowResult.Finished);
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest { }
    public class AdFailedToLoadEventArgs : EventArgs { }
    public class CustomNativeEventArgs : EventArgs { }
}

public class AdmobController
{
    public static AdmobController Instance { get; } = new AdmobController();

    // No banners or interstitials here to hide or load between screens.
    public void SceneLoading() { }
}
