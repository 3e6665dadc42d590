/*
 * Plays whole battles through the player's text lines and checks what they leave behind. The lines
 * are clicks, taps, presses and releases at screen points, waits in seconds, scene changes, option
 * settings and "show" dumps of the object tree. Each test starts from the fresh launch that the
 * base class makes in its constructor. Direct calls into the controllers build the situations that
 * play would take long to reach: unlocking weapons, spawning enemies and damaging units or bases.
 * The asserts then read the dumped text, the controllers' state and the JSON save files. Fight and
 * WaitWhileInBattle keep running waits until the battle scene is left.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameUtils;

/// <summary>
/// Battles entered from the menu as the start program loads it, driven with the player's lines.
/// </summary>
public class BattleTests : GameTest
{
    /// <summary>
    /// Read from the singleton on every use rather than kept in a field, so after a restart it goes
    /// through the singleton as it stands then.
    /// </summary>
    static WeaponController Weapons => UnitySingleton<WeaponController>.Instance;
    /// <summary>
    /// Fight, WaitWhileInBattle and the polling loops test this to stop once the game has left the
    /// battle scene, on victory or defeat.
    /// </summary>
    static bool InBattle => SceneManager.GetActiveScene().name == FlowStateController.BATTLE_SCENE;

    /// <summary>
    /// The player taps the first enemy alive every half second, until the battle ends or the time is up.
    /// </summary>
    void Fight(float seconds)
    {
        // t counts the waits, not real time, so Fight(200) makes at most 400 passes and stops
        // early once the scene changes.
        for (float t = 0; t < seconds && InBattle; t += 0.5f)
        {
            // Alive is a fresh list without dead enemies, so a tap never aims at an enemy that is
            // killed but still listed.
            MovingEnemyObject enemy = Alive.FirstOrDefault();
            if (enemy != null)
            {
                // The format drops the decimals, so an enemy at x 759.6 is tapped at "760".
                Run($"tap {enemy.transform.position.x:0} {enemy.transform.position.y:0}");
            }
            Run("wait 0.5");
        }
    }

    /// <summary>
    /// Lets the enemies come, without firing, until the battle ends or the time is up.
    /// </summary>
    void WaitWhileInBattle(float seconds)
    {
        // One second a pass, so WaitWhileInBattle(600) runs at most 600 one-second waits.
        for (float t = 0; t < seconds && InBattle; t += 1)
        {
            Run("wait 1");
        }
    }

    [Fact]
    public void CampaignLastStandAndDailyBattlesAreEnteredFromTheMenu()
    {
        // A fresh save lists only the first operation, as the next two asserts check.
        string menu = Run("wait 1", "show OperationList");
        Assert.Contains("Operation 1 [button]\n    Text \"Operation 1\"", menu);
        Assert.DoesNotContain("Operation 2", menu);

        // Clicking the operation goes straight into the battle, with no loading screen in the
        // dump.
        string campaign = Run("click Operation 1", "wait 1", "show");
        Assert.Equal(ChallengeData.EChallengeType.Operation, Waves.CurrentChallengeType);
        Assert.DoesNotContain("LoadingScreen", campaign);
        // one weapon and one position: the artillery is placed by itself
        Assert.Contains("ARTILLERY\n      WeaponIconTop [sprite WeaponArtilleryTop at 760 420]", campaign);
        Assert.Contains("BaseName \"Artillery\"\n        AmmoValue \"5\"", campaign);
        Assert.Contains("BaseName \"City\"", campaign);

        // A last stand goes through its info panel, which must be dismissed before the battle
        // starts.
        string lastStand = Run("scene Menu", "wait 1", "click LastStandButton", "click LastStand 1", "show LastStandInfoPanel", "click DismissLastStandInfoButton", "wait 1");
        Assert.Contains("BossDesc \"Hold out as long as you can", lastStand);
        Assert.True(InBattle);
        Assert.Equal(ChallengeData.EChallengeType.LastStand, Waves.CurrentChallengeType);

        // "scene Menu" leaves the running battle, so each kind of battle is entered from a fresh
        // menu.
        Run("scene Menu", "wait 1", "click EventsButton", "click Daily", "wait 1");
        Assert.True(InBattle);
        Assert.Equal(ChallengeData.EChallengeType.Daily, Waves.CurrentChallengeType);
    }

    [Fact]
    public void TheSelectionPanelListsTheUnlockedWeaponsAndPlacesTheOneClicked()
    {
        Run("wait 1");
        // With a second weapon unlocked, the placement is no longer automatic and the selection
        // panel appears.
        Weapons.UnlockWeapon(BaseID.FLAK, false);

        string panel = Run("click Operation 1", "wait 1", "show WeaponSelectionPanel");
        Assert.Equal("WeaponSelectionPanel\n  ARTILLERY [button]\n    IconWeaponRank [image gs_weaponLvl_1]\n    TextWeaponRank \" Lv. 0\"\n" +
            "  FLAK [button]\n    IconWeaponRank [image gs_weaponLvl_1]\n    TextWeaponRank \" Lv. 0\"\n", panel);
        // Two positions match the two entries in the panel.
        Assert.Equal(2, Object.FindObjectsOfType<WeaponPositionObject>().Length);
        Run("wait 3");
        // No enemy is alive three seconds in, while the choice is still open.
        Assert.Empty(Enemies.AliveEnemies);

        // The first weapon clicked takes the position at 760,420 and leaves the panel, as the next
        // three asserts check.
        string second = Run("click WeaponSelectionPanel/FLAK", "wait 0.5", "show WeaponSelectionPanel");
        Assert.DoesNotContain("FLAK", second);
        Assert.Contains("ARTILLERY [button]", second);
        Assert.Equal(new Vector3(760, 420, 0), GameObject.Find("FLAK").transform.position);

        string placed = Run("click WeaponSelectionPanel/ARTILLERY", "wait 0.5", "show WeaponSelectionPanel");
        // Placing the last weapon closes the panel, so "show" fails and its output starts with
        // "error:".
        Assert.StartsWith("error: show WeaponSelectionPanel", placed);
        Assert.Equal(new Vector3(1160, 420, 0), GameObject.Find("ARTILLERY").transform.position);
        Run("wait 3");
        // Enemies come only once every position is filled.
        Assert.NotEmpty(Enemies.AliveEnemies);
    }

    [Fact]
    public void ATapNearAWeaponSelectsItElsewhereItFiresWithinItsAmmoAndCooldown()
    {
        Run("wait 1");
        Weapons.UnlockWeapon(BaseID.FLAK, false);
        // The artillery is placed last, and it is the weapon selected afterwards.
        Run("click Operation 1", "wait 1", "click WeaponSelectionPanel/FLAK", "click WeaponSelectionPanel/ARTILLERY", "wait 1");
        Assert.Equal(BaseID.ARTILLERY, Weapons.SelectedWeaponID);

        // This point is 10 and 20 units from the flak at 760,420, close enough to select it
        // instead of firing.
        Run("tap 770 440");
        Assert.Equal(BaseID.FLAK, Weapons.SelectedWeaponID);
        Assert.Contains("AmmoValue \"6\"", Run("show FLAK"));

        // Two taps in a row fire only once: the ammo drops by one and a single explosion shows,
        // with the miss image because no enemy is there.
        string fired = Run("tap 500 800", "tap 520 800", "show FLAK", "wait 1", "show Explosions");
        Assert.Contains("AmmoValue \"5\"", fired);
        Assert.Contains("Explosion(Clone)\n    gs_explosionCircle00 [image gs_miss00]", fired);
        Assert.Single(GameObject.Find("Explosions").GetComponentsInChildren<Explosion>());

        // After 2.5 more seconds, the one shell spent has come back.
        Assert.Contains("AmmoValue \"6\"", Run("wait 2.5", "show FLAK"));

        // drag and release, when the option is set, fires where the finger is lifted
        Run("scene Menu", "wait 1", "click OptionsButton", "set DragAndReleaseToggle on", "click PlayButton", "click Operation 1", "wait 1",
            "click WeaponSelectionPanel/FLAK", "click WeaponSelectionPanel/ARTILLERY", "wait 1");
        // The press alone does not fire, so the ammo shown is 5 before the release and 4 after it.
        string dragged = Run("press 500 800", "wait 0.5", "show ARTILLERY", "release 300 700", "show ARTILLERY", "wait 3");
        Assert.Contains("AmmoValue \"5\"", dragged);
        Assert.Contains("AmmoValue \"4\"", dragged);
        // The explosion is at the release point, not at the press point.
        Assert.Equal(new Vector3(300, 700, 0), GameObject.Find("Explosions").GetComponentInChildren<Explosion>().transform.position);
    }

    [Fact]
    public void EachWeaponsProjectileReachesItsTargetAndExplodes()
    {
        Run("wait 1");
        foreach (BaseID weapon in new[] { BaseID.ROCKETS, BaseID.LASER, BaseID.MISSILE, BaseID.RAILGUN })
        {
            Weapons.UnlockWeapon(weapon, false);
        }
        Run("click Operation 1", "wait 1", "click WeaponSelectionPanel/ROCKETS", "click WeaponSelectionPanel/LASER", "click WeaponSelectionPanel/MISSILE",
            "click WeaponSelectionPanel/RAILGUN", "wait 1");

        Vector3 target = new Vector3(1500, 900, 0);
        // Each tuple gives a weapon, the explosions it leaves near the target and the sprite its
        // projectile uses; rockets burst five times.
        foreach ((string weapon, int explosions, string projectile) in new[] { ("ROCKETS", 5, "RocketOne"), ("LASER", 1, "LaserOne"), ("MISSILE", 1, "MissileOne"), ("RAILGUN", 1, "RailgunOne") })
        {
            // The weapon's own button selects it, and the wait lets it become ready before the
            // tap.
            Run("click " + weapon + "/WeaponCanvas/WeaponButton", "wait 0.6", "tap 1500 900");
            Assert.Contains(projectile + "(Clone) [sprite " + projectile + " at", Run("wait 0.1", "show"));
            int exploded = 0;
            // Forty checks at 0.1 s apart cover four seconds. The highest count seen at once,
            // within 60 units of the target, is kept, so explosions that fade still count.
            for (int i = 0; i < 40; i++)
            {
                Run("wait 0.1");
                exploded = Mathf.Max(exploded, GameObject.Find("Explosions").GetComponentsInChildren<Explosion>().Count(e => Vector3.Distance(e.transform.position, target) <= 60));
            }
            Assert.Equal(explosions, exploded);
        }
    }

    [Fact]
    public void OneExplosionKillingTwoEnemiesPaysAMultiKill()
    {
        Run("wait 1");
        Weapons.UnlockWeapon(BaseID.FLAK, false);
        // The flak is selected through its button before the shot.
        Run("click Operation 1", "wait 1", "click WeaponSelectionPanel/FLAK", "click WeaponSelectionPanel/ARTILLERY", "wait 1", "click FLAK/WeaponCanvas/WeaponButton");
        Enemies.SpawnEnemy(UnitType.HELICOPTER, new Vector3(760, 560, 0), true, true);
        // Both helicopters are at the same point, so one shell reaches both.
        Enemies.SpawnEnemy(UnitType.HELICOPTER, new Vector3(760, 560, 0), true, true);
        // two helicopters that earlier hits left with 5 of their 60 health
        foreach (MovingEnemyObject helicopter in Alive.Where(e => e.EnemyData.enemyType == UnitType.HELICOPTER))
        {
            // ReceiveDamage is called with true here, as in the other direct hits in these tests.
            helicopter.ReceiveDamage(55, true);
        }

        string shown = Run("tap 760 560", "wait 1.5", "show FlyingTexts");

        Assert.DoesNotContain(Alive, e => e.EnemyData.enemyType == UnitType.HELICOPTER);
        // Each helicopter pays +20, and the shared shell adds at least one +10.
        Assert.Equal(2, Regex.Matches(shown, "GoldText \"\\+20\"").Count);
        Assert.Contains("GoldText \"+10\"", shown);
    }

    [Fact]
    public void WavesBringTheirEnemiesAlongTheirPathsToTheBasesTheyDamage()
    {
        Run("wait 1", "click Operation 1", "wait 1");
        // Each record holds the wave index, the enemy type and the name of the first point on its
        // path.
        var spawned = new List<(int wave, UnitType type, string start)>();
        var present = new HashSet<MovingEnemyObject>();
        var destinations = new HashSet<string>();
        float lowestHealth = Base(BaseID.ARTILLERY).Health + Base(BaseID.CITY).Health;
        while (InBattle)
        {
            // present.Add returns false for an enemy already seen, so this Where yields only
            // newcomers and records each enemy once.
            foreach (MovingEnemyObject enemy in Alive.Where(e => present.Add(e)))
            {
                spawned.Add((Waves.CurrentWaveIndex, enemy.EnemyData.enemyType, enemy.Path[0].name));
                destinations.Add(enemy.Path[enemy.Path.Count - 1].name);
            }
            // Drops the enemies no longer alive, so the set holds only those on the field now.
            present.IntersectWith(Alive);
            // Keeps the lowest sum of the health of all standing bases seen during the battle.
            lowestHealth = Mathf.Min(lowestHealth, UnitySingleton<BaseController>.Instance.Bases.Values.Sum(b => b.GetComponent<BaseObject>().Health));
            Run("wait 0.2");
        }

        // exactly the operation's waves: three infantry from the west, then three infantry and a tank from the west and the south
        Assert.Equal(new[] { (0, UnitType.INFANTRY, "West"), (0, UnitType.INFANTRY, "West"), (0, UnitType.INFANTRY, "West") }, spawned.Where(s => s.wave == 0));
        // The wave's types are sorted before the comparison, so the order of spawning does not
        // matter.
        Assert.Equal(new[] { UnitType.INFANTRY, UnitType.INFANTRY, UnitType.INFANTRY, UnitType.TANK }, spawned.Where(s => s.wave == 1).Select(s => s.type).OrderBy(t => t));
        // Assert.Subset takes the larger set first, so every path starts at West or South.
        Assert.Subset(new HashSet<string> { "West", "South" }, spawned.Select(s => s.start).ToHashSet());
        Assert.Subset(new HashSet<string> { "City", "Base1" }, destinations);
        // The bases' summed health must have fallen to at most 250 less 6*20 and 40.
        Assert.True(lowestHealth <= 250 - 6 * 20 - 40, "every enemy blew itself up on a base");
        // Operation 2 shows in the menu only after a win.
        Assert.Contains("Operation 2", Run("wait 1", "show OperationList"));
    }

    [Fact]
    public void EnemiesShowOnlyWhileTheSweepOrASightRadiusRevealsThem()
    {
        Run("wait 1", "click Operation 1", "wait 1");
        // Polls until the first enemy spawns.
        while (Alive.Count == 0)
        {
            Run("wait 0.1");
        }
        MovingEnemyObject enemy = Alive[0];
        SpriteRenderer sprite = enemy.GetComponent<SpriteRenderer>();
        // A newly spawned enemy is hidden.
        Assert.False(sprite.enabled);

        // the sweep turns once in five seconds: it reveals the enemy far from the bases, which then fades out
        var shown = new List<bool>();
        // Sixty samples at 0.1 s cover six seconds, more than one five-second sweep.
        for (int i = 0; i < 60; i++)
        {
            Run("wait 0.1");
            shown.Add(sprite.enabled);
        }
        int revealed = shown.IndexOf(true);
        Assert.True(revealed >= 0);
        // At least one sample taken from 2.5 s after the first reveal onward is hidden again.
        Assert.Contains(false, shown.Skip(revealed + 25));

        // within a base's sight radius it shows all the time
        Transform city = UnitySingleton<BaseController>.Instance.Bases[BaseID.CITY].transform;
        Transform artillery = UnitySingleton<BaseController>.Instance.Bases[BaseID.ARTILLERY].transform;
        // Waits until the enemy is within 150 units of the city or 112 of the artillery.
        while (Vector3.Distance(enemy.transform.position, city.position) > 150 && Vector3.Distance(enemy.transform.position, artillery.position) > 112)
        {
            Run("wait 0.1");
        }
        Assert.True(!enemy.IsDead && enemy.gameObject.activeSelf);
        // Twenty samples, two seconds, while the enemy stays alive and active.
        for (int i = 0; i < 20 && !enemy.IsDead && enemy.gameObject.activeSelf; i++)
        {
            Assert.True(sprite.enabled);
            Run("wait 0.1");
        }
    }

    [Fact]
    public void TheEnemiesOfADestroyedBaseTurnToAnotherAndTheLastOneLosesTheBattle()
    {
        Run("wait 1", "click Operation 1", "wait 1");
        MovingEnemyObject enemy = null;
        while (enemy == null)
        {
            Run("wait 0.5");
            // An enemy bound for Base1 is the one whose path must change when that base falls.
            enemy = Alive.FirstOrDefault(e => e.Path[e.Path.Count - 1].name == "Base1");
        }

        // 100 damage destroys the artillery base, as the next assert shows.
        Base(BaseID.ARTILLERY).ReceiveDamage(100);

        Assert.Equal(new[] { BaseID.CITY }, UnitySingleton<BaseController>.Instance.Bases.Keys);
        Assert.Equal("City", enemy.Path[enemy.Path.Count - 1].name);
        // The rerouted enemy is put back at the first point of its new path.
        Assert.Equal(enemy.transform.position, enemy.Path[0].transform.position);
        Assert.NotNull(GameObject.Find("Bases/BaseDestroyedCanvas(Clone)"));
        Assert.False(Weapons.WeaponsPlaced());
        // The destroyed base no longer gives the radar mask a sight radius.
        Assert.DoesNotContain("ARTILLERY", Run("wait 1", "show RadarScanMask"));

        // Destroying the last base ends the battle, and a loss does not unlock Operation 2.
        Base(BaseID.CITY).ReceiveDamage(150);
        Run("wait 0.1");
        Assert.False(InBattle);
        Assert.DoesNotContain("Operation 2", Run("wait 1", "show OperationList"));
    }

    [Fact]
    public void BossesRepairJamTheRadarAndShieldWhileTheyLive()
    {
        // Four seconds are enough for an infantry unit to be on the field.
        Run("wait 1", "click Operation 1", "wait 4");
        MovingEnemyObject infantry = Alive[0];

        Enemies.SpawnEnemy(UnitType.REPAIRTANK, Vector3.zero, true, false);
        Assert.Contains("AlertField \"The boss repairs its units!\"", Run("show AlertField"));
        infantry.ReceiveDamage(30, true);
        // 30 damage, then 3.1 s later the repair tank heals +15.
        Assert.Contains("DamageText \"+15\"", Run("wait 3.1", "show FlyingTexts"));

        Enemies.SpawnEnemy(UnitType.SHIELDTANK, Vector3.zero, true, false);
        infantry.ReceiveDamage(20, true);
        // With the shield tank alive, 20 damage shows as 10.
        Assert.Contains("DamageText \"10\"", Run("show FlyingTexts"));

        // jammed, the sweep shows blips where the enemies are, not the enemies
        Enemies.SpawnEnemy(UnitType.ECMPLANE, Vector3.zero, true, false);
        Assert.Contains("AlertField \"Radar jammed!\"", Run("show AlertField"));
        bool blipShown = false;
        // Six seconds of sampling. A blip need only show once, but the plane must stay hidden at
        // every sample.
        for (int i = 0; i < 60; i++)
        {
            blipShown |= Run("wait 0.1", "show JammedBlips").Contains("JammedBlip(Clone) [sprite JammedBlip at");
            Assert.False(Alive.Single(e => e.EnemyData.enemyType == UnitType.ECMPLANE).GetComponent<SpriteRenderer>().enabled);
        }
        Assert.True(blipShown);

        // Killing every boss must end all three specials and clear the alert.
        foreach (MovingEnemyObject boss in Alive.Where(e => IsBossUnit(e.EnemyData.enemyType)))
        {
            boss.ReceiveDamage(1000, true);
        }
        Assert.False(Enemies.IsSpecialActive(EBossSpecial.Repair) || Enemies.IsSpecialActive(EBossSpecial.JamRadar) || Enemies.IsSpecialActive(EBossSpecial.Shield));
        Assert.DoesNotContain("AlertField", Run("show"));

        Enemies.SpawnEnemy(UnitType.BALLISTICMISSILE, Vector3.zero, true, false);
        // A ballistic missile raises its own alert.
        Assert.Contains("AlertField \"Incoming missile!\"", Run("show AlertField"));
    }

    [Fact]
    public void ALastStandRoundEndsOnceItsEnemiesHaveAllComeAndGone()
    {
        Run("wait 1", "click LastStandButton", "click LastStand 1", "click DismissLastStandInfoButton", "wait 1");
        int killed = 0;
        bool emptyField = false;
        var types = new HashSet<UnitType>();
        while (Waves.CurrentLastStandRoundIndex == 0)
        {
            // Set once a kill has been made and nothing is alive, between two spawns.
            emptyField |= killed > 0 && Enemies.AliveEnemies.Count == 0;
            foreach (MovingEnemyObject enemy in Alive)
            {
                types.Add(enemy.EnemyData.enemyType);
                // Special units are killed like the rest, but only ordinary enemies count toward
                // the round's six.
                killed += IsSpecialUnit(enemy.EnemyData.enemyType) ? 0 : 1;
                enemy.ReceiveDamage(1000, true);
            }
            Run("wait 0.2");
        }
        // between two spawns nothing of the round was left on the field, yet the round went on to its sixth enemy
        Assert.True(emptyField);
        Assert.Equal(6, killed);
        Assert.Subset(new HashSet<UnitType> { UnitType.INFANTRY, UnitType.TANK, UnitType.CONVOY, UnitType.TRANSPORT }, types);

        // the next round spawns its own share of enemies, its ranks rolled for the round
        Run("wait 3");
        Assert.Equal(1, Waves.CurrentLastStandRoundIndex);
        Assert.Subset(new HashSet<UnitType> { UnitType.INFANTRY, UnitType.TANK, UnitType.HELICOPTER, UnitType.CONVOY, UnitType.TRANSPORT }, Alive.Select(e => e.EnemyData.enemyType).ToHashSet());
    }

    [Fact]
    public void VictoryPaysTheEarningsAndKeepsTheOperationDefeatKeepsTheLastStandsBestRound()
    {
        Run("wait 1", "click Operation 1", "wait 1");
        // The player taps until the battle ends.
        Fight(200);
        Assert.False(InBattle);
        string menu = Run("wait 1", "show OperationList");
        Assert.Contains("Operation 2 [button]", menu);
        // the kills pay their scores, six infantry at 10 and a tank at 25, and the two kills that shared a shell 10 more each
        Assert.Equal(500 + 6 * 10 + 25 + 2 * 10, UnitySingleton<CurrencyController>.Instance.Credits);
        // The operation, the challenge and the credits are all saved to their files.
        Assert.Contains("\"operationID\": 1", SavedFile("operations1_29.json"));
        Assert.Contains("\"completed\": true", SavedFile("challenges1_21.json"));
        Assert.Contains("\"credits\": " + UnitySingleton<CurrencyController>.Instance.Credits, SavedFile("currency1_21.json"));

        Run("click LastStandButton", "click LastStand 1", "click DismissLastStandInfoButton", "wait 1");
        // Without any firing, the last stand runs until it is lost.
        WaitWhileInBattle(600);
        // After the loss, the menu shows the last stand tab.
        Assert.Contains("LastStandActiveTab", Run("wait 1", "show PlayFolder"));
        // The best round saved is at least 1.
        Assert.Matches("\"bestRound\": [1-9]", SavedFile("laststands1_21_2.json"));
    }

    [Fact]
    public void WinningANewOperationShowsWhatItsLevelUnlocks()
    {
        // Written before the restart, so the new launch reads Operation 1 as completed.
        File.WriteAllText(Path.Combine(SaveFolder, "operations1_29.json"), "[ { \"operationID\": 1, \"completed\": true } ]");
        Start();
        Run("wait 1", "click Operation 2", "wait 1");
        // No shot is fired; the asserts below check the unlocks once the battle ends.
        WaitWhileInBattle(600);

        string menu = Run("wait 1", "show UnlockedItemPanel");
        Assert.Contains("UnlockedItemText \"Reload unlocked!\"", menu);
        Assert.True(Weapons.IsWeaponUnlocked(BaseID.FLAK));
        Assert.True(UnitySingleton<ConsumableController>.Instance.IsConsumableUnlocked(EConsumable.Reload));
        // back leaves the popup for the newest unlock, as Continue does; the quit popup comes after it
        Assert.Contains("TextConsumableName \"RELOAD\"", Run("back", "show UpgradesFolder"));
        Assert.Contains("QuitInfoPanel \"Quit the game?\"", Run("back", "show QuitInfoPanel"));
        Assert.Contains("Operation 3 [button]", Run("click AbortQuitInfoButton", "click PlayButton", "show OperationList"));
    }
}
