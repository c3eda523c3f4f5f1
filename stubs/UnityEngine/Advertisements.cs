// Stand-in for the Unity Ads service (no Unity here, no network): an ad is always ready, and showing one only logs a
// line and reports ShowResult.Finished through ShowOptions.resultCallback at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady() => true;
        public static bool IsReady(string placementId) => true;
        public static void Show() => Show(null, null);
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Ad shown: " + (placementId ?? "default placement"));
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
