// Stand-in for Unity Ads (ad service, plain): only the members the game's scripts call. It is always ready and a shown ad plays to the end at once.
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
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Number of ads shown so far.</summary>
        public static int StandInShownCount { get; private set; }

        public static bool IsReady(string placementId = null)
        {
            return true;
        }

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            StandInShownCount++;
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(ShowResult.Finished);
        }

        internal static void StandInReset()
        {
            StandInShownCount = 0;
        }
    }
}
