// Stand-in for the DeltaDNA SmartAds SDK: a rewarded ad opens, then closes as watched.
using System;
using DeltaDNA;
using UnityEngine;

namespace DeltaDNAAds
{
    public class DDNASmartAds : Singleton<DDNASmartAds>
    {
        public bool IsRewardedAdAvailable()
        {
            // Always true in this stub; the real SDK reports true only once a rewarded ad has
            // loaded.
            return true;
        }
    }

    public class RewardedAd
    {
        private RewardedAd(Engagement engagement)
        {
            Engagement = engagement;
        }

        public Engagement Engagement { get; private set; }

        public event Action OnRewardedAdOpened;
        public event Action<string> OnRewardedAdFailedToOpen;
        public event Action<bool> OnRewardedAdClosed;

        public static RewardedAd Create(Engagement engagement)
        {
            return engagement == null ? null : new RewardedAd(engagement);
        }

        public void Show()
        {
            if (!DDNASmartAds.Instance.IsRewardedAdAvailable())
            {
                if (OnRewardedAdFailedToOpen != null) OnRewardedAdFailedToOpen("no ad available");
                return;
            }
            Debug.Log("DDNASmartAds: rewarded ad " + Engagement.DecisionPoint + " watched");
            if (OnRewardedAdOpened != null) OnRewardedAdOpened();
            if (OnRewardedAdClosed != null) OnRewardedAdClosed(true);
        }
    }
}
