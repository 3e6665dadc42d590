/*
 * Manages the consumables the player can use in battle: their saved stock, the levels that unlock
 * them, and what each does when activated. Stock and unlocks live in a static ConsumableData
 * loaded from remote data or a local JSON file. A fresh ConsumableData sets every amount to zero
 * and unlocks those with unlock level 0. Most Activate methods apply their effect through other
 * controllers and then spend one from stock unless it came from loot. The slower works through an
 * end time that EnemySpeedMultiplier compares with the game time.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using static GameUtils;

public class ConsumableController : UnitySingleton<ConsumableController> {
	
	// the sector each consumable unlocks at, in the order of EConsumable
	private static readonly int[] CONSUMABLE_UNLOCK_LEVELS = { 0, 2, 4, 6, 8 };
	
	/// <summary>
	/// Static, so it is shared by every instance and scene; it stays null until loaded or reset.
	/// </summary>
	private static ConsumableData consumables = null;
	
	[SerializeField]
	[Tooltip("Health the repair gives back to each base.")]
	private float repairHealth = 50.0f;
	[SerializeField]
	[Tooltip("The reload gives each weapon its starting ammo this many times (WeaponController's ammoCountMultiplierForReload); the menu shows it.")]
	private int reloadAmmoMultiplier = 2;
	[SerializeField]
	[Tooltip("How long the pulse reveals the enemies it reaches, in seconds.")]
	private float pulseDuration = 5.0f;
	[SerializeField]
	[Tooltip("How long the enemies move slower, in seconds.")]
	private float slowerDuration = 10.0f;
	[SerializeField]
	[Tooltip("The enemies' speed while slowed, times.")]
	private float slowerSpeedMultiplier = 0.5f;
	[SerializeField]
	[Tooltip("Damage the strike does to each enemy on the field.")]
	private float ohShitDamage = 100.0f;
	[SerializeField]
	[Tooltip("Radius of the strike's explosion on each enemy.")]
	private float ohShitRadius = 50.0f;
	[SerializeField]
	[Tooltip("Sight radius of the drone.")]
	private float droneSightRadius = 2.0f;
	
	/// <summary>
	/// Game time at which the slower ends; zero means it has not run on this instance.
	/// </summary>
	private float slowerEndTime = 0.0f;
	
	public ConsumableData Consumables {
		get { return consumables; }
	}
	
	public float PulseDuration {
		get { return this.pulseDuration; }
	}
	
	/// <summary>
	/// The enemies move slower while the slower runs.
	/// </summary>
	public float EnemySpeedMultiplier {
		// Activated at time 30 with a 10-second duration, enemies move at 0.5 speed until time 40,
		// then at full speed again.
		get { return Time.time < this.slowerEndTime ? this.slowerSpeedMultiplier : 1.0f; }
	}
	
	#region Saved data
	
	public void SaveConsumables(DataController.SAVEPRIORITY priority) {
		UnitySingleton<DataController>.Instance.SaveConsumableData(priority);
	}
	
	public void LoadConsumables(ConsumableData remoteData) {
		if (remoteData == null) {
			Exception loadException = JsonUtils<ConsumableData>.Load("consumables1_21.json", out consumables, ELoadType.DynamicData);
			if (loadException != null && loadException.GetType() == typeof(FileLoadException)) {
				ResetConsumables();
			}
		} else {
			consumables = remoteData;
		}
	}
	
	public void ResetConsumables() {
		consumables = new ConsumableData();
		for (int i = 0; i < (int)EConsumable.COUNT; i++) {
			EConsumable consumable = (EConsumable)i;
			consumables.amounts[consumable] = 0;
			// Read by index, so the array needs one entry for each consumable below COUNT.
			consumables.unlockLevels[consumable] = CONSUMABLE_UNLOCK_LEVELS[i];
			// Level 0 means unlocked from the start.
			if (CONSUMABLE_UNLOCK_LEVELS[i] == 0) {
				consumables.unlocked.Add(consumable);
			}
		}
		SaveConsumables(DataController.SAVEPRIORITY.QUEUE);
	}
	
	public int GetConsumableAmount(EConsumable consumable) {
		return consumables.amounts[consumable];
	}
	
	public void AddConsumable(EConsumable consumable, int amount) {
		consumables.amounts[consumable] += amount;
		SaveConsumables(DataController.SAVEPRIORITY.QUEUE);
	}
	
	public int GetConsumableLvlUnlock(EConsumable consumable) {
		return consumables.unlockLevels[consumable];
	}
	
	public bool IsConsumableUnlocked(EConsumable consumable) {
		return consumables.unlocked.Contains(consumable);
	}
	
	/// <summary>
	/// Unlocks the consumables the level has reached and shows them in the menu.
	/// </summary>
	public void UnlockConsumableByLevel(int level) {
		for (int i = 0; i < (int)EConsumable.COUNT; i++) {
			EConsumable consumable = (EConsumable)i;
			// Any locked consumable at or below the level unlocks, e.g. at level 4 those with
			// unlock levels 2 and 4 if still locked; each one saves and shows its own popup.
			if (!IsConsumableUnlocked(consumable) && level >= GetConsumableLvlUnlock(consumable)) {
				consumables.unlocked.Add(consumable);
				SaveConsumables(DataController.SAVEPRIORITY.QUEUE);
				UnitySingleton<MenuUIController>.Instance.ShowUnlockedConsumablePopup(consumable, GetConsumableLvlUnlock(consumable));
			}
		}
	}
	
	#endregion
	
	#region Effects
	
	/// <summary>
	/// The number the consumable's stats text shows.
	/// </summary>
	public float GetConsumableStat(EConsumable consumable) {
		switch (consumable) {
			case EConsumable.Repair:
				return this.repairHealth;
			case EConsumable.Reload:
				// The int multiplier is returned as a float.
				return this.reloadAmmoMultiplier;
			case EConsumable.Pulse:
				return this.pulseDuration;
			case EConsumable.Slower:
				return this.slowerDuration;
			// Every other consumable, the strike included, shows its damage.
			default:
				return this.ohShitDamage;
		}
	}
	
	public void ActivateRepairConsumable(bool fromLoot) {
		foreach (GameObject baseObject in UnitySingleton<BaseController>.Instance.Bases.Values) {
			// Every remaining base gets the same fixed amount of health back.
			baseObject.GetComponent<BaseObject>().Repair(this.repairHealth);
		}
		ConsumableUsed(EConsumable.Repair, fromLoot);
	}
	
	public void ActivateReloadConsumable(bool fromLoot) {
		UnitySingleton<WeaponController>.Instance.PerformQuickFullAmmoRegen();
		ConsumableUsed(EConsumable.Reload, fromLoot);
	}
	
	/// <summary>
	/// A pulse spreads from the radar: the enemies it reaches show for PulseDuration.
	/// </summary>
	public void ActivatePulseConsumable(bool fromLoot) {
		Instantiate(Resources.Load("Pulse"), UnitySingleton<RadarController>.Instance.transform.position, Quaternion.identity);
		ConsumableUsed(EConsumable.Pulse, fromLoot);
	}
	
	public void ActivateSlowerConsumable(bool fromLoot) {
		// A new activation restarts the duration from now rather than adding to the time left.
		this.slowerEndTime = Time.time + this.slowerDuration;
		ConsumableUsed(EConsumable.Slower, fromLoot);
	}
	
	/// <summary>
	/// An explosion on each enemy alive on the field.
	/// </summary>
	public void ActivateOhShitConsumable(bool fromLoot) {
		EnemyController enemyController = UnitySingleton<EnemyController>.Instance;
		foreach (GameObject enemy in enemyController.AliveEnemies) {
			// Entries that are no longer alive are skipped.
			if (enemyController.IsEnemyAlive(enemy)) {
				// The strike's damage is passed for both damage arguments.
				UnitySingleton<WeaponController>.Instance.SpawnExplosion(enemy.transform.position, this.ohShitDamage, this.ohShitDamage, this.ohShitRadius);
			}
		}
		ConsumableUsed(EConsumable.OhShit, fromLoot);
	}
	
	/// <summary>
	/// The drone flies to where its loot was and watches around it until it leaves.
	/// </summary>
	public void ActivateDroneConsumable(Vector3 position) {
		// The drone is not taken from stock, since ConsumableUsed is not called.
		GameObject drone = (GameObject)Instantiate(Resources.Load("Drone"), position, Quaternion.identity);
		drone.GetComponent<DroneObject>().SightRadius = this.droneSightRadius;
		drone.GetComponent<SpawnDroneObject>().Init();
	}
	
	/// <summary>
	/// One of the player's stock is spent unless it comes from loot.
	/// </summary>
	private void ConsumableUsed(EConsumable consumable, bool fromLoot) {
		if (!fromLoot) {
			// Goes through AddConsumable, so the spend is saved; the amount is not checked against
			// zero here.
			AddConsumable(consumable, -1);
		}
	}
	
	#endregion
	
	[Serializable]
	public class ConsumableData {
		public Dictionary<EConsumable, int> amounts = new Dictionary<EConsumable, int>();
		public Dictionary<EConsumable, int> unlockLevels = new Dictionary<EConsumable, int>();
		public List<EConsumable> unlocked = new List<EConsumable>();
		
		public ConsumableData() {
		}
		
		public ConsumableData(ConsumableData other) {
			// New containers with the same values, so changing the copy leaves the source
			// untouched, since its keys and values are value types.
			this.amounts = new Dictionary<EConsumable, int>(other.amounts);
			this.unlockLevels = new Dictionary<EConsumable, int>(other.unlockLevels);
			this.unlocked = new List<EConsumable>(other.unlocked);
		}
	}
}
