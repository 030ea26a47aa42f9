// Stand-in of Unity Ads (not Unity Ads itself): no ad is ever ready, unless a test's own call to SetReady
// makes it ready and picks the ShowResult that Show hands to the callback. See README.md.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static ShowResult? ready;

        public static void SetReady(ShowResult? result)
        {
            ready = result;
        }

        public static bool IsReady(string placementId)
        {
            return ready != null;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            options.resultCallback(ready ?? ShowResult.Failed);
        }
    }
}
