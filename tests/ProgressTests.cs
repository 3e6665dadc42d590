/*
 * Checks saving through the controllers: when queued and instant saves reach the json files in the
 * save folder, how Start reloads them, how ResetAllData restores defaults, and how a
 * SaveDataBundle survives a trip through bytes. Run("wait n") lets time pass so pending saves can
 * be written, SavedFile reads a written file back, and Start loads the program again from the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameData;
using Xunit;
using static GameUtils;

public class ProgressTests : GameTest
{
    [Fact]
    public void ProgressIsSavedAndComesBackAtTheNextStart()
    {
        // A new game has only artillery unlocked, at rank 0, with 500 credits, and six seconds are
        // enough for those credits to be written.
        Assert.Equal(new List<BaseID> { BaseID.ARTILLERY }, UnitySingleton<WeaponController>.Instance.UnlockedWeapons);
        Assert.Equal(0, UnitySingleton<UpgradeController>.Instance.GetWeaponRankLevel(BaseID.ARTILLERY));
        Assert.Equal(500, UnitySingleton<CurrencyController>.Instance.Credits);
        Run("wait 6");
        Assert.Contains("\"credits\": 500", SavedFile("currency1_21.json"));

        // A queued save is not written at once: two seconds after the change the file still holds
        // 500, and only after six seconds in all does it hold 500 − 120 = 380.
        UnitySingleton<CurrencyController>.Instance.ModifyCreditsAmount(-120, CreditsSource.WeaponUnlocked, DataController.SAVEPRIORITY.QUEUE);
        Run("wait 2");
        Assert.Contains("\"credits\": 500", SavedFile("currency1_21.json"));
        Run("wait 4");
        Assert.Contains("\"credits\": 380", SavedFile("currency1_21.json"));
        // each save adds the time played since the one before it
        TimeSpan played = TimeSpan.Parse((string)Newtonsoft.Json.Linq.JObject.Parse(SavedFile("localinfo1_29.json"))["TotalPlayedTime"]);
        // The test waited 6 + 2 + 4 = 12 seconds, so at least 10 must be recorded, and never more
        // than the time since startup.
        Assert.InRange(played.TotalSeconds, 10, UnityEngine.Time.realtimeSinceStartup);

        Start();
        Assert.Equal(380, UnitySingleton<CurrencyController>.Instance.Credits);
    }

    [Fact]
    public void AnInstantSaveIsWrittenAtTheNextFrame()
    {
        // After the first six seconds, completing the daily and waiting only 0.1 s is enough for
        // today's UTC date to appear in the daily file.
        Run("wait 6");
        UnitySingleton<DailyController>.Instance.CompleteDaily();
        Run("wait 0.1");
        Assert.Contains(DateTime.UtcNow.Date.ToString("yyyy-MM-dd"), SavedFile("daily1_30.json"));
    }

    [Fact]
    public void ResetAllDataReturnsEveryOwnerToItsDefaults()
    {
        // Each line moves one owner of saved data away from its default, so the reset can be seen
        // on all of them; the file written afterwards holds 500 credits again.
        UnitySingleton<CurrencyController>.Instance.ModifyCreditsAmount(-500, CreditsSource.WeaponUnlocked, DataController.SAVEPRIORITY.QUEUE);
        UnitySingleton<CardsController>.Instance.AddWeaponCard(BaseID.FLAK, EWeaponUpgrade.AIR, 3);
        UnitySingleton<WeaponController>.Instance.UnlockWeapon(BaseID.FLAK, false);
        UnitySingleton<UpgradeController>.Instance.UpgradeWeapon(BaseID.ARTILLERY, EWeaponUpgrade.HEALTH, true);
        UnitySingleton<AdvertismentController>.Instance.WatchedAd(RewardData.ERewardType.Pack);
        UnitySingleton<LeaderboardController>.Instance.SubmitScore("laststand", 40);

        UnitySingleton<DataController>.Instance.ResetAllData();

        Assert.Equal(500, UnitySingleton<CurrencyController>.Instance.Credits);
        Assert.Equal(0, UnitySingleton<CardsController>.Instance.GetWeaponCards(BaseID.FLAK, EWeaponUpgrade.AIR));
        Assert.Equal(new List<BaseID> { BaseID.ARTILLERY }, UnitySingleton<WeaponController>.Instance.UnlockedWeapons);
        Assert.Equal(0, UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(BaseID.ARTILLERY, EWeaponUpgrade.HEALTH));
        Assert.True(UnitySingleton<AdvertismentController>.Instance.CanWatchAdForRewardType(RewardData.ERewardType.Pack));
        Assert.Equal(0, UnitySingleton<LeaderboardController>.Instance.GetHighScore("laststand"));
        Run("wait 6");
        Assert.Contains("\"credits\": 500", SavedFile("currency1_21.json"));
    }

    [Fact]
    public void ASaveBundleCarriesEveryPartThroughBytes()
    {
        // Files written before Start are loaded as saved progress, giving known operation,
        // challenge and last stand values to look for in the bundle.
        File.WriteAllText(Path.Combine(SaveFolder, "operations1_29.json"), "[ { \"operationID\": 1, \"completed\": true } ]");
        File.WriteAllText(Path.Combine(SaveFolder, "challenges1_21.json"), "[ { \"challengeID\": 1, \"completed\": true, \"bestScore\": 30 } ]");
        File.WriteAllText(Path.Combine(SaveFolder, "laststands1_21_2.json"), "[ { \"lastStandID\": 101, \"bestRound\": 4 } ]");
        Start();
        UnitySingleton<CardsController>.Instance.AddWeaponCard(BaseID.MISSILE, EWeaponUpgrade.SPEED, 4);
        UnitySingleton<LeaderboardController>.Instance.SubmitScore("laststand", 12);
        UnitySingleton<AdvertismentController>.Instance.WatchedAd(RewardData.ERewardType.Pack);

        // A new bundle takes the current state, including the cards, score and ad added just
        // above; after the trip through bytes every part must still match, and an empty array
        // gives null.
        byte[] bytes = DataController.SaveDataBundle.ToByteArray(new DataController.SaveDataBundle());
        DataController.SaveDataBundle bundle = DataController.SaveDataBundle.FromByteArray(bytes);

        Assert.Equal(UnitySingleton<AchievementController>.Instance.Achievements.Count, bundle.Achievement.Count);
        Assert.Equal(30, bundle.Challenge.Single().bestScore);
        // Single with a predicate picks the entry with ID 101 from whatever else the list holds.
        Assert.Equal(4, bundle.LastStand.Single(lastStand => lastStand.lastStandID == 101).bestRound);
        Assert.Equal(1, bundle.Operation.Single().operationID);
        Assert.Equal(5, bundle.Consumable.unlockLevels.Count);
        Assert.Equal(500, bundle.Currency.credits);
        Assert.Equal(4, bundle.Card[BaseID.MISSILE][EWeaponUpgrade.SPEED]);
        Assert.Equal(0, bundle.Upgrade[BaseID.ROCKETS][EWeaponUpgrade.HEALTH]);
        Assert.True(bundle.Advertisment.ContainsKey(RewardData.ERewardType.Pack));
        Assert.Equal(new List<BaseID> { BaseID.ARTILLERY }, bundle.Weapon);
        Assert.Equal(12, bundle.Leaderboard.highScores["laststand"]);
        Assert.Equal(DateTime.MinValue, bundle.Daily.lastCompletedDay);
        Assert.Null(DataController.SaveDataBundle.FromByteArray(new byte[0]));
    }

    [Fact]
    public void AWatchedAdRewardsThePackAndWaitsTwentyMinutesAcrossRestarts()
    {
        AdvertismentController ads = UnitySingleton<AdvertismentController>.Instance;
        PackData pack = UnityEngine.ScriptableObject.CreateInstance<PackData>();
        bool watched = false;
        PackData rewarded = null;

        // The callback receives whether the ad finished and the pack to grant; WatchedAd completes
        // the request, and the pack reward is then blocked for about 20 minutes, the range
        // allowing for time already passed.
        ads.RequestAdvertisment((finished, rewardPack) => { watched = finished; rewarded = rewardPack; }, "freePack", pack);
        ads.WatchedAd(RewardData.ERewardType.Pack);

        Assert.True(watched);
        Assert.Same(pack, rewarded);
        Assert.False(ads.CanWatchAdForRewardType(RewardData.ERewardType.Pack));
        Assert.InRange(ads.TimeUntilAdCanBeWatched(RewardData.ERewardType.Pack, ETimeType.Minutes), 19, 20);
        // The short wait lets the block be saved, so it still holds after the program starts
        // again.
        Run("wait 0.1");

        Start();
        Assert.False(UnitySingleton<AdvertismentController>.Instance.CanWatchAdForRewardType(RewardData.ERewardType.Pack));
    }
}
