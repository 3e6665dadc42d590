/*
 * Runs the player's weapons in a battle. It places weapons on map slots, reads taps or
 * drag-and-release presses to fire the selected weapon, and spends and regenerates ammo on timers.
 * Update does nothing until weapon data has loaded and stops while the wave is paused. After that,
 * each frame it finds the weapon slots once, drives the selection panel, handles the press, and
 * ticks regeneration and cooldown timers. Per-weapon state is kept in dictionaries keyed by
 * BaseID. Stat getters combine WeaponData assets, upgrade levels (optionally capped by a challenge
 * limit) and booster multipliers. The static unlocked-weapon list is loaded from JSON or a
 * supplied list and saved through DataController.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DeltaDNA;
using GooglePlayGames;
using UnityEngine.SceneManagement;

/// <summary>
/// Single shared instance reached through UnitySingleton&lt;WeaponController&gt;.Instance; Awake
/// and Update override the base versions and call them first.
/// </summary>
public class WeaponController : UnitySingleton<WeaponController>
{
	/// <summary>
	/// GetWeaponAmmoCountForReload multiplies a weapon's data startingAmmo by this. For example,
	/// startingAmmo 4 with the default 2 queues 8 quick rounds.
	/// </summary>
	[Tooltip("How many starting ammo amount to give when using the reload consumable.")]
	[SerializeField] private int ammoCountMultiplierForReload = 2;
	[Tooltip("How long before the weapon AI tries to find a new target.")]
	[SerializeField] private float weaponAIUpdateTargetDelay = 0.5f;
	[SerializeField][Tooltip("Lock-on duration for the weapon AI before shooting.")]
	private float weaponAILockOnDuration = 2f;
	[SerializeField][Tooltip("Delay between weapon AI shots.")]
	private float weaponAIShotDelay = 0.5f;
	[SerializeField][Tooltip("Alpha value of the enemy needed for weapon AI to shot.")]
	private float weaponAIEnemyAlphaThreshold = 0.75f;
	[SerializeField][Tooltip("Multiplier to tweak the weapon AI range.")]
	private float weaponAIRangeMultiplier = 2f;
	[SerializeField][Tooltip("Weight value divider when a weapon is specialized vs air/ground units.")]
	private float weaponAIDamageSpecializationDivider = 3f;
	[SerializeField][Tooltip("Weight value divider when a weapon is being targeted by an enemy unit.")]
	private float weaponAIBeingTargetedDivider = 3f;
	/// <summary>
	/// CheckForWeaponSelection squares this and multiplies by the playfield WidthScale to get a
	/// squared-distance threshold. With 100 and WidthScale 1, a weapon or enemy counts as near
	/// within 100 units (10000 squared).
	/// </summary>
	[SerializeField][Tooltip("The distance compare to where the weapon is vs where the closest enemy is.")]
	private float weaponSelectionVsFireDistance = 100f;

    /// <summary>
    /// Every WeaponData asset found under Resources/Weapons; FindWeaponData searches it linearly by
    /// baseID.
    /// </summary>
    private WeaponData[] weaponsData;
	/// <summary>
	/// Set once, the first frame DataController reports weapon data loaded; until then Update
	/// returns false and no battle logic runs.
	/// </summary>
	private bool loaded;
	/// <summary>
	/// Drag-and-release state: pressed is true while the button is held after a press began with a
	/// weapon selected. canFire holds the most recent ShowWeaponPressed result, so release only
	/// fires if the last held frame passed every fire check.
	/// </summary>
	private bool pressed = false;
	private bool canFire = false;
    /// <summary>
    /// Rate-limits the empty-weapon sound. It is set to WEAPON_CLICK_TIME when the sound plays,
    /// decremented every battle frame, and the sound can play again only once it is at or below
    /// zero.
    /// </summary>
    private float weapon_click_timer;
    /// <summary>
    /// Counts down from WEAPON_PRESSED_SHOWUP_TIMER while the button is held; the pressed marker
    /// appears only after it drops below zero.
    /// </summary>
    private float weapon_pressed_timer;
    /// <summary>
    /// Alpha applied to weapon images: 0.7 for placed but unselected, 1.0 for the selection, 0.5
    /// while a shot cooldown runs.
    /// </summary>
    private const float WEAPON_UNSELECTED_ALPHA = 0.7f;
    private const float WEAPON_SELECTED_ALPHA = 1.0f;
    private const float WEAPON_COOLDOWN_ALPHA = 0.5f;
    private const float QUICK_AMMO_REGEN_DURATION = 1f;
    /// <summary>
    /// Scale of a weapon's ammo text while it is in quick regeneration, against 1.0 normally.
    /// </summary>
    private const float AMMO_TEXT_QUICK_REGEN_SIZE = 1.3f;
    private const float WEAPON_CLICK_TIME = 0.6f;
    private const float WEAPON_PRESSED_SHOWUP_TIMER = 0.2f;

    /// <summary>
    /// Empty slots still waiting for a weapon. Index 0 is always the slot being filled:
    /// WeaponSelectionPressed builds there and then removes it, so the next slot moves up.
    /// </summary>
    private List<WeaponPositionObject> weaponPositions;

    /// <summary>
    /// Weapons that have been registered and are on the field. Only these receive ammo, timers,
    /// selection or fire.
    /// </summary>
    private Dictionary<GameUtils.BaseID, WeaponObject> activeWeapons;

    /// <summary>
    /// Recycled projectiles, one queue per weapon kind, each created the first time a projectile of
    /// that kind is returned.
    /// </summary>
    private Dictionary<GameUtils.BaseID, Queue<GameObject>> inactiveProjectiles = new Dictionary<GameUtils.BaseID, Queue<GameObject>>();

    /// <summary>
    /// Seconds left until each weapon gains its next round. In quick mode the value is measured
    /// against the quick interval instead of the normal one.
    /// </summary>
    private Dictionary<GameUtils.BaseID, float> weaponRegenerations;
    /// <summary>
    /// Non-zero marks a weapon as in quick regeneration. It holds the fraction of the normal
    /// interval that was left when the reload started, so that fraction can be restored when the
    /// burst ends.
    /// </summary>
    private Dictionary<GameUtils.BaseID, float> weaponRegenerationTimeRatioTrackers;
    /// <summary>
    /// Quick-rate rounds still owed to each weapon from reload consumables.
    /// </summary>
    private Dictionary<GameUtils.BaseID, int> weaponQuickRegenerationAmountTrackers;
    /// <summary>
    /// Seconds until each weapon may fire again after a shot, set from WeaponData cooldown in
    /// PlayerFireWeapon.
    /// </summary>
    private Dictionary<GameUtils.BaseID, float> weaponCooldowns;
    /// <summary>
    /// Per-weapon 0.5 s lockout after SelectWeapon changes the selection; it only ticks down in
    /// UpdateWeaponCooldown.
    /// </summary>
    private Dictionary<GameUtils.BaseID, float> weaponSelectionCooldowns;

    /// <summary>
    /// Static, so every instance sees the same list. It must be set by LoadWeaponController or
    /// ResetWeaponController before IsWeaponUnlocked, UnlockWeapon or the selection panel read it.
    /// </summary>
    private static List<GameUtils.BaseID> unlockedWeapons;
    [HideInInspector]
    public List<GameUtils.BaseID> UnlockedWeapons
    {
        get { return unlockedWeapons; }
        set { unlockedWeapons = value; }
    }

    public Dictionary<GameUtils.BaseID, WeaponObject> ActiveWeapons
    {
        get { return activeWeapons; }
    }

    /// <summary>
    /// Cap applied to upgrade levels in the in-game stat getters: -1 means no cap. In a battle it
    /// is set in Update from a LastStand challenge.
    /// </summary>
    private int weaponLvlLimit;

    public Queue<GameObject> inactiveWeaponTrails;
    public Queue<GameObject> inactiveBonusTrails;
    public Queue<GameObject> inactiveEnemyTrails;

    private Queue<GameObject> inactiveExplosions = new Queue<GameObject>();
    private Queue<GameObject> inactiveTargetMarkers = new Queue<GameObject>();
    private Queue<GameObject> inactiveTargetAIMarkers = new Queue<GameObject>();

    private GameObject projectileContainer;
    private GameObject explosionContainer;
    private GameObject targetMarkerContainer;
    private GameObject targetAIMarkerContainer;
    private GameObject weaponContainer;
    /// <summary>
    /// Marker shown under the finger while a drag-and-release shot is held; it is instantiated once
    /// in Awake and toggled rather than pooled.
    /// </summary>
    private GameObject targetPressedMarker;

    private GameUtils.BaseID selectedWeaponID;
    /// <summary>
    /// Changing the selection fades the old weapon to WEAPON_UNSELECTED_ALPHA and sends its button
    /// the WeaponUnselect trigger. The new weapon then goes to full alpha and gets the WeaponSelect
    /// trigger. Assigning the current value does nothing.
    /// </summary>
    public GameUtils.BaseID SelectedWeaponID
    {
        get { return selectedWeaponID; }
        set
        {
            if(selectedWeaponID != value)
            {
                GameUtils.BaseID oldWeaponSelectionID = selectedWeaponID;

                // Set previous alpha on previous weapon
                if(selectedWeaponID != GameUtils.BaseID.NONE)
                {
                    // The previous weapon may already have been unregistered, so it is looked up
                    // before being dimmed.
                    if(activeWeapons.ContainsKey(selectedWeaponID))
                    {
                        SetWeaponAlpha(activeWeapons[selectedWeaponID], WEAPON_UNSELECTED_ALPHA);

                        GameObject weaponButtonPrevious = GameUtils.GetChildGameObject(activeWeapons[selectedWeaponID].gameObject, "WeaponButton", true);
                        weaponButtonPrevious.GetComponent<Animator>().SetTrigger("WeaponUnselect");
                    }
                }
            
                selectedWeaponID = value;

                if(selectedWeaponID != GameUtils.BaseID.NONE)
                {
                    // The new ID is read with the dictionary indexer without a check, so any value
                    // other than NONE must already be in activeWeapons or a KeyNotFoundException
                    // is thrown.
                    SetWeaponAlpha(activeWeapons[selectedWeaponID], WEAPON_SELECTED_ALPHA);

                    GameObject weaponButtonSelection = GameUtils.GetChildGameObject(activeWeapons[selectedWeaponID].gameObject, "WeaponButton", true);
                    weaponButtonSelection.GetComponent<Animator>().SetTrigger("WeaponSelect");

                    // The sound plays only when switching from one weapon to another; the first
                    // selection after NONE is silent.
                    if (oldWeaponSelectionID != GameUtils.BaseID.NONE)
                    {
                        UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.WeaponSelect);
                    }
                }
            }
        }
    }

    private GameObject weaponSelectionPanel;
    public GameObject WeaponSelectionPanel
    {
        get { return weaponSelectionPanel; }
    }
    private RectTransform weaponSelectionRect;
    private RectTransform weaponSelectionLabelRect;

    private bool weaponPositionsInitialized;

    /// <summary>
    /// Battle scenes get containers for explosions, markers and weapons under the RadarScanMask
    /// object, plus the pressed marker. Projectiles get a root-level container. Weapon data and all
    /// per-weapon dictionaries are built in every scene.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        if(UnitySingleton<FlowStateController>.Instance.IsInBattleScene())
        {
            projectileContainer = new GameObject("Projectiles");
            explosionContainer = new GameObject("Explosions");
            targetMarkerContainer = new GameObject("TargetMarkers");
            targetAIMarkerContainer = new GameObject("TargetAIMarkers");
            weaponContainer = new GameObject("Weapons");

            // A RadarScanMask object must exist in the battle scene; GameObject.Find returns null
            // otherwise and the parenting below throws.
            GameObject radarScanMask = GameObject.Find("RadarScanMask");
            explosionContainer.transform.parent = radarScanMask.transform;
            targetMarkerContainer.transform.parent = radarScanMask.transform;
            targetAIMarkerContainer.transform.parent = radarScanMask.transform;
            weaponContainer.transform.parent = radarScanMask.transform;

            RegisterDependency(UnitySingleton<ChallengeController>.Instance);
        
            // Pressed down marker object
            targetPressedMarker = (GameObject)Instantiate(Resources.Load("TargetPressedMarker"));
            targetPressedMarker.transform.parent = targetMarkerContainer.transform;
            targetPressedMarker.SetActive(false);

            weapon_click_timer = 0;
            weapon_pressed_timer = 0;
        }

        PopulateWeaponsData();
        
		weaponPositions = new List<WeaponPositionObject>();
		activeWeapons = new Dictionary<GameUtils.BaseID, WeaponObject>();

        // Each of the six weapon kinds is seeded with 0 so the timer and selection code can use
        // the indexer without ContainsKey checks. A BaseID outside these six throws when it
        // reaches those methods.
        weaponRegenerations = new Dictionary<GameUtils.BaseID, float> {
			{ GameUtils.BaseID.MISSILE, 0 },
			{ GameUtils.BaseID.ARTILLERY, 0 },
			{ GameUtils.BaseID.LASER, 0 },
			{ GameUtils.BaseID.RAILGUN, 0 },
			{ GameUtils.BaseID.ROCKETS, 0 },
			{ GameUtils.BaseID.FLAK, 0 }
		};

        weaponRegenerationTimeRatioTrackers = new Dictionary<GameUtils.BaseID, float> {
			{ GameUtils.BaseID.MISSILE, 0 },
			{ GameUtils.BaseID.ARTILLERY, 0 },
			{ GameUtils.BaseID.LASER, 0 },
			{ GameUtils.BaseID.RAILGUN, 0 },
			{ GameUtils.BaseID.ROCKETS, 0 },
			{ GameUtils.BaseID.FLAK, 0 }
        };

        weaponQuickRegenerationAmountTrackers = new Dictionary<GameUtils.BaseID, int> {
			{ GameUtils.BaseID.MISSILE, 0 },
			{ GameUtils.BaseID.ARTILLERY, 0 },
			{ GameUtils.BaseID.LASER, 0 },
			{ GameUtils.BaseID.RAILGUN, 0 },
			{ GameUtils.BaseID.ROCKETS, 0 },
			{ GameUtils.BaseID.FLAK, 0 }
        };

        weaponCooldowns = new Dictionary<GameUtils.BaseID, float> {
			{ GameUtils.BaseID.MISSILE, 0 },
			{ GameUtils.BaseID.ARTILLERY, 0 },
			{ GameUtils.BaseID.LASER, 0 },
			{ GameUtils.BaseID.RAILGUN, 0 },
			{ GameUtils.BaseID.ROCKETS, 0 },
			{ GameUtils.BaseID.FLAK, 0 }
        };

        weaponSelectionCooldowns = new Dictionary<GameUtils.BaseID, float> {
			{ GameUtils.BaseID.MISSILE, 0 },
			{ GameUtils.BaseID.ARTILLERY, 0 },
			{ GameUtils.BaseID.LASER, 0 },
			{ GameUtils.BaseID.RAILGUN, 0 },
			{ GameUtils.BaseID.ROCKETS, 0 },
			{ GameUtils.BaseID.FLAK, 0 }
        };

        inactiveWeaponTrails = new Queue<GameObject>();
        inactiveBonusTrails = new Queue<GameObject>();
        inactiveEnemyTrails = new Queue<GameObject>();

        // Goes through the setter rather than the field. activeWeapons is still empty here, so the
        // previous-weapon branch finds nothing, and NONE skips the selection branch.
        SelectedWeaponID = GameUtils.BaseID.NONE;
        weaponPositionsInitialized = false;
    }

    /// <summary>
    /// True only when every slot has been filled and at least one weapon is registered. For
    /// example, 0 slots left and 2 weapons gives true, while 1 slot left gives false. Timers and
    /// auto-selection in RegisterWeapon wait for this.
    /// </summary>
    public bool WeaponsPlaced()
    {
		if(weaponPositions.Count == 0 && activeWeapons.Count > 0)
			return true;
        return false;
    }

    /// <summary>
    /// Returns false on frames where nothing ran: the base Update failed, data is not loaded yet,
    /// or the wave is paused. Returns true otherwise.
    /// </summary>
    public override bool Update()
    {
        if(!base.Update())
        {
            return false;
        }

        // One-time setup the first frame weapon data is ready. It registers further dependencies
        // and reads the level cap, which must be known before any stat getter or rank icon uses
        // weaponLvlLimit.
        if(UnitySingleton<DataController>.Instance.WeaponDataLoaded && !loaded)
        {
			loaded = true;

			if (UnitySingleton<FlowStateController>.Instance.IsInBattleScene())
			{
				RegisterDependency(UnitySingleton<WaveController>.Instance);

                // Only a LastStand challenge caps upgrade levels; any other challenge, or none,
                // leaves -1.
                if (UnitySingleton<ChallengeController>.Instance.GetCurrentChallenge() != null && UnitySingleton<ChallengeController>.Instance.GetCurrentChallenge().GetChallengeType() == ChallengeData.EChallengeType.LastStand)
                {
                    weaponLvlLimit = UnitySingleton<ChallengeController>.Instance.GetCurrentChallengeData().weaponLvlLimit;
                }
                else
                {
                    weaponLvlLimit = -1;
                }
            }

			RegisterDependency (UnitySingleton<UpgradeController>.Instance);
		}

        if(!loaded)
        {
            return false;
        }

        if(UnitySingleton<FlowStateController>.Instance.IsInBattleScene())
        {
            // Returning early here also freezes regeneration and cooldowns, because
            // UpdateWeaponTimers is never reached.
            if(UnitySingleton<WaveController>.Instance.Paused)
            {
                return false;
            }

        	// Order matters: slots and the panel are found first, then selection and placement,
        	// then input, then timers, so input is read against this frame's selection.
        	GetAllWeaponPositions();

        	UpdateWeaponSelection();

        	UpdateWeaponClicked();

        	UpdateWeaponTimers();
        }

		return true;
    }

	/// <summary>
	/// In drag-and-release mode, a press starts the hold and each held frame refreshes the marker
	/// and canFire. Release fires only if canFire is true; any other release resets the state. In
	/// tap mode the weapon fires on every button release. Nothing happens with no weapon selected.
	/// </summary>
	private void UpdateWeaponClicked()
	{
		if (SelectedWeaponID != GameUtils.BaseID.NONE)
		{
			if (UnitySingleton<SettingsController> .Instance.GetDragAndRelease())
			{
				if (Input.GetMouseButtonDown (0) || (pressed && !Input.GetMouseButtonUp (0)))
				{
					// The show-up delay is reset only on the first frame of a hold, so the marker
					// appears about 0.2 s after the press and then follows the pointer.
					if(!pressed)
					{
                        weapon_pressed_timer = WEAPON_PRESSED_SHOWUP_TIMER;
						pressed = true;
					}
					canFire = ShowWeaponPressed (SelectedWeaponID);
				}
				else if (Input.GetMouseButtonUp (0) && canFire && pressed)
				{
					pressed = false;
					canFire = false;
					PlayerFireWeapon (SelectedWeaponID);
				}
				else if(Input.GetMouseButtonUp(0))
				{
					pressed = false;
					canFire = false;
				}
			}
			else if (Input.GetMouseButtonUp (0))
			{
				PlayerFireWeapon (SelectedWeaponID);
			}
        }
	}

    /// <summary>
    /// Checks only Input.touches, so a mouse pointer over UI is not detected here; true if any
    /// current touch is over an EventSystem object.
    /// </summary>
    private bool CheckAboveUIObject()
    {
        Touch[] touches = Input.touches;
        foreach (Touch touch in touches)
        {
            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An unregistered weapon counts as dead, as does one with Health at or below zero.
    /// </summary>
    private bool IsWeaponDead(GameUtils.BaseID weaponID)
    {
        if (activeWeapons.ContainsKey(weaponID) && activeWeapons[weaponID].Health > 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Waits until every slot's ScaleObject reports it has finished scaling. It then either places
    /// the only weapon automatically or shows the panel at the first empty slot. Once all slots are
    /// filled it hides the panel.
    /// </summary>
    private void UpdateWeaponSelection()
    {
        if(!AllWeaponPositionsScaled())
        {
            return;
        }

        if(IsAutomaticWeaponPlacement())
        {
            // Automatically place the artillery weapon
            WeaponSelectionPressed(GameUtils.BaseID.ARTILLERY);

            return;
        }

        if(weaponPositions.Count > 0)
        {
            Animator pos1Animator = weaponPositions[0].GetComponent<Animator>();

            // The first slot's animation is restarted only if it is not already in ActivePosition,
            // so calling this every frame does not reset it.
            if(!pos1Animator.GetCurrentAnimatorStateInfo(0).IsName("ActivePosition"))
            {
                pos1Animator.Play("ActivePosition", 0, 0f);
            }

            if(!weaponSelectionPanel.activeInHierarchy)
            {
                weaponSelectionPanel.SetActive(true);
            }

            MoveWeaponSelectionPanel();
        }
        else
        {
            if(weaponSelectionPanel.activeInHierarchy)
            {
                weaponSelectionPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Vacuously true when no slots remain.
    /// </summary>
    private bool AllWeaponPositionsScaled()
    {
        for(int i = 0; i < weaponPositions.Count; i++)
        {
            if(!weaponPositions[i].GetComponent<ScaleObject>().IsScaled)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Called for each weapon built on the field. It shows the weapon, gives it its data, adds it
    /// to activeWeapons and wires its button to the given action. It then starts the regeneration
    /// timer at a full in-game interval and sets the rank icon using the level cap. Dictionary.Add
    /// throws if the same BaseID is registered twice.
    /// </summary>
    public void RegisterWeapon(GameUtils.BaseID baseID, GameObject weapon, UnityAction functionPointer)
    {
        WeaponObject weaponObject = weapon.GetComponent<WeaponObject>();
        weaponObject.SetVisibility(true);
        weaponObject.InitWeaponData(FindWeaponData(baseID));

        activeWeapons.Add(baseID, weaponObject);

        Button weaponButton = weapon.GetComponentInChildren<Button>();
        weaponButton.onClick.AddListener(functionPointer);

        AddAmmo(baseID, 0);

        weaponRegenerations[baseID] = GetWeaponInGameRegeneration(baseID);

        GameObject weaponRankObject = GameUtils.GetChildGameObject(weapon, "WeaponRankIcon", false);
        Image weaponRankImage = weaponRankObject.GetComponent<Image>();
        weaponRankImage.sprite = UnitySingleton<UpgradeController>.Instance.GetWeaponRankIcon(baseID, weaponLvlLimit);

        // Once all slots are filled, each newly registered weapon is selected, subject to its own
        // selection cooldown.
        if(WeaponsPlaced())
        {
			SelectWeapon(baseID);
        }
    }

    /// <summary>
    /// Clears the button listeners and drops the weapon, then selects whichever remaining entry the
    /// dictionary enumerates first. If none remain, the removed ID stays selected, and the
    /// ContainsKey check in CheckCanFireWeaponConditions stops it from firing. The indexer throws
    /// if the weapon was never registered.
    /// </summary>
    public void UnregisterWeapon(GameUtils.BaseID baseID)
    {
        Button weaponButton = activeWeapons[baseID].gameObject.GetComponentInChildren<Button>();
        weaponButton.onClick.RemoveAllListeners();
		activeWeapons.Remove (baseID);
		if(activeWeapons.Count > 0) {
			SelectWeapon(activeWeapons.ElementAt(0).Key);
		}
    }

    /// <summary>
    /// Ignored while this weapon's selection cooldown is above zero; a successful selection starts
    /// a 0.5 s lockout that UpdateWeaponCooldown counts down.
    /// </summary>
    public void SelectWeapon(GameUtils.BaseID weaponID)
    {
        if(weaponSelectionCooldowns[weaponID] <= 0)
        {
            SelectedWeaponID = weaponID;
			weaponSelectionCooldowns [weaponID] = 0.5f;
        }
    }

    public bool IsWeaponUnlocked(GameUtils.BaseID weaponID)
    {
        if(unlockedWeapons.Contains(weaponID))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Already-unlocked weapons are ignored, so there is no duplicate popup, save or achievement
    /// report. Otherwise it shows the popup (unless suppressed), adds the weapon, queues a save,
    /// and reports achievements only when Google Play Games is signed in.
    /// </summary>
    public void UnlockWeapon(GameUtils.BaseID weaponID, bool showPopup = true)
    {
        if(unlockedWeapons.Contains(weaponID))
        {
            return;
        }

        if (showPopup)
        {
            UnitySingleton<MenuUIController>.Instance.ShowUnlockedWeaponPopup(weaponID, FindWeaponData(weaponID).unlockLvl);
        }

        unlockedWeapons.Add(weaponID);
        SaveWeaponController(DataController.SAVEPRIORITY.QUEUE);

        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            Social.ReportProgress("ACHIEVEMENT_ID_FIREPOWER", 100.0, (bool success) => {
                Debug.Log("Unlocked FirePower Achievement");
            });
            // The second achievement is reported once the list holds at least as many entries as
            // BaseID.COUNT.
            if (unlockedWeapons.Count >= (int)GameUtils.BaseID.COUNT)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_ARSENAL", 100.0, (bool success) => {
                    Debug.Log("Unlocked Arsenal Achievement");
                });
            }
        }
    }

    /// <summary>
    /// Unlocks each of the six weapons whose data unlockLvl is at or below the level. UnlockWeapon
    /// skips ones already held, so each newly reached weapon gets its own popup once.
    /// </summary>
    public void UnlockWeaponByLevel(int level)
    {
        if (level >= FindWeaponData(GameUtils.BaseID.ARTILLERY).unlockLvl)
        {
            UnlockWeapon(GameUtils.BaseID.ARTILLERY);
        }
        if (level >= FindWeaponData(GameUtils.BaseID.FLAK).unlockLvl)
        {
            UnlockWeapon(GameUtils.BaseID.FLAK);
        }
        if (level >= FindWeaponData(GameUtils.BaseID.MISSILE).unlockLvl)
        {
            UnlockWeapon(GameUtils.BaseID.MISSILE);
        }
        if (level >= FindWeaponData(GameUtils.BaseID.LASER).unlockLvl)
        {
            UnlockWeapon(GameUtils.BaseID.LASER);
        }
        if (level >= FindWeaponData(GameUtils.BaseID.RAILGUN).unlockLvl)
        {
            UnlockWeapon(GameUtils.BaseID.RAILGUN);
        }
        if (level >= FindWeaponData(GameUtils.BaseID.ROCKETS).unlockLvl)
        {
            UnlockWeapon(GameUtils.BaseID.ROCKETS);
        }
    }
    /// <summary>
    /// Same threshold test as UnlockWeaponByLevel but only for artillery, flak and missile.
    /// </summary>
    public void UnlockStandardWeaponByLevel(int level)
    {
        if (level >= FindWeaponData(GameUtils.BaseID.ARTILLERY).unlockLvl)
        {
            UnlockWeapon(GameUtils.BaseID.ARTILLERY);
        }
        if (level >= FindWeaponData(GameUtils.BaseID.FLAK).unlockLvl)
        {
            UnlockWeapon(GameUtils.BaseID.FLAK);
        }
        if (level >= FindWeaponData(GameUtils.BaseID.MISSILE).unlockLvl)
        {
            UnlockWeapon(GameUtils.BaseID.MISSILE);
        }
    }

    /// <summary>
    /// Only shows popups for laser, railgun and rockets at or below the level; it does not add them
    /// to unlockedWeapons or save.
    /// </summary>
    public void ShowUnlockAdvancedWeaponByLevel(int level)
    {
        if (level >= FindWeaponData(GameUtils.BaseID.LASER).unlockLvl)
        {
            UnitySingleton<MenuUIController>.Instance.ShowUnlockedWeaponPopup(GameUtils.BaseID.LASER, FindWeaponData(GameUtils.BaseID.LASER).unlockLvl);
        }
        if (level >= FindWeaponData(GameUtils.BaseID.RAILGUN).unlockLvl)
        {
            UnitySingleton<MenuUIController>.Instance.ShowUnlockedWeaponPopup(GameUtils.BaseID.RAILGUN, FindWeaponData(GameUtils.BaseID.RAILGUN).unlockLvl);
        }
        if (level >= FindWeaponData(GameUtils.BaseID.ROCKETS).unlockLvl)
        {
            UnitySingleton<MenuUIController>.Instance.ShowUnlockedWeaponPopup(GameUtils.BaseID.ROCKETS, FindWeaponData(GameUtils.BaseID.ROCKETS).unlockLvl);
        }
    }

    /// <summary>
    /// Runs once per controller, guarded by the flag set before the work. It collects every
    /// WeaponPositionObject in the scene and labels each with the localized slot name plus a
    /// 1-based index, so the third slot found gets 3. It then caches the selection panel and its
    /// label, hides the panel and wires its buttons.
    /// </summary>
    private void GetAllWeaponPositions()
    {
        if(weaponPositionsInitialized)
        {
            return;
        }

        weaponPositionsInitialized = true;

        weaponPositions.AddRange(FindObjectsOfType<WeaponPositionObject>());
		for (int i = 0; i < weaponPositions.Count; i++) {
			GameObject baseName = GameUtils.GetChildGameObject(weaponPositions[i].gameObject, "BaseName", true);
			baseName.GetComponent<Text>().text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(LocalizationManager.WEAPON_POSITION_NAME) + (i + 1).ToString();
		}

        GameObject battleUICanvas = GameObject.Find("BattleUICanvas");

        weaponSelectionPanel = GameUtils.GetChildGameObject(battleUICanvas, "WeaponSelectionPanel", true);
        weaponSelectionRect = weaponSelectionPanel.GetComponent<RectTransform>();
        GameObject weaponSelectionLabelObj = GameUtils.GetChildGameObject(weaponSelectionPanel, "WeaponSelectLabel", true);
        weaponSelectionLabelRect = weaponSelectionLabelObj.GetComponent<RectTransform>();

        weaponSelectionPanel.SetActive(false);

        UpdateWeaponSelectionPanel(true);
    }

    private bool IsAutomaticWeaponPlacement()
    {
        // Only when there is exactly one slot and exactly one unlocked weapon.
        return weaponPositions.Count == 1 && unlockedWeapons.Count == 1;
    }

    /// <summary>
    /// Lays out the buttons for unlocked, still-interactable weapons from left to right and hides
    /// the rest. It then sizes the panel to fit them. With init true it also attaches click
    /// handlers, which happens once, from GetAllWeaponPositions.
    /// </summary>
    private void UpdateWeaponSelectionPanel(bool init)
    {
        int numberOfActiveButtons = 0;

        float buttonWidth = 150.0f;

        // GetComponentsInChildren skips inactive objects by default, so buttons hidden by an
        // earlier call are not revisited.
        Button[] buttons = weaponSelectionPanel.GetComponentsInChildren<Button>();
        for(int i = 0; i < buttons.Length; i++)
        {
            // Each button's GameObject name must match a BaseID name exactly; Enum.Parse throws
            // ArgumentException otherwise.
            GameUtils.BaseID weaponID = (GameUtils.BaseID)Enum.Parse(typeof(GameUtils.BaseID), buttons[i].name);
            if(IsWeaponUnlocked(weaponID) && buttons[i].IsInteractable())
            {
                if(init)
                {
                    // weaponID is declared inside the loop, so each lambda captures its own
                    // button's ID.
                    buttons[i].onClick.AddListener(() => { WeaponSelectionPressed(weaponID); });
                }

                GameObject weaponRankIcon = GameUtils.GetChildGameObject(buttons[i].gameObject, "IconWeaponRank", false);
                Image weaponIconImage = weaponRankIcon.GetComponent<Image>();
                weaponIconImage.sprite = UnitySingleton<UpgradeController>.Instance.GetWeaponRankIcon(weaponID, weaponLvlLimit);

                GameObject weaponLvl = GameUtils.GetChildGameObject(buttons[i].gameObject, "TextWeaponRank", false);
                Text weaponIconText = weaponLvl.GetComponent<Text>();
                weaponIconText.text = " Lv. " + UnitySingleton<UpgradeController>.Instance.GetWeaponRankLevel(weaponID, weaponLvlLimit);

                RectTransform buttonRect = buttons[i].GetComponent<RectTransform>();
                Vector3 buttonPos = buttonRect.anchoredPosition;
                buttonWidth = buttonRect.rect.width;
                // Buttons are packed by visible index rather than by their original slot. With
                // width 150, the third visible button goes to x = 150*2 + 90 = 390.
                buttonPos.x = buttonWidth*numberOfActiveButtons + 90f;
                buttonRect.anchoredPosition = buttonPos;

                numberOfActiveButtons++;
            }
            else
            {
                buttons[i].gameObject.SetActive(false);
            }
        }

        RectTransform panelRect = weaponSelectionPanel.GetComponent<RectTransform>();
        Vector2 panelSize = panelRect.sizeDelta;
        // For example, 3 visible buttons 150 wide give a panel 490 wide. With none visible the
        // default 150 is unused and the width is 40.
        panelSize.x = buttonWidth*numberOfActiveButtons + 40f;
        panelRect.sizeDelta = panelSize;
    }

    /// <summary>
    /// Builds the chosen weapon at the first empty slot and hands it that slot's Node. It stays
    /// hidden here; RegisterWeapon makes a weapon visible. It then removes and deactivates the
    /// slot, disables the chosen panel button, relays the panel out without it and records a
    /// DeltaDNA weaponSelected event.
    /// </summary>
    private void WeaponSelectionPressed(GameUtils.BaseID weaponID)
    {
        // weaponPositions must be non-empty; callers reach this only through the panel or
        // automatic placement, both while a slot remains.
        GameObject weaponObject = (GameObject)Instantiate(Resources.Load("WeaponPrefab"), weaponPositions[0].transform.position, Quaternion.identity);
        weaponObject.name = weaponID.ToString().ToUpper();
        weaponObject.transform.parent = weaponContainer.transform;
        Canvas weaponObjectCanvas = GameUtils.GetChildGameObject(weaponObject, "WeaponCanvas", true).GetComponent<Canvas>();
        weaponObjectCanvas.overrideSorting = true;
        // A sorting order of 11 with overrideSorting draws the weapon's canvas above canvases at
        // lower sorting orders.
        weaponObjectCanvas.sortingOrder = 11;

        WeaponObject weaponComponent = weaponObject.GetComponent<WeaponObject>();
        weaponComponent.BaseID = weaponID;
        weaponComponent.Node = weaponPositions[0].Node;
        weaponComponent.SetVisibility(false);

        weaponPositions[0].gameObject.SetActive(false);
        weaponPositions.RemoveAt(0);

        // Turning off interactable is what makes the next UpdateWeaponSelectionPanel hide this
        // button, so each weapon kind can be placed once.
        Button button = GameUtils.GetChildGameObject(weaponSelectionPanel, weaponID.ToString(), false).GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.interactable = false;

        UpdateWeaponSelectionPanel(false);

        SetWeaponAlpha(weaponComponent, WEAPON_UNSELECTED_ALPHA);

        GameEvent ge = new GameEvent("weaponSelected")
            .AddParam("sceneName", SceneManager.GetActiveScene().name)
            .AddParam("weaponType", weaponID.ToString());
        DDNA.Instance.RecordEvent(ge);
	}

    /// <summary>
    /// Sets only the alpha channel of both weapon images' material colours and keeps their RGB.
    /// </summary>
    private void SetWeaponAlpha(WeaponObject weaponObject, float alphaValue)
    {
        Color weaponImageColor = weaponObject.WeaponImageTop.material.color;
        weaponImageColor.a = alphaValue;
        weaponObject.WeaponImageTop.material.color = weaponImageColor;

        Color weaponImageBottom = weaponObject.WeaponImageBottom.material.color;
        weaponImageBottom.a = alphaValue;
        weaponObject.WeaponImageBottom.material.color = weaponImageBottom;
    }

    /// <summary>
    /// Puts the panel beside the first empty slot. It goes below the slot when the slot is above
    /// the playfield's vertical midpoint and above it otherwise, with the label on the far side.
    /// The result is then shifted horizontally so the panel stays inside the playfield.
    /// </summary>
    private void MoveWeaponSelectionPanel()
    {
        if(weaponPositions.Count > 0)
        {
            Vector3 desiredPosition = weaponPositions[0].transform.position;

            // Despite the name, this is the y of the playfield midpoint: half the height plus the
            // bottom edge.
            float halfScreenHeight = (PlayfieldController.Instance.TopRight.y - PlayfieldController.Instance.BottomLeft.y)/2f + PlayfieldController.Instance.BottomLeft.y;

            float labelHeight = (weaponSelectionLabelRect.rect.height/2f) * PlayfieldController.Instance.HeightScale;

            float panelHeight = (weaponSelectionRect.rect.height/2f);

            float halfWidth = (weaponSelectionRect.rect.width/2f);

            // The panel centre is offset by half its height plus half the label height, both
            // scaled to the playfield.
            float scaledHalfHeight = panelHeight * PlayfieldController.Instance.HeightScale + labelHeight;

            float scaledHalfWidth = halfWidth * PlayfieldController.Instance.WidthScale;

            if(desiredPosition.y > halfScreenHeight)
            {
                desiredPosition -= new Vector3(0, scaledHalfHeight, 0);
                weaponSelectionLabelRect.anchoredPosition = new Vector3(0, -panelHeight - labelHeight, 0);
            }
            else
            {
                desiredPosition += new Vector3(0, scaledHalfHeight, 0);
                weaponSelectionLabelRect.anchoredPosition = new Vector3(0, panelHeight + labelHeight, 0);
            }

            // For example, with BottomLeft.x 0, a scaled half width of 200 and a slot at x 120,
            // the left edge is -80, so the panel moves right by 80 to x 200.
            if(desiredPosition.x - scaledHalfWidth < PlayfieldController.Instance.BottomLeft.x)
            {
                desiredPosition.x += (PlayfieldController.Instance.BottomLeft.x - (desiredPosition.x - scaledHalfWidth));
            }
            else if(desiredPosition.x + scaledHalfWidth > PlayfieldController.Instance.TopRight.x)
            {
                desiredPosition.x += (PlayfieldController.Instance.TopRight.x - (desiredPosition.x + scaledHalfWidth));
            }

            weaponSelectionPanel.transform.position = desiredPosition;
        }
    }

    /// <summary>
    /// Checks run in order and stop at the first failure: pointer over UI, weapon not registered,
    /// weapon dead, weapon not ready, outside the play area, and a tap that selects another weapon
    /// instead. Because readiness is tested before CheckForWeaponSelection, a tap while the
    /// selected weapon is empty or cooling down plays the empty sound and does not switch weapons
    /// by proximity.
    /// </summary>
    private bool CheckCanFireWeaponConditions(GameUtils.BaseID weaponID, Vector3 pos)
    {
        if(CheckAboveUIObject())
        {
            return false;
        }

        if(!activeWeapons.ContainsKey(weaponID))
        {
            return false;
        }

        if(IsWeaponDead(weaponID))
        {
            return false;
        }

        if (!IsWeaponReady(weaponID))
        {
            if (weapon_click_timer <= 0)
            {
                UnitySingleton<AudioManager>.Instance.PlaySound(activeWeapons[weaponID].EmptySound);
                weapon_click_timer = WEAPON_CLICK_TIME;
            }
            return false;
        }

        if (!UnitySingleton<PlayfieldController>.Instance.IsInsidePlayArea(pos))
        {
            return false;
        }

        // Kept last because it can change SelectedWeaponID; a true result means the tap was used
        // to pick a weapon, so it does not fire.
        if(CheckForWeaponSelection(pos))
        {
            return false;
        }

        return true;
    }

	/// <summary>
	/// Called every held frame in drag-and-release mode. It ticks the show-up timer, runs the full
	/// fire checks at the pointer's world position, and hides the marker if they fail. It shows the
	/// marker once the delay has passed and returns whether a release now would fire.
	/// </summary>
	private bool ShowWeaponPressed(GameUtils.BaseID weaponID)
	{
        weapon_pressed_timer -= Time.deltaTime;

        Vector3 touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// World position flattened to z 0 so it matches the 2D playfield and the distance checks.
		touchPosition.z = 0;

		if(!CheckCanFireWeaponConditions(weaponID, touchPosition))
		{
			targetPressedMarker.SetActive (false);
			return false;
		}
		if (weapon_pressed_timer < 0) {
			targetPressedMarker.SetActive (true);
			targetPressedMarker.transform.position = touchPosition;
		}

		return true;
	}

    /// <summary>
    /// Hides the pressed marker, checks the fire conditions again at the release point, then fires.
    /// Every weapon except laser and missile leaves a target marker at the point. It finally starts
    /// the shot cooldown from the weapon's data.
    /// </summary>
    private void PlayerFireWeapon(GameUtils.BaseID weaponID)
    {
		targetPressedMarker.SetActive (false);

        Vector3 touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		touchPosition.z = 0;

		if(!CheckCanFireWeaponConditions(weaponID, touchPosition))
		{
			return;
		}
		    
		FireWeapon(weaponID, touchPosition);

        if(weaponID != GameUtils.BaseID.LASER && weaponID != GameUtils.BaseID.MISSILE)
        {
            GameObject targetMarker = GetTargetMarkerFromPool();
            targetMarker.transform.position = touchPosition;
            targetMarker.GetComponent<SpawnTargetObject>().Init();
        }

        weaponCooldowns[weaponID] = GetWeaponCooldown(weaponID);
    }

    /// <summary>
    /// Decides whether a tap was meant to select a weapon rather than fire. It finds the nearest
    /// weapon and nearest enemy within the threshold. It switches to that weapon and returns true
    /// if the weapon differs from the current one and is closer than any enemy, or no enemy is
    /// near. Tapping near the already-selected weapon returns false, so it fires.
    /// </summary>
    private bool CheckForWeaponSelection(Vector3 position)
    {
        // Basically don't worry about selection when user is holding down the shooting button
        if(UnitySingleton<SettingsController>.Instance.GetDragAndRelease() && pressed)
        {
            return false;
        }

        // WidthScale is applied once to the squared distance. With WidthScale 2 the threshold is
        // 20000, about 141 units.
        float selectionVsFireDistance = weaponSelectionVsFireDistance * weaponSelectionVsFireDistance * PlayfieldController.Instance.WidthScale;

        float closestDistanceToWeapon = Mathf.Infinity;
        float closestDistanceToEnemy = Mathf.Infinity;
        GameUtils.BaseID closestWeaponID = GameUtils.BaseID.NONE;
        int closestEnemyIndex = -1;

        for(int i = 0; i < activeWeapons.Count; i++)
        {
            KeyValuePair<GameUtils.BaseID, WeaponObject> keyValuePair = activeWeapons.ElementAt(i);
            float distanceToWeapon = Vector3.SqrMagnitude(keyValuePair.Value.gameObject.transform.position - position);
            if(distanceToWeapon < closestDistanceToWeapon && distanceToWeapon < selectionVsFireDistance)
            {
                closestWeaponID = activeWeapons.ElementAt(i).Key;
                closestDistanceToWeapon = distanceToWeapon;
            }
        }

        if(closestWeaponID == GameUtils.BaseID.NONE)
        {
            return false;
        }

        // Also lets check if there is any enemy close by
        for(int i = 0; i < UnitySingleton<EnemyController>.Instance.AliveEnemies.Count; i++)
        {
            float distanceToEnemy = Vector3.SqrMagnitude(UnitySingleton<EnemyController>.Instance.AliveEnemies[i].transform.position - position);
            if(distanceToEnemy < closestDistanceToEnemy && distanceToEnemy < selectionVsFireDistance)
            {
                closestEnemyIndex = i;
                closestDistanceToEnemy = distanceToEnemy;
            }
        }

        if(closestEnemyIndex == -1 && closestWeaponID != selectedWeaponID)
        {
            SelectedWeaponID = closestWeaponID;
            return true;
        }

        // For example, a weapon at squared distance 400 and an enemy at 900 switch the selection.
        // With those values swapped, the tap falls through and fires at the enemy.
        if(closestDistanceToWeapon < closestDistanceToEnemy && closestWeaponID != selectedWeaponID)
        {
            SelectedWeaponID = closestWeaponID;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts the shot for the wave and turns the weapon toward the target. It launches one
    /// projectile, or five for rockets, from the weapon's base position, with speed, damage and
    /// radius computed fresh for this shot. It spends one round however many projectiles left, then
    /// plays the fire sound and records the shot for analytics and achievements.
    /// </summary>
    private void FireWeapon(GameUtils.BaseID weaponID, Vector3 firePos)
    {
        UnitySingleton<WaveController>.Instance.FiredWeapon();

        WeaponObject weaponObject = activeWeapons[weaponID];

        RotateWeapon(weaponID, firePos);

        int numberOfProjectiles = weaponID == GameUtils.BaseID.ROCKETS ? 5 : 1;
        for(int i = 0; i < numberOfProjectiles; i++)
        {
            GameObject projectile = GetProjectileFromPool(weaponID);
            MovingWeaponObject movingWeapon = projectile.GetComponent<MovingWeaponObject>();
            movingWeapon.WeaponID = weaponID;
            // Projectile 0 aims at the tapped point; the others get a scattered point from
            // SpreadPosition.
            movingWeapon.TargetPosition = SpreadPosition(weaponID, firePos, i);

            Vector3 startingPosition = UnitySingleton<BaseController>.Instance.Bases[weaponID].transform.position;

            if (weaponID == GameUtils.BaseID.ROCKETS) {
                // Rockets have 5 shells that spread out according to their target
                Vector3 direction = (movingWeapon.TargetPosition - startingPosition).normalized;
                // Rotating the aim direction 90 degrees about z gives the sideways axis, so the
                // five rockets start side by side across the line of fire.
                Vector3 dir = Quaternion.AngleAxis(90, Vector3.forward) * direction;
                // Offsets run -15, -7.5, 0, 7.5 and 15 units for i = 0 to 4, times WidthScale.
                startingPosition += dir * (-15 + (i * 7.5f)) * PlayfieldController.Instance.WidthScale;
            }

            movingWeapon.StartPosition = startingPosition;
            movingWeapon.SetSpeed = GetWeaponInGameSpeed(weaponID);
            movingWeapon.GroundPower = GetWeaponInGameGroundDamage(weaponID);
            movingWeapon.AirPower = GetWeaponInGameAirDamage(weaponID);
            movingWeapon.Radius = GetWeaponInGameExplosionRadius(weaponID);
            movingWeapon.Init();
        }

		AddAmmo(weaponID, -1);

        UnitySingleton<AudioManager>.Instance.PlaySound(weaponObject.FireSound);

		// DeltaDNA Game Event
		GameEvent ge = new GameEvent("weaponFired")
			.AddParam("sceneName", SceneManager.GetActiveScene().name)
			.AddParam("weaponType", weaponID.ToString());
		DDNA.Instance.RecordEvent(ge);
		UnitySingleton<AchievementController>.Instance.UpdateAchievementProgression(AchievementData.EAchievementType.Shots, 1, AchievementData.EAchievementOverride.Progress);
    }

    /// <summary>
    /// LookRotation with forward along z and up toward the target turns the top image so its up
    /// axis points at the fire position in the 2D plane; only the top image rotates.
    /// </summary>
    public void RotateWeapon(GameUtils.BaseID weaponID, Vector3 firePos)
    {
        firePos.z = 0;
        activeWeapons[weaponID].WeaponImageTop.transform.rotation = Quaternion.LookRotation(Vector3.forward, firePos - activeWeapons[weaponID].WeaponImageTop.transform.position);
    }

    /// <summary>
    /// Shell 0 gets the exact target. The others get a random offset 15 to 60 units times
    /// WidthScale long, in a random direction. A spot is tried up to five times until one lands
    /// inside the play area, and the exact target is used if all five miss.
    /// </summary>
    private Vector3 SpreadPosition(GameUtils.BaseID weaponID, Vector3 position, int shellNumber)
    {
        // The first shell is always the correct position
        if (shellNumber == 0)
        {
            return position;
        }

        Vector3 randomizedPosition = position;
        for(int tries = 0; tries < 5; tries++)
        {
            float randomNumber = UnityEngine.Random.Range(60f*PlayfieldController.Instance.WidthScale/4, 60f*PlayfieldController.Instance.WidthScale);
            float angle = UnityEngine.Random.Range(0f, 360f);
            Vector3 vecOffset = Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.up;
            vecOffset *= randomNumber;
            randomizedPosition += vecOffset;

            if(PlayfieldController.Instance.IsInsidePlayArea(randomizedPosition))
            {
                break;
            }

            // Resetting before the next try keeps failed offsets from adding up.
            randomizedPosition = position;
        }

        return randomizedPosition;
    }

    /// <summary>
    /// Deactivates the projectile and queues it under its weapon kind; the kind given must match
    /// the prefab, because GetProjectileFromPool hands it back only for that kind.
    /// </summary>
    public void PutProjectileInPool(GameUtils.BaseID weaponID, GameObject projectile)
    {
        projectile.SetActive(false);

        if(!inactiveProjectiles.ContainsKey(weaponID))
        {
            inactiveProjectiles.Add(weaponID, new Queue<GameObject>());
        }

        inactiveProjectiles[weaponID].Enqueue(projectile);
    }

    /// <summary>
    /// Reuses a queued projectile of the same kind, reactivated, if one exists. Otherwise it
    /// instantiates the kind's prefab under the projectile container. Any kind not listed,
    /// artillery included, gets the artillery prefab.
    /// </summary>
    public GameObject GetProjectileFromPool(GameUtils.BaseID weaponID)
    {
        GameObject returnObject;
        if (inactiveProjectiles.ContainsKey(weaponID) && inactiveProjectiles[weaponID].Count > 0)
        {
            returnObject = inactiveProjectiles[weaponID].Dequeue();
            returnObject.SetActive(true);
            return returnObject;
        }

        switch (weaponID) {
        case GameUtils.BaseID.MISSILE:
            returnObject = (GameObject)Instantiate(Resources.Load("Projectiles/" + "MissileOne"));
            break;
        case GameUtils.BaseID.FLAK:
            returnObject = (GameObject)Instantiate(Resources.Load("Projectiles/" + "FlakOne"));
            break;
        case GameUtils.BaseID.RAILGUN:
            returnObject = (GameObject)Instantiate(Resources.Load("Projectiles/" + "RailgunOne"));
            break;
        case GameUtils.BaseID.ROCKETS:
            returnObject = (GameObject)Instantiate(Resources.Load("Projectiles/" + "RocketOne"));
            break;
        case GameUtils.BaseID.LASER:
            returnObject = (GameObject)Instantiate(Resources.Load("Projectiles/" + "LaserOne"));
            break;
        default:
            returnObject = (GameObject)Instantiate(Resources.Load("Projectiles/" + "ArtilleryOne"));
            break;
        }
        returnObject.transform.parent = projectileContainer.transform;
        return returnObject;
    }

    /// <summary>
    /// Deactivated markers go back into one shared queue for GetTargetMarkerFromPool to reuse.
    /// </summary>
    public void PutTargetMarkerToPool(GameObject targetMarker)
    {
        targetMarker.SetActive(false);
        inactiveTargetMarkers.Enqueue(targetMarker);
    }

    /// <summary>
    /// Reuses and reactivates a queued marker, otherwise instantiates a new one under the marker
    /// container.
    /// </summary>
    public GameObject GetTargetMarkerFromPool()
    {
        GameObject returnObject;
        if (inactiveTargetMarkers.Count > 0)
        {
            returnObject = inactiveTargetMarkers.Dequeue();
            returnObject.SetActive(true);
            return returnObject;
        }

        returnObject = (GameObject)Instantiate(Resources.Load("ProjectileTargetMarker"));
        returnObject.transform.parent = targetMarkerContainer.transform;
        return returnObject;
    }

    /// <summary>
    /// Returns an explosion to the shared queue, deactivated, for GetExplosionFromPool.
    /// </summary>
    public void PutExplosionToPool(GameObject explosion)
    {
        explosion.SetActive(false);
        inactiveExplosions.Enqueue(explosion);
    }

    /// <summary>
    /// Reuses a queued explosion, otherwise instantiates one under the explosion container;
    /// SpawnExplosion is its only caller here.
    /// </summary>
    private GameObject GetExplosionFromPool()
    {
        GameObject returnObject;
        if (inactiveExplosions.Count > 0)
        {
            returnObject = inactiveExplosions.Dequeue();
            returnObject.SetActive(true);
            return returnObject;
        }

        returnObject = (GameObject)Instantiate(Resources.Load("Explosion"));
        returnObject.transform.parent = explosionContainer.transform;
        return returnObject;
    }

    /// <summary>
    /// Regeneration, cooldown and selection lockouts advance only once every slot is filled; before
    /// that, weapons keep their starting state. The empty-click timer ticks every battle frame
    /// regardless.
    /// </summary>
    private void UpdateWeaponTimers()
    {
        for(int i = 0; i < activeWeapons.Count; i++)
        {
            if(WeaponsPlaced())
            {
                UpdateWeaponRegeneration(activeWeapons.ElementAt(i).Key);
                UpdateWeaponCooldown(activeWeapons.ElementAt(i).Key);
            }
        }

        weapon_click_timer -= Time.deltaTime;
    }

    /// <summary>
    /// Counts down to the next round. When the timer reaches zero it adds one round and restarts
    /// the timer, at the quick interval while quick rounds remain or the normal interval otherwise.
    /// It also handles leaving quick mode and redraws the regeneration ring.
    /// </summary>
    private void UpdateWeaponRegeneration(GameUtils.BaseID weaponID)
    {
        if(weaponRegenerations[weaponID] > 0)
        {
            // If current ammo = 0, deplete 2x faster
            if (activeWeapons[weaponID].CurrentAmmo == 0 && !IsWeaponInQuickAmmoRegen(weaponID))
            {
                // Empty weapons outside quick mode regenerate twice as fast: a 4 s interval passes
                // in 2 s of play.
                weaponRegenerations[weaponID] -= 2f*Time.deltaTime;
            }
            else
            {
                weaponRegenerations[weaponID] -= Time.deltaTime;
            }
            
            if(IsWeaponInQuickAmmoRegen(weaponID) && weaponQuickRegenerationAmountTrackers[weaponID] == 0)
            {
                // Burst ending, check if it needs to change back
                if(GetAmmoRegenRatioTime(weaponID) <= weaponRegenerationTimeRatioTrackers[weaponID])
                {
                    weaponRegenerations[weaponID] = weaponRegenerationTimeRatioTrackers[weaponID] * GetWeaponInGameRegeneration(weaponID);
                    weaponRegenerationTimeRatioTrackers[weaponID] = 0;
                    SetAmmoTextSize(weaponID);
                }
            }
        }
        else
        {
            // Ammo Regen
            AddAmmo(weaponID, 1);
            if(weaponQuickRegenerationAmountTrackers[weaponID] > 0)
            {
                weaponQuickRegenerationAmountTrackers[weaponID]--;
                // The interval is added rather than assigned, so time overshot below zero this
                // frame is carried into the next interval.
                weaponRegenerations[weaponID] += GetWeaponQuickRegeneration(weaponID);
            }
            else
            {
                weaponRegenerations[weaponID] += GetWeaponInGameRegeneration(weaponID);
            }
        }   

        // Regeneration UI
        SetRegenRadialBar(weaponID);
    }

    /// <summary>
    /// Counts down the shot cooldown and the selection lockout. While the cooldown runs the weapon
    /// shows WEAPON_COOLDOWN_ALPHA. On the frame it passes zero, the weapon returns to its selected
    /// or unselected alpha and the ring is cleared; after that the branch is skipped. isForced runs
    /// the branch even at zero.
    /// </summary>
    private void UpdateWeaponCooldown(GameUtils.BaseID weaponID, bool isForced = false)
    {
        if(weaponCooldowns[weaponID] > 0 || isForced)
        {
            weaponCooldowns[weaponID] -= Time.deltaTime;

            if(weaponCooldowns[weaponID] > 0)
            {
                // Show IsInCooldown
                SetWeaponAlpha(activeWeapons[weaponID], WEAPON_COOLDOWN_ALPHA);
            }
            else
            {
                SetWeaponAlpha(activeWeapons[weaponID], weaponID != selectedWeaponID ? WEAPON_UNSELECTED_ALPHA : WEAPON_SELECTED_ALPHA);
            }

            // Reload UI
            SetReloadRadialBar(weaponID);
        }

        if(weaponSelectionCooldowns[weaponID] > 0)
        {
            weaponSelectionCooldowns[weaponID] -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Ignored for weapons not on the field; a negative amount spends rounds.
    /// </summary>
    public void AddAmmo(GameUtils.BaseID weaponID, int ammoToAdd)
    {
        if(!activeWeapons.ContainsKey(weaponID))
        {
            return;
        }

        activeWeapons[weaponID].CurrentAmmo += ammoToAdd;
    }

    /// <summary>
    /// Applies a reload consumable to every placed weapon. A weapon already in quick mode just gets
    /// more quick rounds. Otherwise it saves the fraction of the normal interval left, queues
    /// startingAmmo times the multiplier rounds, and rescales the timer to the same fraction of the
    /// quick interval. For example, 1 s left of 4 s gives 0.25; with 8 rounds at 0.125 s each, the
    /// timer becomes 0.03125 s.
    /// </summary>
    public void PerformQuickFullAmmoRegen()
    {
        for(int w = 0; w < (int)GameUtils.BaseID.COUNT; w++)
        {
            GameUtils.BaseID weaponID = (GameUtils.BaseID)w;

            if(!activeWeapons.ContainsKey(weaponID))
            {
                continue;
            }

            if(IsWeaponInQuickAmmoRegen(weaponID))
            {
                weaponQuickRegenerationAmountTrackers[weaponID] += GetWeaponAmmoCountForReload(weaponID);
            }
            else
            {
                // A timer sitting at exactly zero gives a ratio of zero, so the weapon is not
                // flagged as quick; its queued rounds still arrive at the quick interval through
                // UpdateWeaponRegeneration.
                weaponRegenerationTimeRatioTrackers[weaponID] = weaponRegenerations[weaponID] / GetWeaponInGameRegeneration(weaponID);
                weaponQuickRegenerationAmountTrackers[weaponID] = GetWeaponAmmoCountForReload(weaponID);
                weaponRegenerations[weaponID] = weaponRegenerationTimeRatioTrackers[weaponID] * GetWeaponQuickRegeneration(weaponID);

                SetAmmoTextSize(weaponID);
            }
        }
    }

    /// <summary>
    /// The ring fills from 0 to 1 as the cooldown passes. For example, 0.5 s left of a 2 s cooldown
    /// gives 0.75; once the cooldown is over it is empty.
    /// </summary>
    private void SetReloadRadialBar(GameUtils.BaseID weaponID)
    {
        if(weaponCooldowns[weaponID] <= 0)
        {
            activeWeapons[weaponID].CooldownRadialBar.fillAmount = 0;
        }
        else
        {
            activeWeapons[weaponID].CooldownRadialBar.fillAmount = 1.0f - weaponCooldowns[weaponID] / GetWeaponCooldown(weaponID);
        }
    }

    /// <summary>
    /// The ring fills as the next round nears, measured against the quick or normal interval as
    /// GetAmmoRegenRatioTime chooses.
    /// </summary>
    private void SetRegenRadialBar(GameUtils.BaseID weaponID)
    {
        activeWeapons[weaponID].AmmoRegenRadialBar.fillAmount = 1.0f - GetAmmoRegenRatioTime(weaponID);
    }

    private void SetAmmoTextSize(GameUtils.BaseID weaponID)
    {
        activeWeapons[weaponID].AmmoText.rectTransform.localScale = !IsWeaponInQuickAmmoRegen(weaponID) ? new Vector2(1.0f, 1.0f) : new Vector2(AMMO_TEXT_QUICK_REGEN_SIZE, AMMO_TEXT_QUICK_REGEN_SIZE);
    }

    /// <summary>
    /// Quick mode is defined only by a positive saved ratio; the quick-round count alone does not
    /// set it.
    /// </summary>
    private bool IsWeaponInQuickAmmoRegen(GameUtils.BaseID weaponID)
    {
        return (weaponRegenerationTimeRatioTrackers[weaponID] > 0);
    }

    /// <summary>
    /// Fraction of the current interval still to wait: 1 s left of a 4 s normal interval gives
    /// 0.25.
    /// </summary>
    private float GetAmmoRegenRatioTime(GameUtils.BaseID weaponID)
    {
        if(IsWeaponInQuickAmmoRegen(weaponID))
        {
            return weaponRegenerations[weaponID] / GetWeaponQuickRegeneration(weaponID);
        }
        return weaponRegenerations[weaponID] / GetWeaponInGameRegeneration(weaponID);
    }

    /// <summary>
    /// Ready means at least one round and no shot cooldown running.
    /// </summary>
    private bool IsWeaponReady(GameUtils.BaseID weaponID)
    {
        return (!IsWeaponOutOfAmmo(weaponID) && !IsWeaponInCooldown(weaponID));
    }

    private bool IsWeaponOutOfAmmo(GameUtils.BaseID weaponID)
    {
        return activeWeapons[weaponID].CurrentAmmo <= 0;
    }

    private bool IsWeaponInCooldown(GameUtils.BaseID weaponID)
    {
        return weaponCooldowns[weaponID] > 0;
    }

    /// <summary>
    /// Returns the stat for one upgrade type with the current level cap and permanent boosters
    /// applied, but no per-battle boost; any other upgrade type gives 0.
    /// </summary>
    public float GetWeaponBaseStat(GameUtils.BaseID weaponID, GameUtils.EWeaponUpgrade weaponUpgrade)
    {
        switch(weaponUpgrade)
        {
            case GameUtils.EWeaponUpgrade.AIR:
                return GetWeaponBaseAirDamage(weaponID, weaponLvlLimit);
            case GameUtils.EWeaponUpgrade.EXPLOSION_RADIUS:
                return GetWeaponBaseExplosionRadius(weaponID, weaponLvlLimit);
            case GameUtils.EWeaponUpgrade.GROUND:
                return GetWeaponBaseGroundDamage(weaponID, weaponLvlLimit);
            case GameUtils.EWeaponUpgrade.HEALTH:
                return GetWeaponBaseHealth(weaponID, weaponLvlLimit);
            case GameUtils.EWeaponUpgrade.REGEN:
                return GetWeaponBaseRegeneration(weaponID, weaponLvlLimit);
            case GameUtils.EWeaponUpgrade.RELOAD:
                return GetWeaponBaseStartingAmmo(weaponID, weaponLvlLimit);
            case GameUtils.EWeaponUpgrade.SPEED:
                return GetWeaponBaseSpeed(weaponID, weaponLvlLimit);
            case GameUtils.EWeaponUpgrade.VISIBILITY_RADIUS:
                return GetWeaponBaseSightRadius(weaponID, weaponLvlLimit);
        }
        return 0f;
    }

    /// <summary>
    /// Formats a stat for display, always uncapped. Rockets' damage is shown times five for all
    /// shells. Radius is times 10 (laser divided by 10), non-laser speed times 10, and sight times
    /// 100. For example, a radius of 2.5 reads "25 M", or "0.25 M" for laser. An unknown type gives
    /// "NULL".
    /// </summary>
    public string GetWeaponBaseStatWithString(GameUtils.BaseID weaponID, GameUtils.EWeaponUpgrade weaponUpgrade, float boost)
    {
        switch (weaponUpgrade)
        {
        case GameUtils.EWeaponUpgrade.AIR:
            return (weaponID == GameUtils.BaseID.ROCKETS) ?
                (GetWeaponBaseAirDamage(weaponID, -1) * 5).ToString() + " DMG" : GetWeaponBaseAirDamage(weaponID, -1).ToString() + " DMG";
        case GameUtils.EWeaponUpgrade.EXPLOSION_RADIUS:
            float explosionRadius = GetWeaponBaseExplosionRadius(weaponID, -1);
            explosionRadius = (float)Math.Round(explosionRadius, 3);
            return (weaponID == GameUtils.BaseID.LASER) ?
                (explosionRadius / 10).ToString() + " M" : (explosionRadius * 10).ToString() + " M";
        case GameUtils.EWeaponUpgrade.GROUND:
            return (weaponID == GameUtils.BaseID.ROCKETS) ?
                (GetWeaponBaseGroundDamage(weaponID, -1) * 5) + " DMG" : GetWeaponBaseGroundDamage(weaponID, -1).ToString() + " DMG";
        case GameUtils.EWeaponUpgrade.HEALTH:
            return (Math.Ceiling(GetWeaponBaseHealth(weaponID, -1))).ToString();
        case GameUtils.EWeaponUpgrade.REGEN:
            float baseRegeneration = GetWeaponBaseRegeneration(weaponID, -1);
            baseRegeneration = (float)Math.Round(baseRegeneration, 2);
            return baseRegeneration.ToString() + " SEC";
        case GameUtils.EWeaponUpgrade.RELOAD:
            return (GetWeaponBaseStartingAmmo(weaponID, -1)).ToString();
        case GameUtils.EWeaponUpgrade.SPEED:
            return (weaponID == GameUtils.BaseID.LASER) ?
                GetWeaponBaseSpeed(weaponID, -1).ToString() + " SEC" : (GetWeaponBaseSpeed(weaponID, -1) * 10).ToString() + " M/S";
        case GameUtils.EWeaponUpgrade.VISIBILITY_RADIUS:
            return (GetWeaponBaseSightRadius(weaponID, -1) * 100).ToString() + " M";
        }
        return "NULL";
    }

    /// <summary>
    /// Data health plus healthPerUpgradeLvl per upgrade level, then times the Defensive booster's
    /// health value when that booster is active. A lvlLimit of 0 or more caps the level. For
    /// example, 100 base, 20 per level, level 3 capped to 2 gives 140.
    /// </summary>
    private float GetWeaponBaseHealth(GameUtils.BaseID weaponID, int lvlLimit = -1)
    {
        WeaponData weaponData = FindWeaponData(weaponID);
        float baseHealth = weaponData.maxHealth;

        int upgradeLevel = UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(weaponID, GameUtils.EWeaponUpgrade.HEALTH);
        if (lvlLimit >= 0) {
            upgradeLevel = Mathf.Min(lvlLimit, upgradeLevel);
        }
        float upgradeBaseHealth = weaponData.healthPerUpgradeLvl * upgradeLevel;
        baseHealth += upgradeBaseHealth;

        if(UnitySingleton<BoosterController>.Instance.BoosterTypeActive(BoosterController.EBoosterPackType.Defensive))
        {
            baseHealth *= UnitySingleton<BoosterController>.Instance.health;
        }

        return baseHealth;
    }

    /// <summary>
    /// Data speed plus the per-level increase. The laser value is handled as a duration (its
    /// display uses SEC), so the Offensive booster divides it, while every other weapon's speed is
    /// multiplied.
    /// </summary>
    private float GetWeaponBaseSpeed(GameUtils.BaseID weaponID, int lvlLimit = -1)
    {
        WeaponData weaponData = FindWeaponData(weaponID);
        float baseSpeed = weaponData.speed;

        int upgradeLevel = UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(weaponID, GameUtils.EWeaponUpgrade.SPEED);
        if (lvlLimit >= 0) {
            upgradeLevel = Mathf.Min(lvlLimit, upgradeLevel);
        }
        float upgradeBaseSpeed = weaponData.projectileSpeedPerUpgradeLvl * upgradeLevel;
        baseSpeed += upgradeBaseSpeed;
        
        if(weaponID != GameUtils.BaseID.LASER)
        {
            if(UnitySingleton<BoosterController>.Instance.BoosterTypeActive(BoosterController.EBoosterPackType.Offensive))
            {
                baseSpeed *= UnitySingleton<BoosterController>.Instance.weaponSpeed;
            }
        }
        else
        {
            if(UnitySingleton<BoosterController>.Instance.BoosterTypeActive(BoosterController.EBoosterPackType.Offensive))
            {
                baseSpeed /= UnitySingleton<BoosterController>.Instance.weaponSpeed;
            }
        }
        

        return baseSpeed;
    }

    /// <summary>
    /// Gives 0 when the weapon's base object has no WeaponObject. Non-laser speed is scaled by 10
    /// and the playfield width and multiplied by a ProjectileSpeed battle boost. Laser speed is
    /// divided by that boost instead.
    /// </summary>
    private float GetWeaponInGameSpeed(GameUtils.BaseID weaponID)
    {
        float finalSpeed = 0f;
        WeaponObject baseWeaponObj = UnitySingleton<BaseController>.Instance.Bases[weaponID].GetComponent<WeaponObject>();
        if (baseWeaponObj)
        {
            finalSpeed = GetWeaponBaseSpeed(weaponID, weaponLvlLimit);

            if (weaponID != GameUtils.BaseID.LASER) {
                finalSpeed *= 10;
                finalSpeed *= PlayfieldController.Instance.WidthScale;

                bool isBoosted = UnitySingleton<BoosterController>.Instance.CurrentBattleBoost == BoosterController.EBoostType.ProjectileSpeed;
                finalSpeed *= isBoosted ? UnitySingleton<BoosterController>.Instance.BattleBoostMultiplier : 1f;
            } else {
                bool isBoosted = UnitySingleton<BoosterController>.Instance.CurrentBattleBoost == BoosterController.EBoostType.ProjectileSpeed;
                finalSpeed /= isBoosted ? UnitySingleton<BoosterController>.Instance.BattleBoostMultiplier : 1f;
            }
        }

        return finalSpeed;
    }

    /// <summary>
    /// Each upgrade level multiplies damage by damageMultiplier and rounds to the nearest 5, with
    /// halves going up. For example, 50 at 1.25 gives 62.5, which rounds to 65; the next level
    /// gives 81.25, which rounds to 80. The Offensive booster is applied after rounding.
    /// </summary>
    private float GetWeaponBaseGroundDamage(GameUtils.BaseID weaponID, int lvlLimit = -1)
    {
        WeaponData weaponData = FindWeaponData(weaponID);
        float baseGroundDamage = weaponData.groundPower;

        int upgradeLevel = UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(weaponID, GameUtils.EWeaponUpgrade.GROUND);
        if (lvlLimit >= 0) {
            upgradeLevel = Mathf.Min(lvlLimit, upgradeLevel);
        }
        for(int u = 0; u < upgradeLevel; u++)
        {
            float tempDamage = baseGroundDamage * weaponData.damageMultiplier;
            baseGroundDamage = (float)Math.Round(tempDamage / 5f, MidpointRounding.AwayFromZero) * 5f;
        }

        if(UnitySingleton<BoosterController>.Instance.BoosterTypeActive(BoosterController.EBoosterPackType.Offensive))
        {
            baseGroundDamage *= UnitySingleton<BoosterController>.Instance.groundDamage;
        }

        return baseGroundDamage;
    }

    /// <summary>
    /// Capped base ground damage times the battle multiplier when the current battle boost is
    /// Damage.
    /// </summary>
    private float GetWeaponInGameGroundDamage(GameUtils.BaseID weaponID)
    {
        float finalGroundDamage = GetWeaponBaseGroundDamage(weaponID, weaponLvlLimit);

        bool isBoosted = UnitySingleton<BoosterController>.Instance.CurrentBattleBoost == BoosterController.EBoostType.Damage;
        finalGroundDamage *= isBoosted ? UnitySingleton<BoosterController>.Instance.BattleBoostMultiplier : 1f;
        
        return finalGroundDamage;
    }

    /// <summary>
    /// Same per-level multiply-and-round-to-5 rule as ground damage, starting from airPower and
    /// using the booster's airDamage factor.
    /// </summary>
    private float GetWeaponBaseAirDamage(GameUtils.BaseID weaponID, int lvlLimit = -1)
    {
        WeaponData weaponData = FindWeaponData(weaponID);
        float baseAirDamage = weaponData.airPower;

        int upgradeLevel = UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(weaponID, GameUtils.EWeaponUpgrade.AIR);
        if (lvlLimit >= 0) {
            upgradeLevel = Mathf.Min(lvlLimit, upgradeLevel);
        }
        for(int u = 0; u < upgradeLevel; u++)
        {
            float tempDamage = baseAirDamage * weaponData.damageMultiplier;
            baseAirDamage = (float)Math.Round(tempDamage / 5f, MidpointRounding.AwayFromZero) * 5f;
        }   

        if(UnitySingleton<BoosterController>.Instance.BoosterTypeActive(BoosterController.EBoosterPackType.Offensive))
        {
            baseAirDamage *= UnitySingleton<BoosterController>.Instance.airDamage;
        }     

        return baseAirDamage;
    }

    /// <summary>
    /// Capped base air damage times the battle multiplier when the current battle boost is Damage.
    /// </summary>
    private float GetWeaponInGameAirDamage(GameUtils.BaseID weaponID)
    {
        float finalAirDamage = GetWeaponBaseAirDamage(weaponID, weaponLvlLimit);

        bool isBoosted = UnitySingleton<BoosterController>.Instance.CurrentBattleBoost == BoosterController.EBoostType.Damage;
        finalAirDamage *= isBoosted ? UnitySingleton<BoosterController>.Instance.BattleBoostMultiplier : 1f;
        
        return finalAirDamage;
    }

    /// <summary>
    /// Additive per-level increase, times the Offensive booster's radius factor when that booster
    /// is active.
    /// </summary>
    private float GetWeaponBaseExplosionRadius(GameUtils.BaseID weaponID, int lvlLimit = -1)
    {
        WeaponData weaponData = FindWeaponData(weaponID);
        float baseExplosionRadius = weaponData.radius;

        int upgradeLevel = UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(weaponID, GameUtils.EWeaponUpgrade.EXPLOSION_RADIUS);
        if (lvlLimit >= 0) {
            upgradeLevel = Mathf.Min(lvlLimit, upgradeLevel);
        }
        float upgradeBaseRadius = weaponData.explosionRadiusPerUpgradeLvl * upgradeLevel;
        baseExplosionRadius += upgradeBaseRadius;

        if(UnitySingleton<BoosterController>.Instance.BoosterTypeActive(BoosterController.EBoosterPackType.Offensive))
        {
            baseExplosionRadius *= UnitySingleton<BoosterController>.Instance.explosionRadius;
        }

        return baseExplosionRadius;
    }

    /// <summary>
    /// Scaled by 50 and divided by WidthScale; for example, a radius of 2 at WidthScale 2 gives 50.
    /// </summary>
    private float GetWeaponInGameExplosionRadius(GameUtils.BaseID weaponID)
    {
        float finalExplosionRadius = GetWeaponBaseExplosionRadius(weaponID, weaponLvlLimit);
        finalExplosionRadius *= 50;
        finalExplosionRadius /= PlayfieldController.Instance.WidthScale;
        return finalExplosionRadius;
    }

    /// <summary>
    /// Seconds per regenerated round: data value plus the per-level change, divided by the
    /// Defensive booster's factor, so a factor above 1 shortens the wait.
    /// </summary>
    private float GetWeaponBaseRegeneration(GameUtils.BaseID weaponID, int lvlLimit = -1)
    {
        WeaponData weaponData = FindWeaponData(weaponID);
        float baseRegeneration = weaponData.regeneration;

        int upgradeLevel = UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(weaponID, GameUtils.EWeaponUpgrade.REGEN);
        if (lvlLimit >= 0) {
            upgradeLevel = Mathf.Min(lvlLimit, upgradeLevel);
        }
        float upgradeBaseRegeneration = weaponData.regenSpeedPerUpgradeLvl * upgradeLevel;
        baseRegeneration += upgradeBaseRegeneration;

        if(UnitySingleton<BoosterController>.Instance.BoosterTypeActive(BoosterController.EBoosterPackType.Defensive))
        {
            baseRegeneration /= UnitySingleton<BoosterController>.Instance.regeneration;
        }

        return baseRegeneration;
    }

    /// <summary>
    /// A RegenSpeed battle boost divides the interval, shortening it when the multiplier is above
    /// 1.
    /// </summary>
    private float GetWeaponInGameRegeneration(GameUtils.BaseID weaponID)
    {
        float finalRegeneration = GetWeaponBaseRegeneration(weaponID, weaponLvlLimit);

        bool isBoosted = UnitySingleton<BoosterController>.Instance.CurrentBattleBoost == BoosterController.EBoostType.RegenSpeed;
        finalRegeneration /= isBoosted ? UnitySingleton<BoosterController>.Instance.BattleBoostMultiplier : 1f;
        
        return finalRegeneration;
    }

    /// <summary>
    /// The interval is 1 divided by the reload round count, so a whole reload arrives over about
    /// one second of regeneration time; 8 rounds gives 0.125 s each.
    /// </summary>
    private float GetWeaponQuickRegeneration(GameUtils.BaseID weaponID)
    {
        return 1f / GetWeaponAmmoCountForReload(weaponID);
    }

    /// <summary>
    /// Uses the data startingAmmo, without upgrades or boosters.
    /// </summary>
    private int GetWeaponAmmoCountForReload(GameUtils.BaseID weaponID)
    {
        WeaponData weaponData = FindWeaponData(weaponID);
        return weaponData.startingAmmo * ammoCountMultiplierForReload;
    }

    /// <summary>
    /// The shot cooldown comes straight from data, with no upgrade, booster or battle boost.
    /// </summary>
    private float GetWeaponCooldown(GameUtils.BaseID weaponID)
    {
        WeaponData weaponData = FindWeaponData(weaponID);
        return  weaponData.cooldown;
    }

    /// <summary>
    /// Data ammo plus the per-level increase rounded to a whole number; 0.4 per level at level 3
    /// adds 1. A Defensive booster factor is then applied and truncated toward zero by the int
    /// cast.
    /// </summary>
    private int GetWeaponBaseStartingAmmo(GameUtils.BaseID weaponID, int lvlLimit = -1)
    {
        WeaponData weaponData = FindWeaponData(weaponID);
        int baseStartingAmmo = weaponData.startingAmmo;

        int upgradeLevel = UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(weaponID, GameUtils.EWeaponUpgrade.RELOAD);
        if (lvlLimit >= 0) {
            upgradeLevel = Mathf.Min(lvlLimit, upgradeLevel);
        }
        int upgradeBaseStartingAmmo = Mathf.RoundToInt(weaponData.startingAmmoPerUpgradeLvl * upgradeLevel);
        baseStartingAmmo += upgradeBaseStartingAmmo;

        if(UnitySingleton<BoosterController>.Instance.BoosterTypeActive(BoosterController.EBoosterPackType.Defensive))
        {
            baseStartingAmmo = (int)(baseStartingAmmo * UnitySingleton<BoosterController>.Instance.startingAmmo);
        }

        return baseStartingAmmo;
    }

    /// <summary>
    /// Data sight radius plus the per-level increase, times the Defensive booster's sight factor
    /// when that booster is active.
    /// </summary>
    private float GetWeaponBaseSightRadius(GameUtils.BaseID weaponID, int lvlLimit = -1)
    {
        WeaponData weaponData = FindWeaponData(weaponID);
        float baseSightRadius = weaponData.sightRadius;

        int upgradeLevel = UnitySingleton<UpgradeController>.Instance.GetWeaponUpgradeLevel(weaponID, GameUtils.EWeaponUpgrade.VISIBILITY_RADIUS);
        if (lvlLimit >= 0) {
            upgradeLevel = Mathf.Min(lvlLimit, upgradeLevel);
        }
        float upgradeBaseSightRadius = weaponData.sightRadiusPerUpgradeLvl * upgradeLevel;
        baseSightRadius += upgradeBaseSightRadius;

        if(UnitySingleton<BoosterController>.Instance.BoosterTypeActive(BoosterController.EBoosterPackType.Defensive))
        {
            baseSightRadius *= UnitySingleton<BoosterController>.Instance.sightRadius;
        }

        return baseSightRadius;
    }

    private float GetWeaponInGameSightRadius(GameUtils.BaseID weaponID)
    {
        return GetWeaponBaseSightRadius(weaponID, weaponLvlLimit);
    }

    /// <summary>
    /// The explosion is initialised with its power and radius before being moved to the impact
    /// point.
    /// </summary>
    public void SpawnExplosion(Vector3 position, float groundPower, float airPower, float radius)
    {
        GameObject explosionObject = GetExplosionFromPool();
        Explosion explosion = explosionObject.GetComponent<Explosion>();
        explosion.Init(groundPower, airPower, radius);
        explosionObject.transform.position = position;
    }

    private void PopulateWeaponsData()
    {
        weaponsData = Resources.LoadAll<WeaponData>("Weapons");
    }

    /// <summary>
    /// Returns the first asset whose baseID matches, or null if none does. Callers read fields off
    /// the result directly, so every BaseID passed in needs a matching asset.
    /// </summary>
    public WeaponData FindWeaponData(GameUtils.BaseID weaponID)
    {
        for(int i = 0; i < weaponsData.Length; i++)
        {
            if(weaponID == weaponsData[i].baseID)
            {
                return weaponsData[i];
            }
        }
        return null;
    }

    public void SaveWeaponController(DataController.SAVEPRIORITY priority)
    {
        UnitySingleton<DataController>.Instance.SaveWeaponData(priority);
    }

    /// <summary>
    /// With no remote list, it loads the unlocked list from the local JSON file, and only a
    /// FileLoadException resets it to the default. A non-null remote list is stored by reference,
    /// so later changes through either reference affect the same list.
    /// </summary>
    public void LoadWeaponController(List<GameUtils.BaseID> remoteWeapons)
    {
        if (remoteWeapons == null) {
            Exception e = JsonUtils<List<GameUtils.BaseID>>.Load("weaponcontroller1_21.json", out unlockedWeapons, GameUtils.ELoadType.DynamicData);
            if (e != null) {
                if(e.GetType() == typeof(FileLoadException)) {
                    ResetWeaponController();
                }
            }
        } else {
            unlockedWeapons = remoteWeapons;
        }
    }

    /// <summary>
    /// Leaves only artillery unlocked, creating the list if needed, and queues a save.
    /// </summary>
    public void ResetWeaponController()
    {
        if(unlockedWeapons == null)
        {
            unlockedWeapons = new List<GameUtils.BaseID>();
        }
        unlockedWeapons.Clear();
        unlockedWeapons.Add(GameUtils.BaseID.ARTILLERY);

        SaveWeaponController(DataController.SAVEPRIORITY.QUEUE);
    }
}
