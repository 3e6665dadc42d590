/*
 * Drives the menu through Run, which takes text commands (wait, show, click, set, back) and
 * returns what the show commands print, with a failing command reported as a line starting
 * "error:" rather than thrown. Each test reads that text, then checks the state left in the
 * UnitySingleton controllers, in recorded DDNA events or in saved files. Controllers are sometimes
 * changed directly between Run calls to reach a state quickly, and the next Run shows how the menu
 * reacts to it. Start loads the program again, which the tests use to check what is still there
 * afterwards.
 */
using System.Linq;
using DeltaDNA;
using GameData;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu as the start program loads it, driven with the player's lines.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Read through the singleton on every access, so an assertion sees the balance left by the
    /// latest command and not a value captured earlier.
    /// </summary>
    static int Credits => UnitySingleton<CurrencyController>.Instance.Credits;
    static int Gold => UnitySingleton<CurrencyController>.Instance.Gold;

    /// <summary>
    /// Walks every tab once, collecting the output of all of them in one string, then checks both
    /// what was shown and that each folder raised a navigation event.
    /// </summary>
    [Fact]
    public void MenuOpensOnPlayAndEveryTabOpensWithItsNavigationEvent()
    {
        // Before any wait the loading screen is still up, so the very first show must contain it.
        Assert.Contains("LoadingScreen", Run("show"));
        string shown = Run("wait 1", "show", "click LastStandButton", "show LastStandActiveTab", "click EventsButton", "show EventsActiveTab",
            "click StoreButton", "click CreditPacksButton", "show CreditPacksActiveTab", "click GoldPacksButton", "show GoldPacksActiveTab", "click StandardPacksButton",
            "click UpgradesButton", "click ConsumableButton", "show ConsumableActiveTab", "click WeaponButton", "show WeaponActiveTab",
            "click ProfileButton", "show AchievementActiveTab", "click OptionsButton", "show SettingsActiveTab", "click PlayButton", "click CampaignButton");

        // After "wait 1" the loading screen is gone, so none of the later output mentions it.
        Assert.DoesNotContain("LoadingScreen", shown);
        Assert.Contains("PlayActiveTab \"PLAY\"", shown);
        Assert.Contains("CampaignActiveTab \"Campaign\"", shown);
        foreach (string tab in new[] { "Last stand", "Events", "Credits", "Gold", "Support", "Weapons", "Achievements", "Settings" })
        {
            Assert.Contains("ActiveTab \"" + tab + "\"", shown);
        }
        // A failed click or show would have put "error" in the text, so this confirms every button
        // on the walk was reachable.
        Assert.DoesNotContain("error", shown);
        // Collects the navigationName of each navigation event; only membership is checked below,
        // not order or count.
        string[] navigation = DDNA.Instance.RecordedEvents.Where(e => e.Name == "navigation").Select(e => (string)e.Parameters["navigationName"]).ToArray();
        foreach (string folder in new[] { "PlayFolder", "CampaignSubFolder", "LastStandSubFolder", "EventsSubFolder", "StoreFolder", "StandardPacksSubFolder", "CreditPacksSubFolder",
            "GoldPacksSubFolder", "UpgradesFolder", "WeaponSubFolder", "ConsumableSubFolder", "ProfileFolder", "AchievementSubFolder", "OptionsFolder", "OptionsSubFolder" })
        {
            Assert.Contains(folder, navigation);
        }
    }

    [Fact]
    public void WeaponScreenShowsEachWeaponAndAnUpgradeTakesCardsAndCredits()
    {
        Run("wait 1", "click UpgradesButton");
        foreach (string weapon in new[] { "Artillery", "Flak", "Missile", "Laser", "Railgun", "Rockets" })
        {
            // Every weapon starts at level 0 needing two cards for its first upgrade, whether it
            // is unlocked or not.
            string shown = Run("click " + weapon + "Button", "show WeaponSubFolder");
            Assert.Contains("TextWeaponName \"" + weapon.ToUpper() + "\"", shown);
            Assert.Contains("TextWeaponRank \"Lv. 0\"", shown);
            Assert.Contains("cardsQty \"Cards 0/2\"", shown);
        }
        string artillery = Run("click ArtilleryButton", "show WeaponSubFolder");
        Assert.Contains("TextWeaponDesc \"Heavy shells that crush ground units.\"", artillery);
        Assert.Contains("textUpgradeName \"Ground damage\"\n    textUpgradeValue \"50 DMG\"\n    textUpgradeLevel \"Lv. 0\"", artillery);
        // With no cards the first upgrade row is disabled, and clicking it fails with "not
        // interactable" instead of changing anything.
        Assert.Contains("prefab_upgradeInfo (0) [button, disabled]", artillery);
        Assert.StartsWith("error: click prefab_upgradeInfo (0): not interactable", Run("click prefab_upgradeInfo (0)"));

        // Two ground cards meet the "0/2" need; the weapon is clicked again so its screen redraws
        // with the new count and shows the 50 credit price.
        UnitySingleton<CardsController>.Instance.AddWeaponCard(GameUtils.BaseID.ARTILLERY, GameUtils.EWeaponUpgrade.GROUND, 2);
        string ready = Run("click ArtilleryButton", "show prefab_upgradeInfo (0)");
        Assert.Contains("textPrice \"50\"", ready);
        string upgraded = Run("click prefab_upgradeInfo (0)", "show prefab_upgradeInfo (0)");

        // The upgrade used both cards and raised the next need to four; 500 starting credits less
        // the 50 price leave 450.
        Assert.Contains("textUpgradeLevel \"Lv. 1\"", upgraded);
        Assert.Contains("cardsQty \"Cards 0/4\"", upgraded);
        // Here the rank slider shows the levels added up: ground 1 plus air set directly to 6
        // gives 7, once the weapon is reselected so the screen redraws.
        Assert.Contains("SliderWeaponRank [slider 1]", Run("show SliderWeaponRank"));
        UnitySingleton<UpgradeController>.Instance.WeaponUpgrades[GameUtils.BaseID.ARTILLERY][GameUtils.EWeaponUpgrade.AIR] = 6;
        Assert.Contains("SliderWeaponRank [slider 7]", Run("click ArtilleryButton", "show SliderWeaponRank"));
        Assert.Equal(450, Credits);
        Assert.Equal(1, UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(GameUtils.BaseID.ARTILLERY, GameUtils.EWeaponUpgrade.GROUND));
    }

    [Fact]
    public void LaserUnlocksWithCreditsOnceItsSectorIsReached()
    {
        // At the start the laser is locked behind sector 4 and no unlock button is offered at all.
        string locked = Run("wait 1", "click UpgradesButton", "click LaserButton", "show WeaponLockedContainer");
        Assert.Contains("UnlockLvlText \"Unlocks at sector 4\"", locked);
        Assert.DoesNotContain("UnlockBtn", locked);

        // Four completed operations reach sector 4, and 500 starting credits plus 1000 make
        // exactly the 1500 shown on the unlock button; clicking another weapon first forces the
        // laser screen to redraw.
        for (int i = 0; i < 4; i++)
        {
            UnitySingleton<ChallengeController>.Instance.OperationsJSON.Add(new ChallengeController.OperationJSON { operationID = i, completed = true });
        }
        UnitySingleton<CurrencyController>.Instance.ModifyCreditsAmount(1000, GameUtils.CreditsSource.LootReward, DataController.SAVEPRIORITY.QUEUE);
        Assert.Contains("UnlockBtn [button] \"1500\"", Run("click ArtilleryButton", "click LaserButton", "show WeaponLockedContainer"));
        // The store's laser pack stays disabled while the weapon is locked.
        Assert.Contains("LaserUpgradePack [button, disabled]", Run("click StoreButton", "show StandardPacksSubFolder"));

        string unlocked = Run("click UpgradesButton", "click UnlockBtn", "show WeaponSubFolder", "click StoreButton", "show StandardPacksSubFolder");

        // Unlocking spends all 1500 credits, replaces the locked container with the upgrade screen
        // and enables the laser pack in the store.
        Assert.DoesNotContain("WeaponLockedContainer", unlocked);
        Assert.Contains("BuyUpgradePackButton", unlocked);
        Assert.Contains("LaserUpgradePack [button]", unlocked);
        Assert.Equal(0, Credits);
        Assert.True(UnitySingleton<WeaponController>.Instance.IsWeaponUnlocked(GameUtils.BaseID.LASER));
    }

    [Fact]
    public void PacksGiveCardsOrConsumablesAndTooLittleCurrencyOpensThePopup()
    {
        // Buying an upgrade pack opens the prize canvas, which blocks the store button until it is
        // collected; the pack takes 200 of the 500 credits and gives ten artillery cards.
        string prize = Run("wait 1", "click UpgradesButton", "click BuyUpgradePackButton", "show OpenPrizeCanvas", "click StoreButton");
        Assert.Contains("PackImage [image PackArtillery]", prize);
        Assert.Contains("error: click StoreButton: not interactable", prize);
        Assert.Equal(300, Credits);
        Assert.Equal(10, UnitySingleton<CardsController>.Instance.WeaponCards[GameUtils.BaseID.ARTILLERY].Values.Sum());

        // The support pack gives three of the selected consumable and leaves 10 gold.
        string support = Run("click CollectButton", "click ConsumableButton", "click BuySupportPackButton", "click CollectButton", "show TextConsumableQty");
        Assert.Contains("TextConsumableQty \"x 3\"", support);
        Assert.Equal(10, Gold);

        // A second upgrade pack brings credits from 300 to 100, so the third cannot be paid; the
        // popup then shows only a credit amount, and its button leads to the credit packs tab.
        string popup = Run("click WeaponButton", "click BuyUpgradePackButton", "click CollectButton", "click BuyUpgradePackButton", "show NotEnoughCurrencyPanel");
        Assert.Contains("creditAmount \"100\"", popup);
        Assert.DoesNotContain("goldAmount", popup);
        Assert.Contains("CreditPacksActiveTab", Run("click GoToCreditStoreButton", "show StoreFolder"));
        Assert.Equal(100, Credits);
    }

    [Fact]
    public void ConsumableScreenShowsEachConsumableWithItsLock()
    {
        Run("wait 1", "click UpgradesButton", "click ConsumableButton");
        // Each consumable starts with none owned; every tuple pairs a button name with the stats
        // line its screen must show.
        foreach ((string consumable, string stats) in new[] { ("Repair", "Health restored: 50"), ("Reload", "Ammo refilled: x2"), ("Pulse", "Reveal time: 5 s"),
            ("Slower", "Duration: 10 s"), ("OhShit", "Damage: 100") })
        {
            string shown = Run("click " + consumable + "Button", "show ConsumableSubFolder");
            Assert.Contains("TextConsumableQty \"x 0\"", shown);
            Assert.Contains("TextConsumableStats \"" + stats + "\"", shown);
        }
        // Pulse is locked until sector 4 while Repair is not, so only Pulse shows the locked
        // container.
        string pulse = Run("click PulseButton", "show ConsumableSubFolder");
        Assert.Contains("TextConsumableName \"PULSE\"\n  TextConsumableDesc \"A radar pulse reveals every enemy it reaches.\"", pulse);
        Assert.Contains("UnlockLvlText \"Unlocks at sector 4\"", pulse);
        Assert.DoesNotContain("ConsumableLockedContainer", Run("click RepairButton", "show ConsumableSubFolder"));
    }

    [Fact]
    public void OptionsAreSavedAndComeBackAfterARestart()
    {
        // Language index 2 brings German texts; the credits popup is opened and closed, and the
        // Google Play button is clicked with a short wait so its label can switch to the sign-out
        // text.
        string set = Run("wait 1", "click OptionsButton", "set LanguageSelector 2", "set MusicSlider 0.5", "set SoundSlider 0.25", "set DragAndReleaseToggle on",
            "set QualityToggle on", "click CreditsButton", "show CreditsPopup", "click CreditsBackButton", "click GPGSButton", "wait 0.3", "show OptionsSubFolder");
        Assert.Contains("CreditsBackButton [button] \"Zurück\"", set);
        Assert.Contains("Text \"Tägliche Herausforderung\"", Run("click PlayButton", "click EventsButton", "show EventList", "click OptionsButton"));
        // Music must be playing a clip at the chosen volume, while the sound volume is read back
        // separately from the AudioManager.
        AudioSource music = UnitySingleton<AudioManager>.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.clip && music.volume == 0.5f);
        Assert.Equal(0.25f, UnitySingleton<AudioManager>.Instance.GetSoundVolume());
        Assert.Contains(DDNA.Instance.RecordedEvents, e => e.Name == "showCredits");

        // Every setting below must appear both before and after this reload, which shows it was
        // saved and loaded again; the credits popup does not come back open.
        Start();
        string restarted = Run("wait 1", "click OptionsButton", "show OptionsSubFolder", "show CreditsPopup");

        foreach (string shown in new[] { "LanguageSelector [dropdown 2] \"Sprache\"", "MusicSlider [slider 0.5]\n    TextPourcentage \"50%\"", "SoundSlider [slider 0.25]\n    TextPourcentage \"25%\"",
            "DragAndReleaseToggle [toggle on]", "QualityToggle [toggle on]", "GPGSButton [button] \"Von Google Play abmelden\"" })
        {
            Assert.Contains(shown, set);
            Assert.Contains(shown, restarted);
        }
        Assert.Contains("NormalToggle [toggle off]", restarted);
        Assert.Contains("error: show CreditsPopup: no such object", restarted);
        // the graphics toggles are one choice
        foreach ((string toggle, int value) in new[] { ("Performance", 0), ("Normal", 1), ("Quality", 2) })
        {
            // Turning one toggle on must turn the other two off, and the short wait lets the
            // settings file take the index 0, 1 or 2 of that toggle.
            string shown = Run("set " + toggle + "Toggle on", "wait 0.1", "show OptionsSubFolder");
            foreach (string other in new[] { "Performance", "Normal", "Quality" })
            {
                Assert.Contains(other + "Toggle [toggle " + (other == toggle ? "on]" : "off]"), shown);
            }
            Assert.Contains("\"graphicSetting\": " + value, SavedFile("settings1_30.json"));
        }
        // A second click signs out of Google Play, and that choice also holds after the next
        // reload.
        Assert.Contains("GPGSButton [button] \"Bei Google Play anmelden\"", Run("click GPGSButton", "wait 0.3", "show GPGSButton"));
        Start();
        Assert.Contains("\"Bei Google Play anmelden\"", Run("wait 1", "click OptionsButton", "show GPGSButton"));
    }

    [Fact]
    public void BackButtonOpensTheQuitPopupWhoseButtonsCloseItOrQuit()
    {
        // The first back opens the popup and Abort closes it; of the last two backs, one opens it
        // again and the other answers it with quit.
        string shown = Run("wait 1", "back", "show QuitInfoPanel", "click AbortQuitInfoButton", "show QuitInfoPanel", "back", "back");

        Assert.Contains("QuitInfoPanel \"Quit the game?\"", shown);
        Assert.Contains("error: show QuitInfoPanel: no such object", shown);
        Assert.True(Host.QuitRequested);
        // Starting again clears the quit request, so the Quit button can then be checked on its
        // own.
        Start();
        Assert.False(Host.QuitRequested);
        Run("wait 1", "back", "click QuitButton");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void ProfileListsAchievementsThatShotsAdvanceAndBadgesTheNewlyCompleted()
    {
        Run("wait 1");
        // Twelve shots complete the ten-shot achievement, so the profile button gains a badge
        // counting one newly completed item.
        UnitySingleton<AchievementController>.Instance.UpdateAchievementProgression(AchievementData.EAchievementType.Shots, 12, AchievementData.EAchievementOverride.Progress);
        Assert.Contains("prefab_newAmountIcon \"1\"", Run("wait 0.3", "show ProfileButton"));

        // The larger goal shows 12/100 as a 0.12 slider; once the profile has been opened and
        // left, the badge is gone.
        string profile = Run("click ProfileButton", "show AchievementList", "click PlayButton", "wait 0.3", "show ProfileButton");

        Assert.Contains("\"First salvo: fire 10 shots\"\n    TextProgress \"10/10\"\n    SliderProgress [slider 1]\n    Completed \"Completed\"", profile);
        Assert.Contains("\"Gunner: fire 100 shots\"\n    TextProgress \"12/100\"\n    SliderProgress [slider 0.12]\n", profile);
        Assert.DoesNotContain("prefab_newAmountIcon", profile);
    }

    [Fact]
    public void UnlockedWeaponPopupContinuesToThatWeapon()
    {
        Run("wait 1");
        // Unlocking flak from outside the menu still raises the unlock panel with its sector and
        // icon; Continue closes it and opens the upgrades folder on flak.
        UnitySingleton<WeaponController>.Instance.UnlockWeapon(GameUtils.BaseID.FLAK);
        string popup = Run("show UnlockedItemPanel");
        Assert.Contains("SectorText \"SECTOR 002\"\n  UnlockedItemImage [image WeaponFlakIcon]\n  UnlockedItemText \"Flak unlocked!\"", popup);

        string shown = Run("click ContinueButton", "show UpgradesFolder");

        Assert.Contains("TextWeaponName \"FLAK\"", shown);
        Assert.DoesNotContain("UnlockedItemPanel", Run("show"));
    }

    [Fact]
    public void UpgradeNeedsCreditsAndStopsAtMaxLevel()
    {
        Run("wait 1", "click UpgradesButton");
        // Two air cards meet the card need, but 500 less 480 leaves 20 credits, too few to pay, so
        // the level stays 0 and nothing is charged.
        UnitySingleton<CardsController>.Instance.AddWeaponCard(GameUtils.BaseID.ARTILLERY, GameUtils.EWeaponUpgrade.AIR, 2);
        UnitySingleton<CurrencyController>.Instance.ModifyCreditsAmount(-480, GameUtils.CreditsSource.WeaponUpgraded, DataController.SAVEPRIORITY.QUEUE);
        string poor = Run("click ArtilleryButton", "click prefab_upgradeInfo (1)", "show prefab_upgradeInfo (1)");
        Assert.Contains("textUpgradeLevel \"Lv. 0\"", poor);
        Assert.Equal(20, Credits);

        // At air level 10 the row is disabled and shows MAX in place of a card count.
        UnitySingleton<UpgradeController>.Instance.WeaponUpgrades[GameUtils.BaseID.ARTILLERY][GameUtils.EWeaponUpgrade.AIR] = 10;
        string max = Run("click ArtilleryButton", "show prefab_upgradeInfo (1)");

        Assert.Contains("prefab_upgradeInfo (1) [button, disabled]", max);
        Assert.Contains("cardsQty \"MAX\"", max);
    }

    [Fact]
    public void DailyMarkerShowsWhetherTodaysDailyIsDone()
    {
        // The marker starts on; after the daily is completed a short wait lets it be saved, so
        // once started again the marker reads off.
        Assert.Contains("DailyMarkerOn", Run("wait 1", "show PlayFolder"));
        UnitySingleton<DailyController>.Instance.CompleteDaily();
        Run("wait 0.1");

        Start();
        string shown = Run("wait 1", "show PlayFolder");

        Assert.Contains("DailyMarkerOff", shown);
        Assert.DoesNotContain("DailyMarkerOn", shown);
    }
}
