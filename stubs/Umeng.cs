/*
 * Stand-in for the Umeng analytics SDK, which can't be had here: each call is written to the
 * output.
 */
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => Debug.Log("Umeng.Analytics.StartWithAppKeyAndChannelId: " + appKey + ", " + channelId);
        public static void PageBegin(string pageName) => Debug.Log("Umeng.Analytics.PageBegin: " + pageName);
        public static void PageEnd(string pageName) => Debug.Log("Umeng.Analytics.PageEnd: " + pageName);
    }

    public static class GA
    {
        public static void StartLevel(string level) => Debug.Log("Umeng.GA.StartLevel: " + level);
    }
}
