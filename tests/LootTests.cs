using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameUtils;

/// <summary>
/// Loot, consumables, the buildings' production and the boosters, in battles entered from the menu as the start program loads it.
/// </summary>
public class LootTests : GameTest
{
    static CurrencyController Currency => UnitySingleton<CurrencyController>.Instance;

    /// <summary>
    /// Every consumable unlocked, as a player who has reached their levels.
    /// </summary>
    void UnlockAllConsumables()
    {
        // Written before Start, so the new start reads every consumable as unlocked, with none in
        // stock.
        File.WriteAllText(Path.Combine(SaveFolder, "consumables1_21.json"),
            "{ \"amounts\": { \"Repair\": 0, \"Reload\": 0, \"Pulse\": 0, \"Slower\": 0, \"OhShit\": 0 }, \"unlocked\": [0, 1, 2, 3, 4] }");
        Start();
    }

    /// <summary>
    /// The player shoots down every enemy but the bonus units every half second, for the time given.
    /// </summary>
    void Hold(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.5f)
        {
            // Convoys and transports are spared, so no stray loot interferes with what the test
            // checks.
            foreach (MovingEnemyObject enemy in Alive.Where(e => e.EnemyData.enemyType != UnitType.CONVOY && e.EnemyData.enemyType != UnitType.TRANSPORT))
            {
                enemy.ReceiveDamage(1000, true);
            }
            Run("wait 0.5");
        }
    }

    /// <summary>
    /// A transport plane shot down there; the icon of the loot it drops.
    /// </summary>
    string droppedLoot;

    string ShootDownTransport(float x, float y)
    {
        Enemies.SpawnEnemy(UnitType.TRANSPORT, new Vector3(x, y, 0), true, true);
        // The last transport in Alive is the one just spawned.
        Alive.Last(e => e.EnemyData.enemyType == UnitType.TRANSPORT).ReceiveDamage(1000, true);
        Match dropped = Regex.Match(Run("wait 1.6", "show Loot"), @"(Loot \d+) \[button\]\n +LootImage \[image Loot(Credits|Gold|MatchBoost|Drone)Icon\]");
        // Set as a side effect; it is empty when nothing matched.
        droppedLoot = dropped.Groups[1].Value;
        return dropped.Groups[2].Value;
    }

    /// <summary>
    /// Whether the enemy shows all the time while the time given passes.
    /// </summary>
    bool ShowsThroughout(MovingEnemyObject enemy, float seconds)
    {
        bool shown = true;
        // Float steps of 0.1 can run one step more than seconds / 0.1.
        for (float t = 0; t < seconds; t += 0.1f)
        {
            Run("wait 0.1");
            shown &= enemy.GetComponent<SpriteRenderer>().enabled;
        }
        return shown;
    }

    static float ProductionBar(string building) => GameObject.Find(building + "/ConsumablePanel/ConsumableRegen").GetComponent<Image>().fillAmount;

    [Fact]
    public void ABuildingProducesItsConsumableOnATimerScaledByTheDifficultyAndShowsItsPanelAgainOnceCollected()
    {
        // the second last stand is hard: the city's repair comes every 30 s * 1.25
        Run("wait 1", "click LastStandButton", "click LastStand 2", "click DismissLastStandInfoButton", "wait 0.5");
        for (int period = 0; period < 2; period++)
        {
            Hold(30);
            // The 37.5 s period has about 7 s left: 7 / 37.5 is roughly 0.19.
            Assert.InRange(ProductionBar("CITY"), 0.15f, 0.25f);
            Assert.DoesNotContain("Loot 1", Run("show Loot"));

            string produced = Run("wait 7.5", "show Loot", "show CITY");
            Assert.Contains("Loot 1 [button]\n    LootImage [image LootRepairIcon]", produced);
            Assert.DoesNotContain("ConsumablePanel", produced);

            string collected = Run("click Loot 1", "show CITY");
            Assert.Contains("ConsumablePanel\n    ConsumableImage [image ConsumableRepairIcon]", collected);
            // Collecting the loot restarts the timer, so the bar shows full again.
            Assert.InRange(ProductionBar("CITY"), 0.95f, 1.0f);
        }
    }

    [Fact]
    public void LootABonusUnitDropsIsCollectedWithAClickOrDisappearsInTime()
    {
        Run("wait 1", "click Operation 1", "wait 1");
        var texts = new Dictionary<string, string>();
        var earned = new Dictionary<string, int> { ["Credits"] = 0, ["Gold"] = 0 };
        int drops = 0;
        while (texts.Count < 4)
        {
            string loot = ShootDownTransport(300, 300);
            drops++;
            // Clicked at once, so the loot never gets to vanish.
            texts[loot] = Run("click " + droppedLoot, "show FlyingTexts");
            if (earned.ContainsKey(loot))
            {
                earned[loot] += int.Parse(Regex.Match(texts[loot], @"GoldText ""\+(\d+)""").Groups[1].Value);
            }
        }

        // On this difficulty credits loot is 25 to 50.
        Assert.Matches(@"Credits \[image IconCredit\]\n    GoldText ""\+(2[5-9]|[34]\d|50)""", texts["Credits"]);
        Assert.Matches(@"Gold \[image IconGold\]\n    GoldText ""\+[12]""", texts["Gold"]);
        Assert.Matches(@"DamageText ""(Damage|Projectile speed|Ammo regeneration) boost!""", texts["MatchBoost"]);

        // loot left on the field holds the wave back until it disappears
        ShootDownTransport(300, 300);
        Assert.False(Enemies.HasClearedAllLoot());
        Assert.Contains(droppedLoot, Run("wait 6", "show Loot"));
        // Loot vanishes between 7.6 s and 8.1 s after the kill.
        Assert.DoesNotContain(droppedLoot, Run("wait 0.5", "show Loot"));
        Assert.True(Enemies.HasClearedAllLoot());

        // the battle's earnings are paid when it ends: 50 credits a transport, and the loot
        Waves.EndBattle(false);
        Run("wait 1");
        // 20 is the starting gold.
        Assert.Equal(20 + earned["Gold"], Currency.Gold);
        // drops + 1 adds the transport shot down at 898; with 5 drops that is 500 + 300 + the
        // credits looted.
        Assert.Equal(500 + 50 * (drops + 1) + earned["Credits"], Currency.Credits);
    }

    [Fact]
    public void EachConsumableCollectedShowsItsEffectOnTheField()
    {
        UnlockAllConsumables();
        Run("wait 1", "click Operation 1", "wait 1");
        Dictionary<BaseID, GameObject> bases = UnitySingleton<BaseController>.Instance.Bases;
        void Produce(BaseID building) => bases[building].GetComponent<BuildingObject>().SpawnConsumable();

        // repair: health back to every base, up to its most
        Base(BaseID.CITY).ReceiveDamage(60);
        Produce(BaseID.CITY);
        string repaired = Run("click Loot 1", "show FlyingTexts");
        // 150 - 60 + 50 gives 140.
        Assert.Equal(140, Base(BaseID.CITY).Health);
        Assert.Contains("DamageText \"+50\"", repaired);

        // reload: twice the starting ammo, in a burst
        Run("tap 500 800", "wait 0.6", "tap 520 800");
        // 5 - 2 gives 3.
        Assert.Contains("AmmoValue \"3\"", Run("show ARTILLERY"));
        Produce(BaseID.AMMODEPOT);
        // 3 + 10 gives 13, twice the starting 5.
        Assert.Contains("AmmoValue \"13\"", Run("click Loot 1", "wait 2", "show ARTILLERY"));

        // pulse: from the radar, it shows the enemies it reaches for five seconds, longer than the sweep does
        Enemies.SpawnEnemy(UnitType.HELICOPTER, new Vector3(1850, 100, 0), true, true);
        MovingEnemyObject helicopter = Alive.Last();
        Produce(BaseID.RADARSTATION);
        Run("click Loot 1", "wait 2");
        Assert.True(ShowsThroughout(helicopter, 4.5f));

        // slower: the enemies move at half their speed
        Vector3 before = helicopter.transform.position;
        Run("wait 1");
        float normal = Vector3.Distance(before, helicopter.transform.position);
        Produce(BaseID.JAMMER);
        before = helicopter.transform.position;
        Run("click Loot 1", "wait 1");
        Assert.InRange(Vector3.Distance(before, helicopter.transform.position) / normal, 0.45f, 0.55f);

        // air strike: an explosion on every enemy on the field
        int enemies = Alive.Count;
        Produce(BaseID.AIRFIELD);
        string struck = Run("click Loot 1", "wait 0.1", "show Explosions", "show FlyingTexts");
        Assert.Equal(enemies, Regex.Matches(struck, "DamageText \"100\"").Count);
        Assert.True(helicopter.IsDead);

        // every building shows its production again
        foreach (BaseID building in new[] { BaseID.CITY, BaseID.AMMODEPOT, BaseID.RADARSTATION, BaseID.JAMMER, BaseID.AIRFIELD })
        {
            Assert.Contains("ConsumablePanel", Run("show " + building));
        }

        // drone: where its loot was, it shows the enemies within its sight radius
        while (ShootDownTransport(1700, 950) != "Drone")
        {
            Run("click Loot 1");
        }
        Assert.Contains("Drone(Clone) [sprite Drone at 1700 950]", Run("click Loot 1", "wait 1", "show RadarScanMask"));
        // About 106 units from the drone at 1700,950, inside its sight radius.
        Enemies.SpawnEnemy(UnitType.HELICOPTER, new Vector3(1780, 1020, 0), true, true);
        Assert.True(ShowsThroughout(Alive.Last(), 4.5f));
    }

    [Fact]
    public void ARunningBoosterPackChangesTheWeaponsStatsInTheUpgradeScreenAndInBattle()
    {
        string upgrades = Run("wait 1", "click StoreButton", "click GoldPacksButton", "click DefensiveBoosterPack", "click UpgradesButton", "click ArtilleryButton", "show WeaponSubFolder");
        Assert.Contains("textUpgradeName \"Starting ammo\"\n    textUpgradeValue \"7\"", upgrades);
        Assert.Contains("textUpgradeName \"Health\"\n    textUpgradeValue \"125\"", upgrades);
        // 20 - 15 leaves 5, so the pack costs 15.
        Assert.Equal(5, Currency.Gold);

        // too little gold for another: the popup says how much, and leads to the gold store
        string popup = Run("click StoreButton", "click OffensiveBoosterPack", "show NotEnoughCurrencyPanel", "click GoToGoldStoreButton", "show StoreFolder");
        Assert.Contains("goldAmount \"10\"\n  goldIcon [image IconGold]", popup);
        Assert.Contains("GoldPacksActiveTab", popup);
        Assert.Equal(5, Currency.Gold);

        Assert.Contains("AmmoValue \"7\"", Run("click PlayButton", "click Operation 1", "wait 1", "show ARTILLERY"));
        Assert.Equal(125, Base(BaseID.ARTILLERY).Health);
    }

    [Fact]
    public void ABoosterPackRunsForADayAndABoosterBoughtAgainRunsAfterIt()
    {
        // 20 + 10 gives 30 gold, enough for two packs at 15.
        Currency.ModifyGoldAmount(10, GoldSource.LootReward, DataController.SAVEPRIORITY.QUEUE);
        Run("wait 1", "click StoreButton", "click GoldPacksButton", "click DefensiveBoosterPack", "click DefensiveBoosterPack");
        Dictionary<BoosterController.EBoosterPackType, DateTime> endTimes = UnitySingleton<PackController>.Instance.PackSave.boosterEndTimes;
        // The second pack runs after the first: 24 h + 24 h gives an end 48 h away.
        Assert.InRange(endTimes[BoosterController.EBoosterPackType.Defensive], DateTime.UtcNow.AddHours(47.9), DateTime.UtcNow.AddHours(48));

        // Moved a second into the past, so the booster has expired.
        endTimes[BoosterController.EBoosterPackType.Defensive] = DateTime.UtcNow.AddSeconds(-1);
        string upgrades = Run("click UpgradesButton", "click ArtilleryButton", "show WeaponSubFolder");
        Assert.Contains("textUpgradeName \"Starting ammo\"\n    textUpgradeValue \"5\"", upgrades);
        Assert.Contains("AmmoValue \"5\"", Run("click PlayButton", "click Operation 1", "wait 1", "show ARTILLERY"));
    }

    [Fact]
    public void CreditsLootIsRolledByTheDifficultyAndTheCreditsBoosterAddsHalfOfIt()
    {
        Run("wait 1", "click StoreButton", "click GoldPacksButton", "click CreditsBoosterPack",
            "click PlayButton", "click LastStandButton", "click LastStand 2", "click DismissLastStandInfoButton", "wait 1");
        var values = new List<int>();
        while (values.Count < 3)
        {
            bool isCredits = ShootDownTransport(300, 300) == "Credits";
            string shown = Run("click " + droppedLoot, "show FlyingTexts");
            if (isCredits)
            {
                values.Add(int.Parse(Regex.Match(shown, @"GoldText ""\+(\d+)""").Groups[1].Value));
            }
            Hold(2);
        }
        // hard: 40 to 75, and half as much again
        Assert.All(values, value => Assert.InRange(value, 60, 113));
    }

    [Fact]
    public void TheMatchBoostLastsForTheRestOfTheBattleOnly()
    {
        Run("wait 1", "click Operation 1", "wait 1");
        while (ShootDownTransport(300, 300) != "MatchBoost")
        {
            Run("click Loot 1", "wait 2");
        }
        Run("click Loot 1", "wait 2");

        // the artillery's 10 air damage, half again, and halved off the explosion's centre
        Enemies.SpawnEnemy(UnitType.HELICOPTER, new Vector3(760, 560, 0), true, true);
        Assert.Contains("DamageText \"8\"", Run("tap 760 560", "wait 1", "show FlyingTexts"));

        Run("scene Menu", "wait 1", "click Operation 1", "wait 1");
        Enemies.SpawnEnemy(UnitType.HELICOPTER, new Vector3(760, 560, 0), true, true);
        // Without the boost: 10, halved off the centre, gives 5.
        Assert.Contains("DamageText \"5\"", Run("tap 760 560", "wait 1", "show FlyingTexts"));
    }
}
