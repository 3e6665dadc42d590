/*
 * Runs the main menu screen: five top-level tabs (play, store, upgrades, profile, options), each
 * with its own sub-tabs, plus popups for quitting, boss and last-stand info, missing currency,
 * unlocked items and credits. Awake wires the buttons, toggles, sliders and dropdown to handlers
 * once and caches child objects that it finds by name. FixedUpdate then waits until DataController
 * reports all data loaded, runs SetupScene once to choose the opening tab and copy stored settings
 * into the controls, polls the visible tab each tick, and refreshes badge counts every 0.2
 * seconds. The Activate...Folder methods keep the active* fields matched to the folders on screen,
 * and the weapon and consumable panels are redrawn from selectedWeaponID and selectedConsumableID
 * after each selection, purchase or tab change. Game state is read from and written to other
 * singleton controllers, and navigation and settings changes are also recorded as analytics
 * events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;

/// <summary>
/// The public methods (popups, OpenPlay, OpenUpgrade, EnableMenuUI, UpgradeArtilleryStat) are the
/// entry points for other code; everything else runs from the callbacks registered in InitMenuUI or
/// from FixedUpdate.
/// </summary>
public class MenuUIController : UnitySingleton<MenuUIController> 
{
    /// <summary>
    /// Seconds between SlowUpdate runs. FixedUpdate subtracts the frame time from updateTimer and
    /// resets it to this value once it drops below zero, so with 0.02 second ticks SlowUpdate runs
    /// about every tenth or eleventh tick.
    /// </summary>
    const float updateSpan = 0.2f;

    /// <summary>
    /// Top-level tab buttons. ActivateMenuFolder hides the button of the selected tab and shows the
    /// matching *ActiveTab object in its place, so the user never sees both versions of one tab.
    /// </summary>
    [SerializeField]
    Button playButton;
    [SerializeField]
    Button storeButton;
    [SerializeField]
    Button upgradesButton;
    [SerializeField]
    Button profileButton;
    [SerializeField]
    Button optionsButton;

    /// <summary>
    /// Badge objects named prefab_newAmountIcon under the upgrades and profile buttons, looked up
    /// in InitMenuUI. SlowUpdate fills them with the count of upgrades ready to buy and of new
    /// achievements.
    /// </summary>
    GameObject upgradesButtonNewAmountContainer;
    GameObject profileButtonNewAmountContainer;

    /// <summary>
    /// Highlighted versions of the five tab buttons; after ActivateMenuFolder only the one for
    /// activeMenuFolder is active.
    /// </summary>
    [SerializeField]
    GameObject playActiveTab;
    [SerializeField]
    GameObject storeActiveTab;
    [SerializeField]
    GameObject upgradesActiveTab;
    [SerializeField]
    GameObject profileActiveTab;
    [SerializeField]
    GameObject optionsActiveTab;

    /// <summary>
    /// The same count badges as above, found under the highlighted tabs so the number stays visible
    /// while the tab is selected.
    /// </summary>
    GameObject upgradesActiveTabNewAmountContainer;
    GameObject profileActiveTabNewAmountContainer;

    /// <summary>
    /// Content roots of the five top-level tabs; only the one held in activeMenuFolder is active
    /// after ActivateMenuFolder.
    /// </summary>
    [SerializeField]
    GameObject playFolder;
    [SerializeField]
    GameObject storeFolder;
    [SerializeField]
    GameObject upgradesFolder;
    [SerializeField]
    GameObject profileFolder;
    [SerializeField]
    GameObject optionsFolder;

    /// <summary>
    /// Shortcuts that open the store directly on the credit or gold pack page through
    /// OpenCreditPacksTab and OpenGoldPacksTab.
    /// </summary>
    [SerializeField]
    Button moreCreditsButton;
    [SerializeField]
    Button moreGoldButton;

    // Sub Folder
    [SerializeField]
    GameObject campaignSubFolder;
    /// <summary>
    /// The play sub-tabs. Whichever one ActivatePlaySubFolder shows also becomes
    /// ChallengeController.CurrentChallengeTab, and SetupScene reads that value back to reopen the
    /// same sub-tab.
    /// </summary>
    [SerializeField]
    GameObject lastStandSubFolder;
    [SerializeField]
    GameObject eventsSubFolder;

    [SerializeField]
    Button campaignButton;
    [SerializeField]
    Button lastStandButton;
    [SerializeField]
    Button eventsButton;


    [SerializeField]
    GameObject campaignActiveTab;
    [SerializeField]
    GameObject lastStandActiveTab;
    [SerializeField]
    GameObject eventsActiveTab;

    // Daily
    [SerializeField]
    GameObject dailyMarkerOn;
    /// <summary>
    /// dailyMarkerOn and dailyMarkerOff are set as opposites from DailyController once in
    /// InitMenuUI; nothing else in this class changes them.
    /// </summary>
    [SerializeField]
    GameObject dailyMarkerOff;

    // Boss Info Popup
    [SerializeField]
    GameObject bossInfoPanel;
    /// <summary>
    /// Both buttons only hide the boss info panel through ShowBossInfoPopup(false).
    /// </summary>
    [SerializeField]
    Button dismissBossInfoButton;
    [SerializeField]
    Button closeBossInfoButton;

    // Last Stand Info Popup
    [SerializeField]
    GameObject lastStandInfoPanel;
    /// <summary>
    /// These buttons get fresh listeners each time ShowLastStandInfoPopup opens the panel, so a
    /// click always carries the id passed to the latest call.
    /// </summary>
    [SerializeField]
    Button dismissLastStandInfoButton;
    [SerializeField]
    Button closeLastStandInfoButton;

    // Quit Info Popup
    [SerializeField]
    GameObject quitInfoPanel;
    /// <summary>
    /// Dismiss, close and abort all hide the quit panel; only quitButton calls
    /// FlowStateController.Quit.
    /// </summary>
    [SerializeField]
    Button dismissQuitInfoButton;
    [SerializeField]
    Button closeQuitInfoButton;
    [SerializeField]
    Button abortQuitInfoButton;
    [SerializeField]
    Button quitButton;

    /// <summary>
    /// Store pages; activeStoreSubFolder remembers the last one so returning to the store reopens
    /// it.
    /// </summary>
    [SerializeField]
    GameObject standardPacksSubFolder;
    [SerializeField]
    GameObject creditPacksSubFolder;
    [SerializeField]
    GameObject goldPacksSubFolder;

    [SerializeField]
    Button standardPacksButton;
    [SerializeField]
    Button creditPacksButton;
    [SerializeField]
    Button goldPacksButton;

    [SerializeField]
    GameObject standardPacksActiveTab;
    [SerializeField]
    GameObject creditPacksActiveTab;
    [SerializeField]
    GameObject goldPacksActiveTab;

    // Not Enough Currency
    [SerializeField]
    GameObject notEnoughCurrencyPanel;
    /// <summary>
    /// The two goTo buttons close the popup and then open the store page for their currency;
    /// dismiss and close just hide it.
    /// </summary>
    [SerializeField]
    Button dismissNotEnoughCurrencyButton;
    [SerializeField]
    Button goToCreditStoreButton;
    [SerializeField]
    Button goToGoldStoreButton;
    [SerializeField]
    Button closeNotEnoughCurrencyButton;

    /// <summary>
    /// The upgrades tab has a weapon page and a consumable page; ActivateUpgradeSubFolder redraws
    /// whichever one it shows.
    /// </summary>
    [SerializeField]
    GameObject weaponSubFolder;
    [SerializeField]
    GameObject consumableSubFolder;

    [SerializeField]
    Button weaponButton;
    [SerializeField]
    Button consumableButton;

    [SerializeField]
    GameObject weaponActiveTab;
    [SerializeField]
    GameObject consumableActiveTab;

    /// <summary>
    /// Weapon selector buttons; each one calls SelectWeapon with a fixed BaseID, which stores it in
    /// selectedWeaponID and redraws the weapon page.
    /// </summary>
    [SerializeField]
    Button artilleryButton;
    [SerializeField]
    Button flakButton;
    [SerializeField]
    Button missileButton;
    [SerializeField]
    Button laserButton;
    [SerializeField]
    Button railgunButton;
    [SerializeField]
    Button rocketsButton;

    [SerializeField]
    Button unlockWeaponButton;
    [SerializeField]
    Button buyUpgradePackButton;

    /// <summary>
    /// Debug buttons found by name under weaponSubFolder and hidden in InitMenuUI; this class
    /// attaches no listeners to them.
    /// </summary>
    Button debugMaxUpgradesButton;
    Button debugMaxCardsButton;
    Button debugResetUpgradesButton;

    /// <summary>
    /// Consumable selector buttons; each one calls SelectConsumable with a fixed EConsumable.
    /// </summary>
    [SerializeField]
    Button repairButton;
    [SerializeField]
    Button ammoButton;
    [SerializeField]
    Button pulseButton;
    [SerializeField]
    Button slowButton;
    [SerializeField]
    Button ohShitButton;

    [SerializeField]
    Button buySupportPackButton;

    // Unlocked Item Popup
    [SerializeField]
    GameObject unlockedItemPanel;
    /// <summary>
    /// Filled by ShowUnlockedWeaponPopup and ShowUnlockedConsumablePopup; continueButton closes the
    /// popup through HideUnlockedItemPopup.
    /// </summary>
    [SerializeField]
    Text sectorText;
    [SerializeField]
    Image unlockedItemImage;
    [SerializeField]
    Text unlockedItemText;
    [SerializeField]
    Button continueButton;

    Button debugMaxConsumablesButton;

    [SerializeField]
    GameObject achievementSubFolder;
    [SerializeField]
    Button achievementButton;
    [SerializeField]
    GameObject achievementActiveTab;

    [SerializeField]
    Button settingsButton;
    [SerializeField]
    GameObject settingsActiveTab;

    [SerializeField]
    GameObject optionsSubFolder;

    /// <summary>
    /// Options controls. Their listeners push changes to LocalizationManager, AudioManager and
    /// SettingsController, and SetOptionsValue copies the stored values back into them during
    /// SetupScene.
    /// </summary>
    [SerializeField]
    Dropdown languageSelector;
    [SerializeField]
    Slider musicSlider;
    [SerializeField]
    Slider soundSlider;
    [SerializeField]
    Toggle dragAndReleaseToggle;
    [SerializeField]
    Toggle performanceToggle;
    [SerializeField]
    Toggle normalToggle;
    [SerializeField]
    Toggle qualityToggle;
    [SerializeField]
    Button creditsButton;

    [SerializeField]
    Button creditsBackButton;
    /// <summary>
    /// Hidden in InitMenuUI. SetCreditsPopup toggles the child named CreditsPopup under menuCanvas
    /// rather than this field.
    /// </summary>
    [SerializeField]
    GameObject creditsPopup;

    [SerializeField]
    Button resetButton;

    /// <summary>
    /// InitMenuUI shows gpgsButton and hides gcButton and resetButton; SlowUpdate switches the gpgs
    /// label between login and logout text.
    /// </summary>
    [SerializeField]
    Button gpgsButton;

    [SerializeField]
    Button gcButton;

    /// <summary>
    /// activeMenuFolder stays null until the first ActivateMenuFolder call, and SetupScene uses
    /// that null to decide whether to open the play tab. The sub-folder fields remember the last
    /// sub-tab of each tab so it is restored when the tab is reopened.
    /// </summary>
    GameObject activeMenuFolder;
    GameObject activePlaySubFolder;
    GameObject activeStoreSubFolder;
    GameObject activeUpgradeSubFolder;
    GameObject activeProfileSubFolder;
    GameObject activeOptionsSubFolder;

    /// <summary>
    /// Found by name in InitMenuUI; used by SetCreditsPopup and EnableMenuUI.
    /// </summary>
    GameObject menuCanvas;

    /// <summary>
    /// Drive what RefreshSelectedWeaponUI and RefreshSelectedConsumableUI show. ARTILLERY and
    /// Repair are the starting values and also act as markers in HideUnlockedItemPopup.
    /// </summary>
    GameUtils.BaseID selectedWeaponID;
    GameUtils.EConsumable selectedConsumableID;

    /// <summary>
    /// Starts at zero, so the first FixedUpdate that gets past the loading checks already runs
    /// SlowUpdate.
    /// </summary>
    float updateTimer;

    /// <summary>
    /// Static, so it is shared by every instance of this class. Awake resets it so each new menu
    /// runs SetupScene once after data has loaded.
    /// </summary>
    static bool setup = false;

    public override void Awake()
    {
        base.Awake();

        // The controllers this menu reads from are registered with the base singleton before
        // InitMenuUI runs.
        RegisterDependency(UnitySingleton<FlowStateController>.Instance);
        RegisterDependency(UnitySingleton<CardsController>.Instance);
        RegisterDependency(UnitySingleton<UpgradeController>.Instance);
        RegisterDependency(UnitySingleton<LocalizationManager>.Instance);
        RegisterDependency(UnitySingleton<PackController>.Instance);
        RegisterDependency(UnitySingleton<ChallengeController>.Instance);

        InitMenuUI();

        // Reset here so SetupScene runs again for this instance even if an earlier menu instance
        // left the static flag set.
        setup = false;

        // Paired with the unsubscription in OnDestroy. SceneManager.sceneUnloaded is a static
        // event, so a handler left attached would keep this instance reachable and be called after
        // the object is destroyed.
        SceneManager.sceneUnloaded += OnSceneUnloaded;

        
    }

    void OnSceneUnloaded(Scene scene)
    {
        // Only the OpenPrize scene matters; unloading any other scene leaves the menu as it is.
        if (scene.name != "OpenPrize")
        {
            return;
        }

        // Redraws only the upgrades page that is on screen, so the weapon or consumable panel
        // shows current data once that scene has closed.
        if (activeMenuFolder == upgradesFolder)
        {
            if (weaponActiveTab.activeInHierarchy)
            {
                RefreshSelectedWeaponUI();
            }
            else if (consumableActiveTab.activeInHierarchy)
            {
                RefreshSelectedConsumableUI();
            }
        }
        
    }

    void InitMenuUI()
    {
        // GameObject.Find returns only active objects, so MenuUICanvas must be active when Awake
        // runs or later uses of menuCanvas will fail.
        menuCanvas = GameObject.Find("MenuUICanvas");

        // These lambdas read the folder fields when clicked, not when registered, so the
        // serialized references must not be swapped at runtime.
        playButton.onClick.AddListener(() => { ActivateMenuFolder(playFolder); });
        storeButton.onClick.AddListener(() => { ActivateMenuFolder(storeFolder); });
        upgradesButton.onClick.AddListener(() => { ActivateMenuFolder(upgradesFolder); });
        profileButton.onClick.AddListener(() => { ActivateMenuFolder(profileFolder); });
        optionsButton.onClick.AddListener(() => { ActivateMenuFolder(optionsFolder); });


        // Badges are looked up once by child name; renaming prefab_newAmountIcon in the scene
        // would make GetChildGameObject miss them.
        upgradesButtonNewAmountContainer = GameUtils.GetChildGameObject(upgradesButton.gameObject, "prefab_newAmountIcon");
        profileButtonNewAmountContainer = GameUtils.GetChildGameObject(profileButton.gameObject, "prefab_newAmountIcon");

        upgradesActiveTabNewAmountContainer = GameUtils.GetChildGameObject(upgradesActiveTab, "prefab_newAmountIcon");
        profileActiveTabNewAmountContainer = GameUtils.GetChildGameObject(profileActiveTab, "prefab_newAmountIcon");

        moreCreditsButton.onClick.AddListener(() => { OpenCreditPacksTab(); });
        moreGoldButton.onClick.AddListener(() => { OpenGoldPacksTab(); });

        campaignButton.onClick.AddListener(() => { ActivatePlaySubFolder(campaignSubFolder); });
        lastStandButton.onClick.AddListener(() => { ActivatePlaySubFolder(lastStandSubFolder); });
        eventsButton.onClick.AddListener(() => { ActivatePlaySubFolder(eventsSubFolder); });

        // Default sub-tabs are set before any tab is activated so ActivateMenuFolder always has a
        // sub-folder to restore. SetupScene may replace the play default with the last challenge
        // tab.
        activePlaySubFolder = campaignSubFolder;

        // Every popup starts hidden; each one is opened only by its Show... method.
        bossInfoPanel.SetActive(false);
        dismissBossInfoButton.onClick.AddListener(() => { ShowBossInfoPopup(false); });
        closeBossInfoButton.onClick.AddListener(() => { ShowBossInfoPopup(false); });

        quitInfoPanel.SetActive(false);
        dismissQuitInfoButton.onClick.AddListener(() => { ShowQuitInfoPopup(false); });
        closeQuitInfoButton.onClick.AddListener(() => { ShowQuitInfoPopup(false); });
        abortQuitInfoButton.onClick.AddListener(() => { ShowQuitInfoPopup(false); });
        quitButton.onClick.AddListener(() => { UnitySingleton<FlowStateController>.Instance.Quit(); });

        lastStandInfoPanel.SetActive(false);

        standardPacksButton.onClick.AddListener(() => { ActivateStoreSubFolder(standardPacksSubFolder); });
        goldPacksButton.onClick.AddListener(() => { ActivateStoreSubFolder(goldPacksSubFolder); });
        creditPacksButton.onClick.AddListener(() => { ActivateStoreSubFolder(creditPacksSubFolder); });

        activeStoreSubFolder = standardPacksSubFolder;

        notEnoughCurrencyPanel.SetActive(false);
        dismissNotEnoughCurrencyButton.onClick.AddListener(() => { HideNotEnoughCurrencyPopup(); });
        // Passing a currency makes HideNotEnoughCurrencyPopup also open the matching store page
        // after closing the popup.
        goToCreditStoreButton.onClick.AddListener(() => { HideNotEnoughCurrencyPopup(GameUtils.ECurrencyType.Credit); });
        goToGoldStoreButton.onClick.AddListener(() => { HideNotEnoughCurrencyPopup(GameUtils.ECurrencyType.Gold); });
        closeNotEnoughCurrencyButton.onClick.AddListener(() => { HideNotEnoughCurrencyPopup(); });

        weaponButton.onClick.AddListener(() => { ActivateUpgradeSubFolder(weaponSubFolder); });
        consumableButton.onClick.AddListener(() => { ActivateUpgradeSubFolder(consumableSubFolder); });

        activeUpgradeSubFolder = weaponSubFolder;

        artilleryButton.onClick.AddListener(() => { SelectWeapon(GameUtils.BaseID.ARTILLERY); });
        flakButton.onClick.AddListener(() => { SelectWeapon(GameUtils.BaseID.FLAK); });
        missileButton.onClick.AddListener(() => { SelectWeapon(GameUtils.BaseID.MISSILE); });
        railgunButton.onClick.AddListener(() => { SelectWeapon(GameUtils.BaseID.RAILGUN); });
        rocketsButton.onClick.AddListener(() => { SelectWeapon(GameUtils.BaseID.ROCKETS); });
        laserButton.onClick.AddListener(() => { SelectWeapon(GameUtils.BaseID.LASER); });

        unlockWeaponButton.onClick.AddListener(() => { UnlockSelectedWeapon(); });
        buyUpgradePackButton.onClick.AddListener(() => { BuyUpgradePack(); });

        // GetComponent is called on the lookup result directly, so these child objects must exist
        // under weaponSubFolder or Awake throws here.
        debugMaxUpgradesButton = GameUtils.GetChildGameObject(weaponSubFolder, "BtnDebugMaxUpgrades").GetComponent<Button>();
        debugMaxCardsButton = GameUtils.GetChildGameObject(weaponSubFolder, "BtnDebugMaxCards").GetComponent<Button>();
        debugResetUpgradesButton = GameUtils.GetChildGameObject(weaponSubFolder, "BtnDebugResetUpgrades").GetComponent<Button>();

        debugMaxUpgradesButton.gameObject.SetActive(false);
        debugMaxCardsButton.gameObject.SetActive(false);
        debugResetUpgradesButton.gameObject.SetActive(false);

        repairButton.onClick.AddListener(() => { SelectConsumable(GameUtils.EConsumable.Repair); });
        ammoButton.onClick.AddListener(() => { SelectConsumable(GameUtils.EConsumable.Reload); });
        pulseButton.onClick.AddListener(() => { SelectConsumable(GameUtils.EConsumable.Pulse); });
        slowButton.onClick.AddListener(() => { SelectConsumable(GameUtils.EConsumable.Slower); });
        ohShitButton.onClick.AddListener(() => { SelectConsumable(GameUtils.EConsumable.OhShit); });

        buySupportPackButton.onClick.AddListener(() => { BuySupportPack(); });

        debugMaxConsumablesButton = GameUtils.GetChildGameObject(consumableSubFolder, "DebugMaxConsumablesButton").GetComponent<Button>();
        debugMaxConsumablesButton.gameObject.SetActive(false);

        unlockedItemPanel.SetActive(false);
        continueButton.onClick.AddListener(() => { HideUnlockedItemPopup(); });

        // Registers the eight upgrade slot buttons; it must run after weaponSubFolder is assigned
        // and uses the same slot order as RefreshSelectedWeaponUI.
        WeaponUpgradeCallBacks();

        achievementButton.onClick.AddListener(() => { ActivateProfileSubFolder(achievementSubFolder); });
        activeProfileSubFolder = achievementSubFolder;

        settingsButton.onClick.AddListener(() => { ActivateOptionsSubFolder(optionsSubFolder); });

        // The new value passed by each event is ignored; every handler reads the control's current
        // value itself.
        languageSelector.onValueChanged.AddListener((int a) => { LanguageValueChanged(); });
        musicSlider.onValueChanged.AddListener((float a) => { MusicSliderValueChanged(); });
        soundSlider.onValueChanged.AddListener((float a) => { SoundSliderValueChanged(); });
        dragAndReleaseToggle.onValueChanged.AddListener((bool a) => { DragAndReleaseValueChanged(); });
        // A toggle's onValueChanged fires both when it turns on and when it turns off, so all
        // three can fire on one switch; GraphicSettingValueChanged keeps only the toggle that is
        // now on.
        performanceToggle.onValueChanged.AddListener((bool a) => { GraphicSettingValueChanged(SettingsController.EGraphicSetting.Performance); });
        normalToggle.onValueChanged.AddListener((bool a) => { GraphicSettingValueChanged(SettingsController.EGraphicSetting.Normal); });
        qualityToggle.onValueChanged.AddListener((bool a) => { GraphicSettingValueChanged(SettingsController.EGraphicSetting.Quality); });

        creditsButton.onClick.AddListener(() => { SetCreditsPopup(true); });
        creditsBackButton.onClick.AddListener(() => { SetCreditsPopup(false); });

        activeOptionsSubFolder = optionsSubFolder;

        // Shows Application.version, the version string set in the Unity player settings.
        GameUtils.GetChildGameObject(optionsSubFolder, "TextVersion").GetComponent<Text>().text = "Version: " + Application.version;

        {
            // Only the Google Play Games sign-in button is offered; the other account button and
            // the reset button stay hidden.
            gpgsButton.gameObject.SetActive(true);
            gpgsButton.onClick.AddListener(() => { GPGSButtonClicked(); });

            gcButton.gameObject.SetActive(false);

            resetButton.gameObject.SetActive(false);
        }

        creditsPopup.SetActive(false);

        // Initial selections shown the first time the weapon or consumable page opens.
        selectedWeaponID = GameUtils.BaseID.ARTILLERY;
        selectedConsumableID = GameUtils.EConsumable.Repair;

        // Read once here; a daily completed while the menu stays open does not update these
        // markers.
        dailyMarkerOn.SetActive(!UnitySingleton<DailyController>.Instance.IsDailyComplete());
        dailyMarkerOff.SetActive(UnitySingleton<DailyController>.Instance.IsDailyComplete());
    }

    /// <summary>
    /// Slot i under weaponSubFolder is named prefab_upgradeInfo (i) and maps to
    /// GetOrderedWeaponUpgrade(i). currentWeaponUpgrade is declared inside the loop, so each lambda
    /// captures its own value; slot 2 always upgrades SPEED on whichever weapon is selected at
    /// click time.
    /// </summary>
    void WeaponUpgradeCallBacks()
    {
        for (int i = 0; i < (int)GameUtils.EWeaponUpgrade.COUNT; i++)
        {
            GameUtils.EWeaponUpgrade currentWeaponUpgrade = GetOrderedWeaponUpgrade(i);

            Button upgradeButton = GameUtils.GetChildGameObject(weaponSubFolder, "prefab_upgradeInfo (" + i + ")", false).GetComponent<Button>();
            upgradeButton.onClick.AddListener(() => { WeaponUpgradeButtonClicked(currentWeaponUpgrade); });
        }
    }

    /// <summary>
    /// Returns true only after the base checks pass, data is loaded and the per-tab updates have
    /// run; callers get false while the menu is not yet usable.
    /// </summary>
    public override bool FixedUpdate()
    {
        if (!base.FixedUpdate())
        {
            return false;
        }

        // Menu should only be active once data is loaded
        if (!UnitySingleton<DataController>.Instance.AllLoaded)
        {
            return false;
        }

        // SetupScene needs loaded data, so it runs here rather than in Awake.
        if (!setup)
        {
            SetupScene();
        }

        // Each update checks whether its tab is the visible one, so only the tab on screen does
        // work.
        UpdatePlay();
        UpdateStore();
        UpdateUpgrades();
        UpdateProfile();
        UpdateOptions();

        // Example: the timer starts at 0, so the first pass makes it negative, SlowUpdate runs and
        // the timer becomes 0.2; it runs again once that 0.2 has been used up.
        updateTimer -= UnityEngine.Time.deltaTime;
        if (updateTimer < 0)
        {
            updateTimer = MenuUIController.updateSpan;
            SlowUpdate();
        }

        return true;
    }

    /// <summary>
    /// Hides the loading screen and, when no tab is open yet, reopens the play sub-tab matching the
    /// last challenge type stored in ChallengeController before opening the play tab.
    /// </summary>
    void SetupScene()
    {
        UnitySingleton<FlowStateController>.Instance.LoadingScreen(false);

        if (activeMenuFolder == null)
        {
            switch (UnitySingleton<ChallengeController>.Instance.CurrentChallengeTab)
            {
                case ChallengeData.EChallengeType.LastStand:
                    activePlaySubFolder = lastStandSubFolder;
                    break;
                case ChallengeData.EChallengeType.Event:
                    activePlaySubFolder = eventsSubFolder;
                    break;
                // Operation leaves activePlaySubFolder unchanged, which is the campaign default
                // from InitMenuUI unless something changed it earlier.
                case ChallengeData.EChallengeType.Operation:
                    break;
                case ChallengeData.EChallengeType.Mission:
                default:
                    activePlaySubFolder = campaignSubFolder;
                    break;
            }
            ActivateMenuFolder(playFolder);
        }

        // Runs after the listeners from InitMenuUI are attached, so copying stored settings into
        // the controls can trigger those listeners.
        SetOptionsValue();

        // Set last, so an exception earlier in setup makes the next FixedUpdate try again.
        setup = true;
    }

    /// <summary>
    /// Work that can lag slightly: the badge counts and the GPGS button label, which follows the
    /// sign-in state within about 0.2 seconds of a change.
    /// </summary>
    void SlowUpdate()
    {
        {
            UpdateNewAmountIcon(upgradesButtonNewAmountContainer, upgradesActiveTabNewAmountContainer, GetAllWeaponUpgradeReadyAmount());
        }
        {
            int amount = UnitySingleton<AchievementController>.Instance.GetNewAchievementAmount();

            UpdateNewAmountIcon(profileButtonNewAmountContainer, profileActiveTabNewAmountContainer, amount);
        }

        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            gpgsButton.GetComponentInChildren<LocalizedText>().LocalizedTextID = LocalizationManager.GOOGLE_LOGOUT_TEXT;
        }
        else
        {
            gpgsButton.GetComponentInChildren<LocalizedText>().LocalizedTextID = LocalizationManager.GOOGLE_LOGIN_TEXT;
        }
    }

    /// <summary>
    /// Keeps a tab's button badge and highlighted-tab badge matched. An amount of 0 or less hides
    /// both; an amount of 3 shows both with the text 3.
    /// </summary>
    void UpdateNewAmountIcon(GameObject buttonNewAmountContainer, GameObject activeTabNewAmountContainer, int amount)
    {
        // Update New amount icon
        bool display = amount > 0;

        buttonNewAmountContainer.SetActive(display);
        activeTabNewAmountContainer.SetActive(display);

        if (display)
        {
            buttonNewAmountContainer.GetComponentInChildren<Text>().text = amount.ToString();
            activeTabNewAmountContainer.GetComponentInChildren<Text>().text = amount.ToString();
        }
    }

    /// <summary>
    /// Dispatches to the update method of the visible play sub-tab; nothing runs when another
    /// top-level tab is shown.
    /// </summary>
    void UpdatePlay()
    {
        if (activeMenuFolder == playFolder)
        {
            if (activePlaySubFolder == campaignSubFolder)
            {
                UpdateMissions();
            }
            if (activePlaySubFolder == lastStandSubFolder)
            {
                UpdateLastStand();
            }
            if (activePlaySubFolder == eventsSubFolder)
            {
                UpdateEvents();
            }
        }
    }

    void UpdateMissions()
    {

    }

    void UpdateLastStand()
    {

    }

    void UpdateEvents()
    {

    }

    /// <summary>
    /// Besides showing or hiding the panel, swaps the back-button handler in FlowStateController:
    /// while the panel is hidden back opens it, and while it is shown back calls Quit. Calling this
    /// with the same value twice registers the same handler twice.
    /// </summary>
    public void ShowQuitInfoPopup(bool show)
    {
        quitInfoPanel.SetActive(show);

        // Handle Android Back button
        if (!show)
        {
            UnitySingleton<FlowStateController>.Instance.RegisterBackButton(UnitySingleton<FlowStateController>.Instance.ShowQuitInfoPanel);
            UnitySingleton<FlowStateController>.Instance.UnregisterBackButton(UnitySingleton<FlowStateController>.Instance.Quit);
        }
        else
        {
            UnitySingleton<FlowStateController>.Instance.UnregisterBackButton(UnitySingleton<FlowStateController>.Instance.ShowQuitInfoPanel);
            UnitySingleton<FlowStateController>.Instance.RegisterBackButton(UnitySingleton<FlowStateController>.Instance.Quit);
        }
    }

    /// <summary>
    /// Shows or hides the boss info panel without touching the back-button handlers.
    /// </summary>
    public void ShowBossInfoPopup(bool show)
    {
        bossInfoPanel.SetActive(show);
    }

    /// <summary>
    /// Opening sets the description text and rebinds both close buttons to this id. Closing with
    /// show false also calls ChallengeController.LastStandButtonClicked(id), so dismissing the
    /// popup carries on to the last-stand action for that id.
    /// </summary>
    public void ShowLastStandInfoPopup(bool show, int id)
    {
        lastStandInfoPanel.SetActive(show);

        if (show)
        {
            GameObject bossDesc = GameUtils.GetChildGameObject(lastStandInfoPanel, "BossDesc");
            bossDesc.GetComponent<LocalizedText>().LocalizedTextID = LocalizationManager.LASTSTAND_POPUP_GP_DESC;

            // Old listeners are removed first; otherwise each opening would add another pair and
            // one click would run the handler several times with older ids.
            dismissLastStandInfoButton.onClick.RemoveAllListeners();
            closeLastStandInfoButton.onClick.RemoveAllListeners();
            dismissLastStandInfoButton.onClick.AddListener(() => { ShowLastStandInfoPopup(false, id); });
            closeLastStandInfoButton.onClick.AddListener(() => { ShowLastStandInfoPopup(false, id); });
        }
        else
        {
            UnitySingleton<ChallengeController>.Instance.LastStandButtonClicked(id);
        }
    }

    /// <summary>
    /// Dispatches to the update method of the visible store page, following the same pattern as
    /// UpdatePlay.
    /// </summary>
    void UpdateStore()
    {
        if (activeMenuFolder == storeFolder)
        {
            if (activeStoreSubFolder == standardPacksSubFolder)
            {
                UpdatePacks();
            }
            if (activeStoreSubFolder == goldPacksSubFolder)
            {
                UpdateBoosters();
            }
            if (activeStoreSubFolder == creditPacksSubFolder)
            {
                UpdateCurrencies();
            }
        }
    }

    void UpdatePacks()
    {
        
    }

    void UpdateBoosters()
    {
        
    }

    void UpdateCurrencies()
    {
        
    }

    /// <summary>
    /// Any currency type other than Gold is shown as credits. Example: currencyMissing 150 with
    /// Gold shows the gold amount 150, the gold icon and the go-to-gold-store button, and hides the
    /// credit versions. Both amount texts are written even though only one is visible.
    /// </summary>
    public void ShowNotEnoughCurrencyPopup(int currencyMissing, GameUtils.ECurrencyType currencyType)
    {
        notEnoughCurrencyPanel.SetActive(true);

        bool isGoldStore = currencyType == GameUtils.ECurrencyType.Gold;

        goToGoldStoreButton.gameObject.SetActive(isGoldStore);
        goToCreditStoreButton.gameObject.SetActive(!isGoldStore);

        GameObject goldRoot = GameUtils.GetChildGameObject(notEnoughCurrencyPanel, "goldAmount");
        goldRoot.SetActive(isGoldStore);
        goldRoot.GetComponent<Text>().text = currencyMissing.ToString();

        GameObject creditRoot = GameUtils.GetChildGameObject(notEnoughCurrencyPanel, "creditAmount");
        creditRoot.SetActive(!isGoldStore);
        creditRoot.GetComponent<Text>().text = currencyMissing.ToString();

        GameUtils.GetChildGameObject(notEnoughCurrencyPanel, "goldIcon").SetActive(isGoldStore);
        GameUtils.GetChildGameObject(notEnoughCurrencyPanel, "creditIcon").SetActive(!isGoldStore);

    }

    /// <summary>
    /// With the default None the popup only closes; Gold or Credit also opens that store page
    /// through the matching Open...PacksTab method.
    /// </summary>
    void HideNotEnoughCurrencyPopup(GameUtils.ECurrencyType currencyType = GameUtils.ECurrencyType.None)
    {
        notEnoughCurrencyPanel.SetActive(false);

        if (currencyType == GameUtils.ECurrencyType.Gold)
        {
            OpenGoldPacksTab();
        }
        else if (currencyType == GameUtils.ECurrencyType.Credit)
        {
            OpenCreditPacksTab();
        }
    }

    /// <summary>
    /// Dispatches to the update method of the visible upgrades page.
    /// </summary>
    void UpdateUpgrades()
    {
        if (activeMenuFolder == upgradesFolder)
        {
            if (activeUpgradeSubFolder == weaponSubFolder)
            {
                UpdateWeaponUpgrades();
            }
            if (activeUpgradeSubFolder == consumableSubFolder)
            {
                UpdateConsumables();
            }
        }
    }

    void UpdateWeaponUpgrades()
    {
        
    }

    void UpdateConsumables()
    {

    }

    /// <summary>
    /// Redraws the whole weapon page for selectedWeaponID: rank icon, level and progress, name,
    /// description, image, lock state with unlock price or required level, the upgrade pack, the
    /// eight upgrade slots and finally the weapon selectors. Called on selection, tab activation,
    /// upgrade, unlock and when the OpenPrize scene unloads.
    /// </summary>
    void RefreshSelectedWeaponUI()
    {
        // Weapon Rank
        WeaponData weaponData = UnitySingleton<WeaponController>.Instance.FindWeaponData(selectedWeaponID);

        int weaponRank = UnitySingleton<UpgradeController>.Instance.GetWeaponRankLevel(selectedWeaponID);

        GameObject weaponRankIconContainer = GameUtils.GetChildGameObject(weaponSubFolder, "IconWeaponRankContainer");

        {
            List<Transform> components = new List<Transform>();
            // The true argument includes inactive children, which is required because all but one
            // rank icon are normally hidden.
            weaponRankIconContainer.transform.GetComponentsInChildren(true, components);

            for (int k = 0; k < components.Count; k++)
            {
                if (components[k].gameObject.name.StartsWith("IconWeaponRankLv"))
                {
                    // Only the exact name match stays active. With rank 1, IconWeaponRankLv1 is
                    // shown while IconWeaponRankLv10 also starts with the prefix but fails the
                    // equality check and is hidden.
                    components[k].gameObject.SetActive(components[k].gameObject.name == "IconWeaponRankLv" + weaponRank);
                }
            }
        }


        GameUtils.GetChildGameObject(weaponSubFolder, "TextWeaponRank", false).GetComponent<Text>().text = "Lv. " + weaponRank;

        GameObject weaponRankSlider = GameUtils.GetChildGameObject(weaponSubFolder, "SliderWeaponRank");
        // The progress slider is shown only below rank 10; at rank 10 or above there is no next
        // rank to fill.
        weaponRankSlider.SetActive(weaponRank < 10);
        weaponRankSlider.GetComponent<Slider>().value = UnitySingleton<UpgradeController>.Instance.GetWeaponRankProgression(selectedWeaponID);

        // Weapon Name
        GameUtils.GetChildGameObject(weaponSubFolder, "TextWeaponName", false).GetComponent<Text>().text = GameUtils.GetWeaponLocalizedName(selectedWeaponID).ToUpper();

        // Weapon Desc
        GameUtils.GetChildGameObject(weaponSubFolder, "TextWeaponDesc", false).GetComponent<Text>().text = GameUtils.GetWeaponLocalizedDesc(selectedWeaponID);

        // Weapon Image
        GameUtils.GetChildGameObject(weaponSubFolder, "ImageWeapon", false).GetComponent<Image>().sprite = weaponData.weapon3DImage;

        // Weapon Locked
        bool weaponLocked = !UnitySingleton<WeaponController>.Instance.IsWeaponUnlocked(selectedWeaponID);

        GameObject weaponLockedContainer = GameUtils.GetChildGameObject(weaponSubFolder, "WeaponLockedContainer");
        weaponLockedContainer.SetActive(weaponLocked);
        if (weaponLocked)
        {
            GameObject labelGO = GameUtils.GetChildGameObject(weaponLockedContainer, "UnlockLabel");
            GameObject buttonGO = GameUtils.GetChildGameObject(weaponLockedContainer, "UnlockBtn");
            int currentSector = UnitySingleton<ChallengeController>.Instance.GetChallengeProgressionIndex();
            // Strictly greater: with unlockLvl 5 the unlock button appears at progression index 6,
            // while at index 5 the level requirement text is still shown.
            bool sectorReached = currentSector > weaponData.unlockLvl;

            // A weapon with unlockPrice 0 or below never gets a purchase button, even once its
            // level is reached.
            bool enableButtons = sectorReached && weaponData.unlockPrice > 0;
            labelGO.SetActive(enableButtons);
            buttonGO.SetActive(enableButtons);

            if (enableButtons)
            {
                buttonGO.GetComponentInChildren<Text>().text = weaponData.unlockPrice.ToString("0");
            }

            GameObject textSectorLockGO = GameUtils.GetChildGameObject(weaponLockedContainer, "UnlockLvlText");
            textSectorLockGO.SetActive(!sectorReached);

            if (!sectorReached)
            {
                // The level shown is converted from the sector number through ChallengeController,
                // so it can differ from unlockLvl.
                textSectorLockGO.GetComponent<LocalizedText>().LocalizedFullText = LocalizationManager.UNLOCK_LVL_TEXT + " " + UnitySingleton<ChallengeController>.Instance.ConvertSectorNumberToChallengeNumber(weaponData.unlockLvl);
            }
        }

        // Upgrade Pack
        GameObject upgradePack = GameUtils.GetChildGameObject(weaponSubFolder, "UpgradePack");
        upgradePack.SetActive(!weaponLocked);

        // Pack image and price come from PackController, so they are filled only once it reports
        // its scene setup; otherwise the previous contents stay.
        if (!weaponLocked && UnitySingleton<PackController>.Instance.isSceneSetup)
        {
            GameUtils.GetChildGameObject(upgradePack, "WeaponPackImage", false).GetComponent<Image>().sprite = UnitySingleton<PackController>.Instance.GetWeaponPackImage(selectedWeaponID);
            GameUtils.GetChildGameObject(upgradePack, "TextCost", false).GetComponent<Text>().text = UnitySingleton<PackController>.Instance.GetWeaponPackPrice(selectedWeaponID).ToString("0");
        }

        // Weapon upgrades
        for (int i = 0; i < (int)GameUtils.EWeaponUpgrade.COUNT; i++)
        {
            // Slot i shows the stat from GetOrderedWeaponUpgrade(i), matching the click binding
            // made in WeaponUpgradeCallBacks.
            GameUtils.EWeaponUpgrade currentWeaponUpgrade = GetOrderedWeaponUpgrade(i);

            int currentLvl = UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(selectedWeaponID, currentWeaponUpgrade);

            GameObject prefab = GameUtils.GetChildGameObject(weaponSubFolder, "prefab_upgradeInfo (" + i + ")", false);

            GameUtils.GetChildGameObject(prefab, "textUpgradeName", false).GetComponent<Text>().text = GameUtils.GetWeaponUpgradeLocalizedName(selectedWeaponID, currentWeaponUpgrade);

            Text valueText = GameUtils.GetChildGameObject(prefab, "textUpgradeValue", false).GetComponent<Text>();
            // The returned multiplier goes to the stat text, and any value above 1 colors it as
            // boosted; 1 or less shows white.
            float valueBoost = UnitySingleton<BoosterController>.Instance.IsStatUpgraded(currentWeaponUpgrade);
            valueText.text = UnitySingleton<WeaponController>.Instance.GetWeaponBaseStatWithString(selectedWeaponID, currentWeaponUpgrade, valueBoost);
            if (valueBoost > 1)
            {
                valueText.color = GameUtils.COLOR_STAT_BOOSTED;
            }
            else
            {
                valueText.color = Color.white;
            }

            GameUtils.GetChildGameObject(prefab, "textUpgradeLevel", false).GetComponent<Text>().text = "Lv. " + currentLvl;

            int currentAmountOfCards = UnitySingleton<CardsController>.Instance.GetWeaponCards(selectedWeaponID, currentWeaponUpgrade);
            // The cards needed depend on the stat's current level, so each upgrade changes the
            // next requirement.
            int requiredAmountOfCards = UnitySingleton<UpgradeController>.Instance.GetAmountOfCardsPerLvl(currentLvl);

            bool isMaxLvl = currentLvl == 10;
            // A slot can be bought only with enough cards, below level 10 and on an unlocked
            // weapon. The badge counts in GetWeaponUpgradeReadyAmount skip the unlock check.
            bool enoughCardsForUpgrade = currentAmountOfCards >= requiredAmountOfCards && !isMaxLvl && UnitySingleton<WeaponController>.Instance.IsWeaponUnlocked(selectedWeaponID);

            Button upgradeButton = prefab.GetComponent<Button>();
            upgradeButton.interactable = enoughCardsForUpgrade;

            // The card progress panel and the price panel are exact opposites, so a slot shows
            // either progress or a price.
            GameUtils.GetChildGameObject(prefab, "CardProgressPanel").SetActive(!enoughCardsForUpgrade);
            GameUtils.GetChildGameObject(prefab, "UpgradePricePanel").SetActive(enoughCardsForUpgrade);

            if (!isMaxLvl)
            {
                GameUtils.GetChildGameObject(prefab, "cardsQty").GetComponent<Text>().text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(LocalizationManager.CARDS_TEXT) + " " + currentAmountOfCards + "/" + requiredAmountOfCards;
                // Example: 3 cards with 5 required shows Cards 3/5 and sets both progress bars to
                // 0.6. A ready slot can exceed 1, which the slider clamps to its maximum.
                GameUtils.GetChildGameObject(prefab, "cardProgressBar (1)").GetComponent<Slider>().value = (float)currentAmountOfCards / (float)requiredAmountOfCards;
                GameUtils.GetChildGameObject(prefab, "cardProgressBar").GetComponent<Slider>().value = (float)currentAmountOfCards / (float)requiredAmountOfCards;
            }
            else
            {
                GameUtils.GetChildGameObject(prefab, "cardsQty").GetComponent<Text>().text = "MAX";
                GameUtils.GetChildGameObject(prefab, "cardProgressBar (1)").GetComponent<Slider>().value = 1;
                GameUtils.GetChildGameObject(prefab, "cardProgressBar").GetComponent<Slider>().value = 1;
            }

            // The credit cost is written even when the price panel is hidden, so it is already
            // correct when the slot becomes buyable.
            GameUtils.GetChildGameObject(prefab, "textPrice").GetComponent<Text>().text = UnitySingleton<UpgradeController>.Instance.GetCreditCostPerUpgradeLvl(currentLvl) + "";
        }

        // Runs after the panel so the selector highlight and badges match the new
        // selectedWeaponID.
        UpdateAllWeaponSelectors();
    }

    /// <summary>
    /// Fixes the display order of the eight upgrade slots, from GROUND at 0 to HEALTH at 7. Any
    /// other index returns COUNT.
    /// </summary>
    GameUtils.EWeaponUpgrade GetOrderedWeaponUpgrade(int index)
    {
        GameUtils.EWeaponUpgrade weaponUpgrade = GameUtils.EWeaponUpgrade.COUNT;
        switch (index)
        {
            case 0:
                weaponUpgrade = GameUtils.EWeaponUpgrade.GROUND;
                break;
            case 1:
                weaponUpgrade = GameUtils.EWeaponUpgrade.AIR;
                break;
            case 2:
                weaponUpgrade = GameUtils.EWeaponUpgrade.SPEED;
                break;
            case 3:
                weaponUpgrade = GameUtils.EWeaponUpgrade.EXPLOSION_RADIUS;
                break;
            case 4:
                weaponUpgrade = GameUtils.EWeaponUpgrade.RELOAD;
                break;
            case 5:
                weaponUpgrade = GameUtils.EWeaponUpgrade.REGEN;
                break;
            case 6:
                weaponUpgrade = GameUtils.EWeaponUpgrade.VISIBILITY_RADIUS;
                break;
            case 7:
                weaponUpgrade = GameUtils.EWeaponUpgrade.HEALTH;
                break;
        }
        return weaponUpgrade;
    }

    /// <summary>
    /// Sum over unlocked weapons only, feeding the upgrades tab badge in SlowUpdate. Example: two
    /// unlocked weapons with 1 and 2 ready stats give 3.
    /// </summary>
    int GetAllWeaponUpgradeReadyAmount()
    {
        int totalReadyAmount = 0;

        for (int i = 0; i < (int)GameUtils.BaseID.COUNT; i++)
        {
            if (UnitySingleton<WeaponController>.Instance.IsWeaponUnlocked((GameUtils.BaseID)i))
            {
                totalReadyAmount += GetWeaponUpgradeReadyAmount((GameUtils.BaseID)i);
            }
        }

        return totalReadyAmount;
    }

    /// <summary>
    /// Counts stats below level 10 whose card count meets the requirement. It walks the enum values
    /// directly instead of the slot order, which does not change a count.
    /// </summary>
    int GetWeaponUpgradeReadyAmount(GameUtils.BaseID weaponID)
    {
        int upgradeReadyAmount = 0;

        for (int i = 0; i < (int)GameUtils.EWeaponUpgrade.COUNT; i++)
        {
            int currentLvl = UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(weaponID, (GameUtils.EWeaponUpgrade)i);
            int currentAmountOfCards = UnitySingleton<CardsController>.Instance.GetWeaponCards(weaponID, (GameUtils.EWeaponUpgrade)i);
            int requiredAmountOfCards = UnitySingleton<UpgradeController>.Instance.GetAmountOfCardsPerLvl(currentLvl);

            bool isMaxLvl = currentLvl == 10;
            bool enoughCardsLeftForUpgrade = currentAmountOfCards >= requiredAmountOfCards && !(isMaxLvl);

            if (enoughCardsLeftForUpgrade)
            {
                upgradeReadyAmount++;
            }
        }

        return upgradeReadyAmount;
    }

   /// <summary>
   /// Refreshes the selector of every BaseID up to COUNT, so the highlight moves off the previously
   /// selected weapon.
   /// </summary>
   void UpdateAllWeaponSelectors()
    {
        for (int i = 0; i < (int)GameUtils.BaseID.COUNT; i++)
        {
            GameUtils.BaseID currentWeaponID = (GameUtils.BaseID)i;
            UpdateWeaponSelector(currentWeaponID);
        }
    }

    /// <summary>
    /// Maps a weapon to its selector object prefab_selectorUpgrade (index); IDs outside the six
    /// listed keep index 0. Both side bars mark the selected weapon, and the Locked overlay follows
    /// WeaponController.
    /// </summary>
    void UpdateWeaponSelector(GameUtils.BaseID weaponID)
    {
        int index = 0;

        switch (weaponID)
        {
            case GameUtils.BaseID.ARTILLERY:
                index = 0;
                break;
            case GameUtils.BaseID.FLAK:
                index = 1;
                break;
            case GameUtils.BaseID.MISSILE:
                index = 2;
                break;
            case GameUtils.BaseID.LASER:
                index = 3;
                break;
            case GameUtils.BaseID.RAILGUN:
                index = 4;
                break;
            case GameUtils.BaseID.ROCKETS:
                index = 5;
                break;
        }

        GameObject selectorWeapon = GameUtils.GetChildGameObject(weaponSubFolder, "prefab_selectorUpgrade (" + index + ")", false);

        Image leftBar = GameUtils.GetChildGameObject(selectorWeapon, "leftSide", false).GetComponent<Image>();
        Image rightBar = GameUtils.GetChildGameObject(selectorWeapon, "rightSide", false).GetComponent<Image>();

        bool isSelected = selectedWeaponID == weaponID;

        // The chained assignment gives both bars the same state, so each selector is either fully
        // marked or not at all.
        leftBar.enabled = rightBar.enabled = isSelected;

        UpdateWeaponUpgradeReadyAmount(weaponID, selectorWeapon);

        bool isWeaponLocked = !UnitySingleton<WeaponController>.Instance.IsWeaponUnlocked(weaponID);
        GameUtils.GetChildGameObject(selectorWeapon, "Locked").SetActive(isWeaponLocked);

    }

    /// <summary>
    /// Per-weapon badge on the selector. It counts ready stats even for locked weapons, because
    /// GetWeaponUpgradeReadyAmount does not check the unlock.
    /// </summary>
    void UpdateWeaponUpgradeReadyAmount(GameUtils.BaseID weaponID, GameObject selectorUpgradeGO)
    {
        int amount = GetWeaponUpgradeReadyAmount(weaponID);

        // Update New amount icon

        GameObject newAmountContainer = GameUtils.GetChildGameObject(selectorUpgradeGO, "prefab_newAmountIcon");

        bool display = amount > 0;

        newAmountContainer.SetActive(display);

        if (display)
        {
            newAmountContainer.GetComponentInChildren<Text>().text = amount + "";
        }
    }

    /// <summary>
    /// Public entry that upgrades the given stat on selectedWeaponID, whichever weapon that is, and
    /// redraws the page.
    /// </summary>
    public void UpgradeArtilleryStat(GameUtils.EWeaponUpgrade weaponUpgradeID)
    {
        WeaponUpgradeButtonClicked(weaponUpgradeID);
    }

    /// <summary>
    /// Upgrades through UpgradeController and then redraws the whole weapon page, so levels, card
    /// counts, prices and badges all reflect the change.
    /// </summary>
    void WeaponUpgradeButtonClicked(GameUtils.EWeaponUpgrade weaponUpgradeID)
    {
        UnitySingleton<UpgradeController>.Instance.UpgradeWeapon(selectedWeaponID, weaponUpgradeID, false);
        RefreshSelectedWeaponUI();
    }

    /// <summary>
    /// Redraws the consumable page for selectedConsumableID: name, description, icon, amount,
    /// stats, lock text, support pack price and finally the selectors.
    /// </summary>
    void RefreshSelectedConsumableUI()
    {
        // Consumable Name
        GameUtils.GetChildGameObject(consumableSubFolder, "TextConsumableName", false).GetComponent<Text>().text = GameUtils.GetConsumableLocalizedName(selectedConsumableID).ToUpper();

        // Consumable Desc
        GameUtils.GetChildGameObject(consumableSubFolder, "TextConsumableDesc", false).GetComponent<Text>().text = GameUtils.GetConsumableLocalizedDesc(selectedConsumableID);

        // Consumable Image
        GameUtils.GetChildGameObject(consumableSubFolder, "ImageConsumable", false).GetComponent<Image>().sprite = GameUtils.GetConsumableIcon(selectedConsumableID, false);

        // Example: an amount of 4 shows x 4.
        GameUtils.GetChildGameObject(consumableSubFolder, "TextConsumableQty", false).GetComponent<Text>().text = "x " + UnitySingleton<ConsumableController>.Instance.GetConsumableAmount(selectedConsumableID);

        GameUtils.GetChildGameObject(consumableSubFolder, "TextConsumableStats", false).GetComponent<Text>().text = GameUtils.GetConsumableLocalizedStats(selectedConsumableID);

        // Consumable Locked
        bool consumableLocked = !UnitySingleton<ConsumableController>.Instance.IsConsumableUnlocked(selectedConsumableID);

        GameObject consumableLockedContainer = GameUtils.GetChildGameObject(consumableSubFolder, "ConsumableLockedContainer");
        consumableLockedContainer.SetActive(consumableLocked);
        if (consumableLocked)
        {
            GameObject textSectorLockGO = GameUtils.GetChildGameObject(consumableLockedContainer, "UnlockLvlText");

            int lvlUnlock = UnitySingleton<ConsumableController>.Instance.GetConsumableLvlUnlock(selectedConsumableID);
            textSectorLockGO.GetComponent<LocalizedText>().LocalizedFullText = LocalizationManager.UNLOCK_LVL_TEXT + " " + UnitySingleton<ChallengeController>.Instance.ConvertSectorNumberToChallengeNumber(lvlUnlock);
        }

        // Support Pack
        GameObject supportPack = GameUtils.GetChildGameObject(consumableSubFolder, "SupportPack", false);

        GameObject creditAmountGO = GameUtils.GetChildGameObject(supportPack, "creditAmount");
        GameObject goldAmountGO = GameUtils.GetChildGameObject(supportPack, "goldAmount");

        // The price of the shared support pack is shown with the icon of its currency. A currency
        // type other than Credit or Gold leaves these objects as they were.
        if (UnitySingleton<PackController>.Instance.UpgradeSupportPack.currencyType == GameUtils.ECurrencyType.Credit)
        {
            creditAmountGO.SetActive(true);
            creditAmountGO.GetComponent<Text>().text = UnitySingleton<PackController>.Instance.UpgradeSupportPack.packPrice.ToString("0");
            goldAmountGO.SetActive(false);

            GameUtils.GetChildGameObject(supportPack, "creditIcon").SetActive(true);
            GameUtils.GetChildGameObject(supportPack, "goldIcon").SetActive(false);
        }
        else if (UnitySingleton<PackController>.Instance.UpgradeSupportPack.currencyType == GameUtils.ECurrencyType.Gold)
        {
            goldAmountGO.SetActive(true);
            goldAmountGO.GetComponent<Text>().text = UnitySingleton<PackController>.Instance.UpgradeSupportPack.packPrice.ToString("0");
            creditAmountGO.SetActive(false);

            GameUtils.GetChildGameObject(supportPack, "goldIcon").SetActive(true);
            GameUtils.GetChildGameObject(supportPack, "creditIcon").SetActive(false);
        }

        //Update selectors

        UpdateAllConsumableSelectors();
    }

    /// <summary>
    /// Refreshes every consumable selector so only the selected one is marked.
    /// </summary>
    void UpdateAllConsumableSelectors()
    {
        for (int i = 0; i < (int)GameUtils.EConsumable.COUNT; i++)
        {
            GameUtils.EConsumable currentConsumableID = (GameUtils.EConsumable)i;
            UpdateConsumableSelector(currentConsumableID);
        }
    }

    /// <summary>
    /// Maps a consumable to its selector object prefab_selectorConsummable (index); values outside
    /// the five listed keep index 0. The side bars mark the selected one and the Locked overlay
    /// follows ConsumableController.
    /// </summary>
    void UpdateConsumableSelector(GameUtils.EConsumable consumableID)
    {
        int index = 0;

        switch (consumableID)
        {
            case GameUtils.EConsumable.Repair:
                index = 0;
                break;
            case GameUtils.EConsumable.Reload:
                index = 1;
                break;
            case GameUtils.EConsumable.Pulse:
                index = 2;
                break;
            case GameUtils.EConsumable.Slower:
                index = 3;
                break;
            case GameUtils.EConsumable.OhShit:
                index = 4;
                break;
        }

        GameObject selectorConsumable = GameUtils.GetChildGameObject(consumableSubFolder, "prefab_selectorConsummable (" + index + ")", false);

        Image leftBar = GameUtils.GetChildGameObject(selectorConsumable, "leftSide", false).GetComponent<Image>();
        Image rightBar = GameUtils.GetChildGameObject(selectorConsumable, "rightSide", false).GetComponent<Image>();

        bool isSelected = selectedConsumableID == consumableID;

        leftBar.enabled = rightBar.enabled = isSelected;

        bool isLocked = !UnitySingleton<ConsumableController>.Instance.IsConsumableUnlocked(consumableID);
        GameUtils.GetChildGameObject(selectorConsumable, "Locked").SetActive(isLocked);
    }

    /// <summary>
    /// Shows the unlock popup for a weapon and makes it the selected weapon, so closing the popup
    /// opens the upgrades tab on it.
    /// </summary>
    public void ShowUnlockedWeaponPopup(GameUtils.BaseID weaponID, int unlockLvl)
    {
        unlockedItemPanel.SetActive(true);

        // Registered so the back button closes this popup; HideUnlockedItemPopup unregisters it.
        UnitySingleton<FlowStateController>.Instance.RegisterBackButton(HideUnlockedItemPopup);

        // The level is zero-padded to three digits, so unlockLvl 7 shows as 007 after the
        // localized level text.
        sectorText.text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(LocalizationManager.LEVEL_TEXT) + " " + unlockLvl.ToString("000");
        unlockedItemImage.sprite = UnitySingleton<WeaponController>.Instance.FindWeaponData(weaponID).baseImage;
        unlockedItemText.text = GameUtils.GetWeaponLocalizedName(weaponID) + " " + UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(LocalizationManager.WEAPON_UNLOCKED_TEXT);

        selectedWeaponID = weaponID;
    }

    /// <summary>
    /// Shows the unlock popup for a consumable and selects it.
    /// </summary>
    public void ShowUnlockedConsumablePopup(GameUtils.EConsumable consumableID, int unlockLvl)
    {
        unlockedItemPanel.SetActive(true);

        UnitySingleton<FlowStateController>.Instance.RegisterBackButton(HideUnlockedItemPopup);

        sectorText.text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(LocalizationManager.LEVEL_TEXT) + " " + unlockLvl.ToString("000");
        unlockedItemImage.sprite = GameUtils.GetConsumableIcon(consumableID, true);
        unlockedItemText.text = GameUtils.GetConsumableLocalizedName(consumableID) + " " + UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(LocalizationManager.CONSUMABLE_UNLOCKED_TEXT);

        selectedConsumableID = consumableID;
        // Resets the weapon to ARTILLERY so HideUnlockedItemPopup takes the consumable branch
        // instead of the weapon branch.
        selectedWeaponID = GameUtils.BaseID.ARTILLERY;
    }

    /// <summary>
    /// Closes the popup, removes its back-button handler and opens the upgrades tab, then picks the
    /// page from the selection markers.
    /// </summary>
    void HideUnlockedItemPopup()
    {
        unlockedItemPanel.SetActive(false);

        UnitySingleton<FlowStateController>.Instance.UnregisterBackButton(HideUnlockedItemPopup);

        // This already reopens the remembered upgrades page; the checks below only switch pages
        // when a marker differs from its default.
        ActivateMenuFolder(upgradesFolder);

        // Example: after unlocking Pulse the weapon is ARTILLERY and the consumable Pulse, so the
        // consumable page opens. After unlocking Repair both markers are at their defaults and the
        // remembered page stays.
        if (selectedWeaponID != GameUtils.BaseID.ARTILLERY)
        {
            ActivateUpgradeSubFolder(weaponSubFolder);
        }
        else if (selectedConsumableID != GameUtils.EConsumable.Repair)
        {
            ActivateUpgradeSubFolder(consumableSubFolder);
        }
    }

    /// <summary>
    /// Runs the achievements update only while the profile tab shows the achievements page.
    /// </summary>
    void UpdateProfile()
    {
        if (activeMenuFolder == profileFolder && activeProfileSubFolder == achievementSubFolder)
        {
            UpdateAchievements();
        }
    }

    void UpdateAchievements()
    {

    }

    /// <summary>
    /// Runs the settings update only while the options tab shows the settings page.
    /// </summary>
    void UpdateOptions()
    {
        if (activeMenuFolder == optionsFolder && activeOptionsSubFolder == optionsSubFolder)
        {
            UpdateSettings();
        }
    }

    void UpdateSettings()
    {
        
    }

    /// <summary>
    /// Copies stored language, volumes, graphics level and drag-and-release into the controls.
    /// Setting a control's value from code fires its listener when the value changes, so the
    /// matching ...ValueChanged handlers can run here too.
    /// </summary>
    void SetOptionsValue()
    {
        SetLanguageValue();
        SetAudioValues();
        SetGraphicSettingToggle();
        SetDragAndReleaseToggle();
    }

    /// <summary>
    /// Dropdown order is English 0, French 1, German 2; any other current language shows the
    /// English entry.
    /// </summary>
    void SetLanguageValue()
    {
        switch (UnitySingleton<LocalizationManager>.Instance.CurrentLanguage)
        {
            case SystemLanguage.English:
                languageSelector.value = 0;
                break;

            case SystemLanguage.French:
                languageSelector.value = 1;
                break;

            case SystemLanguage.German:
                languageSelector.value = 2;
                break;

            default:
                languageSelector.value = 0;
                break;
        }
    }

    /// <summary>
    /// Maps the dropdown index back to a language and assigns it only when it differs from the
    /// current one. The analytics event is recorded on every call, whether or not the language
    /// changed.
    /// </summary>
    void LanguageValueChanged()
    {
        switch (languageSelector.value)
        {
            case 0:
                if (UnitySingleton<LocalizationManager>.Instance.CurrentLanguage != SystemLanguage.English)
                {
                    UnitySingleton<LocalizationManager>.Instance.CurrentLanguage = SystemLanguage.English;
                }
                break;

            case 1:
                if (UnitySingleton<LocalizationManager>.Instance.CurrentLanguage != SystemLanguage.French)
                {
                    UnitySingleton<LocalizationManager>.Instance.CurrentLanguage = SystemLanguage.French;
                }
                break;

            case 2:
                if (UnitySingleton<LocalizationManager>.Instance.CurrentLanguage != SystemLanguage.German)
                {
                    UnitySingleton<LocalizationManager>.Instance.CurrentLanguage = SystemLanguage.German;
                }
                break;
        }
        DeltaDNA.GameEvent ddEvent = new DeltaDNA.GameEvent("languageChanged");
        ddEvent = ddEvent.AddParam("language", UnitySingleton<LocalizationManager>.Instance.CurrentLanguage.ToString());
        DeltaDNA.DDNA.Instance.RecordEvent(ddEvent);

    }

    /// <summary>
    /// Loads the stored volumes into the sliders; a change in value fires the slider handlers,
    /// which also update the percentage labels.
    /// </summary>
    void SetAudioValues()
    {
        musicSlider.value = UnitySingleton<AudioManager>.Instance.GetMusicVolumeJSON();
        soundSlider.value = UnitySingleton<AudioManager>.Instance.GetSoundVolumeJSON();
    }

    void MusicSliderValueChanged()
    {
        // The percentage is truncated, not rounded: a value of 0.755 shows 75%. The label is the
        // TextPourcentage sibling under the slider's parent.
        GameUtils.GetChildGameObject((musicSlider.transform.parent).gameObject, "TextPourcentage", false).GetComponent<Text>().text = "" + (int)(musicSlider.value * 100) + "%";
        UnitySingleton<AudioManager>.Instance.SetMusicVolume(musicSlider.value);
    }

    void SoundSliderValueChanged()
    {
        GameUtils.GetChildGameObject((soundSlider.transform.parent).gameObject, "TextPourcentage", false).GetComponent<Text>().text = "" + (int)(soundSlider.value * 100) + "%";
        UnitySingleton<AudioManager>.Instance.SetSoundVolume(soundSlider.value);
    }

    /// <summary>
    /// Exactly one toggle ends up on; any setting other than Performance or Normal selects the
    /// quality toggle.
    /// </summary>
    void SetGraphicSettingToggle()
    {
        if (UnitySingleton<SettingsController>.Instance.GetGraphicSettings() == SettingsController.EGraphicSetting.Performance)
        {
            performanceToggle.isOn = true;
            qualityToggle.isOn = false;
            normalToggle.isOn = false;
        }
        else if (UnitySingleton<SettingsController>.Instance.GetGraphicSettings() == SettingsController.EGraphicSetting.Normal)
        {
            normalToggle.isOn = true;
            performanceToggle.isOn = false;
            qualityToggle.isOn = false;
        }
        else
        {
            normalToggle.isOn = false;
            performanceToggle.isOn = false;
            qualityToggle.isOn = true;
        }
    }
     
    void SetDragAndReleaseToggle()
    {
        dragAndReleaseToggle.isOn = UnitySingleton<SettingsController>.Instance.GetDragAndRelease();
    }

    void DragAndReleaseValueChanged()
    {
        UnitySingleton<SettingsController>.Instance.SetDragAndRelease(dragAndReleaseToggle.isOn);
    }

    /// <summary>
    /// Acts only when the toggle for this setting is now on. Example: switching from Normal to
    /// Quality fires Normal with its toggle off, which is ignored, and Quality with its toggle on,
    /// which is saved.
    /// </summary>
    void GraphicSettingValueChanged(SettingsController.EGraphicSetting newGraphicSetting)
    {
        if (newGraphicSetting == SettingsController.EGraphicSetting.Performance && performanceToggle.isOn
            || newGraphicSetting == SettingsController.EGraphicSetting.Quality && qualityToggle.isOn
            || newGraphicSetting == SettingsController.EGraphicSetting.Normal && normalToggle.isOn)
        {
            UnitySingleton<SettingsController>.Instance.SetGraphicSettings(newGraphicSetting);
        }
    }
    
    /// <summary>
    /// Shows or hides the credits screen found by name under menuCanvas; an analytics event is
    /// recorded only when it opens.
    /// </summary>
    void SetCreditsPopup(bool enable)
    {
        GameUtils.GetChildGameObject(menuCanvas, "CreditsPopup").SetActive(enable);
        if (enable)
        {
            DeltaDNA.DDNA.Instance.RecordEvent(new DeltaDNA.GameEvent("showCredits"));
        }
    }

    /// <summary>
    /// Public shortcuts for other code to switch the top-level tab.
    /// </summary>
    public void OpenUpgrade()
    {
        ActivateMenuFolder(upgradesFolder);
    }

    public void OpenPlay()
    {
        ActivateMenuFolder(playFolder);
    }
    
    /// <summary>
    /// Opening the store first restores its remembered page; the second call then switches to the
    /// credit packs page.
    /// </summary>
    void OpenCreditPacksTab()
    {
        ActivateMenuFolder(storeFolder);
        ActivateStoreSubFolder(creditPacksSubFolder);
    }

    void OpenGoldPacksTab()
    {
        ActivateMenuFolder(storeFolder);
        ActivateStoreSubFolder(goldPacksSubFolder);
    }

    /// <summary>
    /// Switches the top-level tab and records it when analytics has started. The order is: hide all
    /// folders, show the chosen one, show all tab buttons, hide all highlighted tabs, then swap the
    /// chosen tab's button for its highlight and restore its remembered sub-tab.
    /// </summary>
    void ActivateMenuFolder(GameObject activeFolder)
    {
        //send nav to DD when DD is loaded
        if (DeltaDNA.DDNA.Instance.HasStarted)
        {
            DeltaDNA.GameEvent ddEvent = new DeltaDNA.GameEvent("navigation");
            ddEvent = ddEvent.AddParam("navigationName", activeFolder.name).AddParam("sceneName", SceneManager.GetActiveScene().name);
            DeltaDNA.DDNA.Instance.RecordEvent(ddEvent);
        }

        // All five are hidden first, so exactly one folder stays visible whichever tab was open
        // before.
        playFolder.SetActive(false);
        storeFolder.SetActive(false);
        upgradesFolder.SetActive(false);
        profileFolder.SetActive(false);
        optionsFolder.SetActive(false);

        activeMenuFolder = activeFolder;
        activeFolder.SetActive(true);

        // Every button is made visible again so the previously selected tab gets its button back.
        playButton.gameObject.SetActive(true);
        storeButton.gameObject.SetActive(true);
        upgradesButton.gameObject.SetActive(true);
        profileButton.gameObject.SetActive(true);
        optionsButton.gameObject.SetActive(true);

        playActiveTab.SetActive(false);
        storeActiveTab.SetActive(false);
        upgradesActiveTab.SetActive(false);
        profileActiveTab.SetActive(false);
        optionsActiveTab.SetActive(false);

        // Restoring the sub-tab also refreshes it; for upgrades this redraws the weapon or
        // consumable page.
        if (activeFolder == playFolder)
        {
            playActiveTab.SetActive(true);
            playButton.gameObject.SetActive(false);
            ActivatePlaySubFolder(activePlaySubFolder);
        }
        else if (activeFolder == storeFolder)
        {
            storeActiveTab.SetActive(true);
            storeButton.gameObject.SetActive(false);
            ActivateStoreSubFolder(activeStoreSubFolder);
        }
        else if (activeFolder == upgradesFolder)
        {
            upgradesActiveTab.SetActive(true);
            upgradesButton.gameObject.SetActive(false);
            ActivateUpgradeSubFolder(activeUpgradeSubFolder);
        }
        else if (activeFolder == profileFolder)
        {
            profileActiveTab.SetActive(true);
            profileButton.gameObject.SetActive(false);
            ActivateProfileSubFolder(activeProfileSubFolder);
            // Opening the profile tab also tells AchievementController to refresh its UI.
            UnitySingleton<AchievementController>.Instance.UpdateAchievementUI();
        }
        else if (activeFolder == optionsFolder)
        {
            optionsActiveTab.SetActive(true);
            optionsButton.gameObject.SetActive(false);
            ActivateOptionsSubFolder(activeOptionsSubFolder);
        }

    }

    /// <summary>
    /// Unlike ActivateMenuFolder, records the analytics event without checking whether analytics
    /// has started. Hides all play pages, shows the chosen one, swaps its button for its highlight
    /// and stores the matching challenge type in ChallengeController, which SetupScene reads later.
    /// </summary>
    void ActivatePlaySubFolder(GameObject activePlayFolder)
    {
        //send nav to DD
        DeltaDNA.GameEvent ddEvent = new DeltaDNA.GameEvent("navigation");
        ddEvent = ddEvent.AddParam("navigationName", activePlayFolder.name).AddParam("sceneName", SceneManager.GetActiveScene().name);
        DeltaDNA.DDNA.Instance.RecordEvent(ddEvent);

        campaignSubFolder.SetActive(false);
        lastStandSubFolder.SetActive(false);
        eventsSubFolder.SetActive(false);

        activePlaySubFolder = activePlayFolder;
        activePlayFolder.SetActive(true);

        campaignButton.gameObject.SetActive(true);
        lastStandButton.gameObject.SetActive(true);
        eventsButton.gameObject.SetActive(true);
        
        campaignActiveTab.SetActive(false);
        lastStandActiveTab.SetActive(false);
        eventsActiveTab.SetActive(false);

        if (activePlayFolder == campaignSubFolder)
        {
            campaignActiveTab.SetActive(true);
            campaignButton.gameObject.SetActive(false);
            UnitySingleton<ChallengeController>.Instance.CurrentChallengeTab = ChallengeData.EChallengeType.Mission;
        }
        else if (activePlayFolder == lastStandSubFolder)
        {
            lastStandActiveTab.SetActive(true);
            lastStandButton.gameObject.SetActive(false);
            UnitySingleton<ChallengeController>.Instance.CurrentChallengeTab = ChallengeData.EChallengeType.LastStand;
        }
        else if (activePlayFolder == eventsSubFolder)
        {
            eventsActiveTab.SetActive(true);
            eventsButton.gameObject.SetActive(false);
            UnitySingleton<ChallengeController>.Instance.CurrentChallengeTab = ChallengeData.EChallengeType.Event;
        }
    }

    /// <summary>
    /// Same pattern for the store: hide all pages, show the chosen one, show all page buttons, then
    /// swap the chosen button for its highlight.
    /// </summary>
    void ActivateStoreSubFolder(GameObject storeSubFolder)
    {
        //send nav to DD
        DeltaDNA.GameEvent ddEvent = new DeltaDNA.GameEvent("navigation");
        ddEvent = ddEvent.AddParam("navigationName", storeSubFolder.name).AddParam("sceneName", SceneManager.GetActiveScene().name);
        DeltaDNA.DDNA.Instance.RecordEvent(ddEvent);

        standardPacksSubFolder.SetActive(false);
        goldPacksSubFolder.SetActive(false);
        creditPacksSubFolder.SetActive(false);

        activeStoreSubFolder = storeSubFolder;
        activeStoreSubFolder.SetActive(true);

        standardPacksButton.gameObject.SetActive(true);
        goldPacksButton.gameObject.SetActive(true);
        creditPacksButton.gameObject.SetActive(true);

        standardPacksActiveTab.SetActive(false);
        goldPacksActiveTab.SetActive(false);
        creditPacksActiveTab.SetActive(false);

        if (activeStoreSubFolder == standardPacksSubFolder)
        {
            standardPacksActiveTab.SetActive(true);
            standardPacksButton.gameObject.SetActive(false);
        }
        else if (activeStoreSubFolder == goldPacksSubFolder)
        {
            goldPacksActiveTab.SetActive(true);
            goldPacksButton.gameObject.SetActive(false);
        }
        else if (activeStoreSubFolder == creditPacksSubFolder)
        {
            creditPacksActiveTab.SetActive(true);
            creditPacksButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same pattern for the upgrades tab, and then redraws the shown page so it reflects selections
    /// made while it was hidden.
    /// </summary>
    void ActivateUpgradeSubFolder(GameObject upgradeSubFolder)
    {
        //send nav to DD
        DeltaDNA.GameEvent ddEvent = new DeltaDNA.GameEvent("navigation");
        ddEvent = ddEvent.AddParam("navigationName", upgradeSubFolder.name).AddParam("sceneName", SceneManager.GetActiveScene().name);
        DeltaDNA.DDNA.Instance.RecordEvent(ddEvent);

        weaponSubFolder.SetActive(false);
        consumableSubFolder.SetActive(false);

        activeUpgradeSubFolder = upgradeSubFolder;
        activeUpgradeSubFolder.SetActive(true);

        weaponButton.gameObject.SetActive(true);
        consumableButton.gameObject.SetActive(true);

        weaponActiveTab.SetActive(false);
        consumableActiveTab.SetActive(false);

        if (activeUpgradeSubFolder == weaponSubFolder)
        {
            weaponActiveTab.SetActive(true);
            weaponButton.gameObject.SetActive(false);
            RefreshSelectedWeaponUI();
        }
        else if (activeUpgradeSubFolder == consumableSubFolder)
        {
            consumableActiveTab.SetActive(true);
            consumableButton.gameObject.SetActive(false);
            RefreshSelectedConsumableUI();
        }
    }

    /// <summary>
    /// The profile tab has a single page, so this shows it and swaps its button for the highlight
    /// without hiding other pages.
    /// </summary>
    void ActivateProfileSubFolder(GameObject profileSubFolder)
    {
        //send nav to DD
        DeltaDNA.GameEvent ddEvent = new DeltaDNA.GameEvent("navigation");
        ddEvent = ddEvent.AddParam("navigationName", profileSubFolder.name).AddParam("sceneName", SceneManager.GetActiveScene().name);
        DeltaDNA.DDNA.Instance.RecordEvent(ddEvent);
        
        activeProfileSubFolder = profileSubFolder;
        activeProfileSubFolder.SetActive(true);

        achievementActiveTab.SetActive(false);

        if (activeProfileSubFolder == achievementSubFolder)
        {
            achievementActiveTab.SetActive(true);
            achievementButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The options tab has a single page, handled like the profile page.
    /// </summary>
    void ActivateOptionsSubFolder(GameObject settingsSubFolder)
    {
        //send nav to DD
        DeltaDNA.GameEvent ddEvent = new DeltaDNA.GameEvent("navigation");
        ddEvent = ddEvent.AddParam("navigationName", settingsSubFolder.name).AddParam("sceneName", SceneManager.GetActiveScene().name);
        DeltaDNA.DDNA.Instance.RecordEvent(ddEvent);

        activeOptionsSubFolder = settingsSubFolder;
        activeOptionsSubFolder.SetActive(true);

        settingsActiveTab.SetActive(false);

        if (activeOptionsSubFolder == optionsSubFolder)
        {
            settingsActiveTab.SetActive(true);
            settingsButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Records the choice, stores it and redraws the weapon page, which also moves the selector
    /// highlight.
    /// </summary>
    void SelectWeapon(GameUtils.BaseID weaponID)
    {
        //send nav to DD
        DeltaDNA.GameEvent ddEvent = new DeltaDNA.GameEvent("navigation");
        ddEvent = ddEvent.AddParam("navigationName", weaponID.ToString()).AddParam("sceneName", SceneManager.GetActiveScene().name);
        DeltaDNA.DDNA.Instance.RecordEvent(ddEvent);

        selectedWeaponID = weaponID;
        RefreshSelectedWeaponUI();
    }

    /// <summary>
    /// Charges the unlock price in credits and unlocks the weapon, then refreshes pack buttons and
    /// the page. With too few credits nothing happens; no popup is shown here.
    /// </summary>
    void UnlockSelectedWeapon()
    {
        int weaponPrice = UnitySingleton<WeaponController>.Instance.FindWeaponData(selectedWeaponID).unlockPrice;

        if (UnitySingleton<CurrencyController>.Instance.HasEnoughCurrency(weaponPrice, GameUtils.ECurrencyType.Credit))
        {
            UnitySingleton<CurrencyController>.Instance.ModifyCreditsAmount(-weaponPrice, GameUtils.CreditsSource.WeaponUnlocked, DataController.SAVEPRIORITY.QUEUE);
            UnitySingleton<WeaponController>.Instance.UnlockWeapon(selectedWeaponID, false);
            UnitySingleton<PackController>.Instance.RefreshWeaponPacksInteractibility();
            RefreshSelectedWeaponUI();
        }
    }

    /// <summary>
    /// Buying is handled by PackController for the selected weapon; this class does not redraw the
    /// page afterwards.
    /// </summary>
    void BuyUpgradePack()
    {
        UnitySingleton<PackController>.Instance.WeaponPackBuyButtonClicked(selectedWeaponID);
    }

    /// <summary>
    /// Records the choice, stores it and redraws the consumable page.
    /// </summary>
    void SelectConsumable(GameUtils.EConsumable consumableType)
    {
        //send nav to DD
        DeltaDNA.GameEvent ddEvent = new DeltaDNA.GameEvent("navigation");
        ddEvent = ddEvent.AddParam("navigationName", consumableType.ToString()).AddParam("sceneName", SceneManager.GetActiveScene().name);
        DeltaDNA.DDNA.Instance.RecordEvent(ddEvent);

        selectedConsumableID = consumableType;
        RefreshSelectedConsumableUI();
    }

    /// <summary>
    /// Buying is handled by PackController; this class does not redraw the page afterwards.
    /// </summary>
    void BuySupportPack()
    {
        UnitySingleton<PackController>.Instance.SupportPackBuyButtonClicked();
    }

    /// <summary>
    /// Signs out when signed in, otherwise starts sign-in with FlowStateController's callback. The
    /// button label follows on the next SlowUpdate.
    /// </summary>
    void GPGSButtonClicked()
    {
        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
        else
        {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(UnitySingleton<FlowStateController>.Instance.OnAuthenticationCallbackAndroid);
        }
    }

    /// <summary>
    /// Turns clicks on or off for the whole menu through the canvas CanvasGroup; a value of false
    /// also stops the menu from blocking raycasts.
    /// </summary>
    public void EnableMenuUI(bool isEnable)
    {
        menuCanvas.GetComponent<CanvasGroup>().interactable = isEnable;
        menuCanvas.GetComponent<CanvasGroup>().blocksRaycasts = isEnable;
    }

    /// <summary>
    /// Removes the handler added in Awake so the static scene event no longer refers to this
    /// destroyed instance.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }
}
