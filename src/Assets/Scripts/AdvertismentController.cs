/*
 * Runs rewarded ads through the DeltaDNA engagement flow and tracks a per-reward-type cooldown.
 * RequestAdvertisment asks Engage for a decision, OpenRewardAd shows the ad it returns, and the
 * close handler passes the result and the stored pack to the caller's callback. The inEngagement
 * flag blocks overlapping requests and is cleared on every exit path. The static watchedAds map
 * holds, per reward type, the UTC time the ad becomes available again; it is filled by
 * LoadAdvertismentsWatched or ResetAdvertismentsWatched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;
using DeltaDNA;
using DeltaDNAAds;
public class AdvertismentController : UnitySingleton<AdvertismentController>
{

    private Action<Engagement> watchSmartAd;
    private Action<Exception> smartAdException;
    private Action<bool, PackData> advertismentClosed;
    [HideInInspector]
    public Dictionary<RewardData.ERewardType, DateTime> WatchedAds { get { return watchedAds; } set { watchedAds = value; } }
    /// <summary>
    /// Static, so the pending pack and the cooldown map are shared by every instance of this
    /// component.
    /// </summary>
    private static PackData rewardPack;
    private bool inEngagement;
    private static Dictionary<RewardData.ERewardType, DateTime> watchedAds;


    private static bool isInitialized;
    public override void Awake()
    {
        base.Awake();
        // Only the first instance is kept across scene loads.
        if (!isInitialized)
        {
            DontDestroyOnLoad(gameObject);
            isInitialized = true;
        }

        // Handlers are attached on each Awake, so each instance has its own delegate fields.
        watchSmartAd += OpenRewardAd;
        smartAdException += RewardAdException;
        inEngagement = false;

    }
    public void RequestAdvertisment(Action<bool, PackData> advertismentFinished, string decisionPoint, PackData pack)
    {
        // A request made while one is in progress is dropped silently, and its callback is never
        // called.
        if (!inEngagement)
        {
            rewardPack = pack;
            Engagement engage = new Engagement(decisionPoint);
            // Only the latest caller's callback is kept; it runs from OnRewardAdClosedHandler.
            advertismentClosed = advertismentFinished;
            Singleton<DDNA>.Instance.RequestEngagement(engage, watchSmartAd, smartAdException);
          
         
            inEngagement = true;
        }
       
    }
    void OnRewardAdClosedHandler(bool finishedWatching)
    {
        inEngagement = false;
        // The flag is cleared before the callback runs, so the callback may request another ad.
        advertismentClosed.Invoke(finishedWatching, rewardPack);
    }

    void OnRewardedAdOpenedHandler()
    {
        Debug.Log("Rewarded Ad opened its ad.");
    }

    void OnRewardedAdFailedToOpenHandler(string reason)
    {
        // A failed open does not invoke advertismentClosed, so the caller gets no result.
        inEngagement = false;
        Debug.Log("Rewarded Ad failed to open its ad: " + reason);
    }
    void OpenRewardAd(Engagement engagement)
    {
        var ad = RewardedAd.Create(engagement);
        if (ad != null)
        {
            ad.OnRewardedAdOpened += OnRewardedAdOpenedHandler;
            ad.OnRewardedAdFailedToOpen += OnRewardedAdFailedToOpenHandler;
            ad.OnRewardedAdClosed += OnRewardAdClosedHandler;
            ad.Show();
        }
        else
        {
            // A null ad means Engage chose not to show one; the flag is cleared so a later request
            // can go through.
            inEngagement = false;
            Debug.Log("Engage disabled the rewarded ad from showing.");
        }
    }
    void RewardAdException(Exception exception)
    {
        inEngagement = false;
        Debug.Log("Engage encountered an error: " + exception.Message);
    }
    public bool AdvertismentReady()
    {
        return Singleton<DDNASmartAds>.Instance.IsRewardedAdAvailable() && Application.internetReachability != NetworkReachability.NotReachable;
    }
    public void SaveAdvertismentsWatched(DataController.SAVEPRIORITY priority)
    {
        UnitySingleton<DataController>.Instance.SaveAdvertismentData(priority);
    }
    public bool CanWatchAdForRewardType(RewardData.ERewardType type)
    {
        // A type with no entry has never been watched and is always allowed. The map must already
        // be loaded or reset.
        if (watchedAds.ContainsKey(type))
        {
            DateTime availableOnCompare = watchedAds [type];
            if (availableOnCompare <= DateTime.UtcNow)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    public int TimeUntilAdCanBeWatched(RewardData.ERewardType type, GameUtils.ETimeType timeType)
    {
        if (watchedAds.ContainsKey(type))
        {
            DateTime availableOnCompare = watchedAds[type];
            TimeSpan timespan = availableOnCompare.Subtract(DateTime.UtcNow);
            if (timeType == GameUtils.ETimeType.Minutes)
            {
                // These are components of the span, not totals. With 12 min 30 s left, Minutes
                // gives 12 and Seconds gives 30.
                return timespan.Minutes;
            }
            else if (timeType == GameUtils.ETimeType.Seconds)
            {
                return timespan.Seconds;
            }
        }
        return 0;
    }
    public void WatchedAd(RewardData.ERewardType type)
    {
        DateTime date = DateTime.UtcNow;
        // The stored value is when the type becomes available again, 20 minutes from now in UTC.
        date = date.AddMinutes(20);

        if (watchedAds.ContainsKey(type))
        {
            watchedAds[type] = date; 
        }
        else
        {
            watchedAds.Add(type, date);
        }
        // A watched ad is saved at once, while a reset only queues its save.
        SaveAdvertismentsWatched(DataController.SAVEPRIORITY.INSTANT);
    }
    public void LoadAdvertismentsWatched(Dictionary<RewardData.ERewardType, DateTime> remoteAdvertisments)
    {
        if (remoteAdvertisments == null)
        {
            // Only a FileLoadException falls back to an empty map.
            Exception exception = JsonUtils<Dictionary<RewardData.ERewardType, DateTime>>.Load("watchedads1_21.json", out watchedAds, GameUtils.ELoadType.DynamicData);
            if (exception != null && exception.GetType() == typeof(System.IO.FileLoadException))
            {
                ResetAdvertismentsWatched();
            }
        }
        else
        {

            // Remote data replaces the map by reference.
            watchedAds = remoteAdvertisments;
        }
    }
    public void ResetAdvertismentsWatched()
    {
        if (watchedAds == null)
        {
            watchedAds = new Dictionary<RewardData.ERewardType, DateTime>();
        }
        else
        {
            watchedAds.Clear();
        }

        SaveAdvertismentsWatched(DataController.SAVEPRIORITY.QUEUE);
    }
}
