// Stand-in for Unity's Social API as Google Play Games backs it: records the achievement progress and reports success.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        private static Dictionary<string, double> reportedProgress;

        public static Dictionary<string, double> ReportedProgress
        {
            get
            {
                if (reportedProgress == null)
                {
                    reportedProgress = new Dictionary<string, double>();
                }
                return reportedProgress;
            }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            ReportedProgress[achievementID] = progress;
            Debug.Log("Social: " + achievementID + " " + progress);
            // Always succeeds at once, unlike Unity's platform-backed Social.
            callback(true);
        }
    }
}
