/*
 * Keeps a static table of upgrade levels for each weapon, with one integer per upgrade kind.
 * Callers can load the table, reset it to zero, raise one level, and derive a weapon's rank and
 * rank icon from the levels. Loading uses a remote table when one is given; otherwise it reads a
 * JSON file and resets the table on a FileLoadException. An upgrade checks the level cap and looks
 * up card and credit costs from two serialized per-level arrays. It then spends those through the
 * cards and currency controllers, queues a save through DataController and records an analytics
 * event. The table must be loaded or reset before any lookup, because the lookups index it
 * directly.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security;
using System.Collections.Generic;
using static GameUtils;
using DeltaDNA;

public class UpgradeController : UnitySingleton<UpgradeController> {
	
	/// <summary>
	/// Indexed by the current level (0–9) through GetAmountOfCardsPerLvl, so it needs an entry for
	/// every level below the cap of 10; upgradeCostPerLvl is used the same way for credits.
	/// </summary>
	[SerializeField] private int[] cardCostPerLvl;
	[SerializeField] private int[] upgradeCostPerLvl;
	
	/// <summary>
	/// Static, so it is shared by every instance, and it stays null until LoadWeaponUpgrades or
	/// ResetWeaponUpgrades assigns it.
	/// </summary>
	private static Dictionary<BaseID, Dictionary<EWeaponUpgrade, int>> weaponUpgrades = null;
	
	public void SaveWeaponUpgrades(DataController.SAVEPRIORITY priority) {
		UnitySingleton<DataController>.Instance.SaveUpgradeData(priority);
	}
	
	public void LoadWeaponUpgrades(Dictionary<BaseID, Dictionary<EWeaponUpgrade, int>> remoteUpgrades) {		
		if (remoteUpgrades == null) {
			Exception loadException = JsonUtils<Dictionary<BaseID, Dictionary<EWeaponUpgrade, int>>>.Load("weaponupgrades1_21.json", out weaponUpgrades, ELoadType.DynamicData);
			
			// Only a FileLoadException triggers a reset here; any other exception is left
			// unhandled at this point.
			if (loadException != null) {
				if (loadException.GetType() == typeof(FileLoadException)) {
					// Resetting weapon upgrades.
					ResetWeaponUpgrades();
				}
			}
		} else {
			weaponUpgrades = remoteUpgrades;
		}
	}
	
	public void ResetWeaponUpgrades() { 		
		weaponUpgrades = new Dictionary<BaseID, Dictionary<EWeaponUpgrade, int>>();	
		// Builds one entry for each BaseID value below COUNT, each holding eight upgrade kinds at
		// level 0, then queues a save.
		for (int i = 0; i < (int)BaseID.COUNT; i++){
			BaseID id = (BaseID)i;
			weaponUpgrades[id] = new Dictionary<EWeaponUpgrade, int>() {
				{ EWeaponUpgrade.SPEED, 0 },
				{ EWeaponUpgrade.RELOAD, 0 },
				{ EWeaponUpgrade.REGEN, 0 },
				{ EWeaponUpgrade.AIR, 0 },
				{ EWeaponUpgrade.GROUND, 0 },
				{ EWeaponUpgrade.EXPLOSION_RADIUS, 0 },
				{ EWeaponUpgrade.VISIBILITY_RADIUS, 0 },
				{ EWeaponUpgrade.HEALTH, 0 }
			};	
        }
		SaveWeaponUpgrades(DataController.SAVEPRIORITY.QUEUE);
	}
	
	public void UpgradeWeapon(BaseID weaponID, EWeaponUpgrade weaponUpgrade, bool isNoCost) {
		// Level 10 is the cap; at or above it the call returns without spending, saving or
		// recording anything.
		if (weaponUpgrades[weaponID][weaponUpgrade] >= 10) return;
		
		int amountOfCardsPerLvl = GetAmountOfCardsPerLvl(weaponUpgrades[weaponID][weaponUpgrade]);
		int creditCostPerUpgrade = GetCreditCostPerUpgradeLvl(weaponUpgrades[weaponID][weaponUpgrade]);
		
		// && binds tighter than ||, so isNoCost alone skips both the card check and the credit
		// check.
		if (isNoCost || UnitySingleton<CardsController>.Instance.HasAmountOfWeaponCards(weaponID, weaponUpgrade, amountOfCardsPerLvl) &&
			UnitySingleton<CurrencyController>.Instance.HasEnoughCurrency(creditCostPerUpgrade, ECurrencyType.Credit)) {
		    
		    if (!isNoCost) {
				UnitySingleton<CardsController>.Instance.RemoveWeaponCard(weaponID, weaponUpgrade, amountOfCardsPerLvl);
				UnitySingleton<CurrencyController>.Instance.ModifyCreditsAmount(-creditCostPerUpgrade, CreditsSource.WeaponUpgraded, DataController.SAVEPRIORITY.QUEUE);
			}
			
			// The level rises only after the costs are paid, so the event reports the new level
			// and the card count left after removal.
			weaponUpgrades[weaponID][weaponUpgrade]++;
			SaveWeaponUpgrades(DataController.SAVEPRIORITY.QUEUE);

			var gameEvent = new GameEvent("weaponUpgraded")
                .AddParam("weaponType", weaponID)
                .AddParam("weaponUpgrade", weaponUpgrade)
                .AddParam("weaponUpgradeLevel", weaponUpgrades[weaponID][weaponUpgrade])
                .AddParam("weaponUpgradeCards", UnitySingleton<CardsController>.Instance.WeaponCards[weaponID][weaponUpgrade]);
            DDNA.Instance.RecordEvent(gameEvent);
		}
	}
	
	public int GetWeaponUpgradeLevel(BaseID weaponID, EWeaponUpgrade weaponUpgrade) {
		return weaponUpgrades[weaponID][weaponUpgrade];
	}
	
	public int GetWeaponRankLevel(BaseID weaponID, int weaponLvlLimit = -1) {
		int totalUpgrades = 0;
		for (int i = 0; i < (int)EWeaponUpgrade.COUNT; i++) {
			totalUpgrades = totalUpgrades + weaponUpgrades[weaponID][(EWeaponUpgrade)i];
		}
		
		// The division is integer division, so it truncates before FloorToInt runs. For example, a
		// COUNT of 8 and a total of 19 gives rank 2. A non-negative weaponLvlLimit then caps the
		// result, while the default of -1 leaves it uncapped.
		int weaponLvl = Mathf.FloorToInt(totalUpgrades / (int)EWeaponUpgrade.COUNT);
		if (weaponLvlLimit >= 0) {
			weaponLvl = Mathf.Min(weaponLvl, weaponLvlLimit);
		}
		
		return weaponLvl;
	}
	
	public int GetWeaponRankProgression(BaseID weaponID) {		
		int totalUpgrades = 0;
		for (int i = 0; i < (int)EWeaponUpgrade.COUNT; i++) {
			totalUpgrades = totalUpgrades + weaponUpgrades[weaponID][(EWeaponUpgrade)i];
		}
		
		// The remainder of the same sum gives the upgrades made toward the next rank: 19 % 8 = 3.
		return Mathf.FloorToInt(totalUpgrades % (int)EWeaponUpgrade.COUNT);
	}
	
	public Sprite GetWeaponRankIcon(BaseID weaponID, int weaponLvlLimit) {
		int weaponLvl = GetWeaponRankLevel(weaponID, weaponLvlLimit);
    	Sprite weaponLvlIcon = null;
    	// Ranks 0 and 1 share the first icon, and any rank outside 0–10 returns null.
    	switch (weaponLvl) {
			case 0:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_1", typeof(Sprite));
				break;
			case 1:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_1", typeof(Sprite));
				break;
			case 2:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_2", typeof(Sprite));
				break;
			case 3:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_3", typeof(Sprite));
				break;
			case 4:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_4", typeof(Sprite));
				break;
			case 5:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_5", typeof(Sprite));
				break;
			case 6:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_6", typeof(Sprite));
				break;
			case 7:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_7", typeof(Sprite));
				break;
			case 8:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_8", typeof(Sprite));
				break;
			case 9:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_9", typeof(Sprite));
				break;
			case 10:
				weaponLvlIcon = (Sprite)Resources.Load("Images/gs_weaponLvl_10", typeof(Sprite));
				break;
			default:
				break;
		}
		
		return weaponLvlIcon;
	}
	
	public int GetAmountOfCardsPerLvl(int currentUpgradeLvl) {
		// Levels at or above the cap cost nothing, which matches the early return in
		// UpgradeWeapon.
		if (currentUpgradeLvl < 10) {
			return cardCostPerLvl[currentUpgradeLvl];
		} else {
			return 0;
		}
	}
	
	public int GetCreditCostPerUpgradeLvl(int currentUpgradeLvl) {
		if (currentUpgradeLvl < 10) {
			return upgradeCostPerLvl[currentUpgradeLvl];
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// Exposes the shared static table itself, so a set replaces it for all callers without
	/// triggering a save.
	/// </summary>
	public Dictionary<BaseID, Dictionary<EWeaponUpgrade, int>> WeaponUpgrades {
		get { return weaponUpgrades; }
		set { weaponUpgrades = value; }
	}
	
	#region General
	
	public override void Awake() {
		base.Awake();
	}
    
    /// <summary>
    /// Resets upgrades.
    /// </summary>
    public void ResetUpgrades() {
    	// Reset weapon upgrades.
    	ResetWeaponUpgrades();
    }
	
	#endregion
	
}
