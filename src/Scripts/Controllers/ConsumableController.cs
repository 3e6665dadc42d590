using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using static GameUtils;

public class ConsumableController : UnitySingleton<ConsumableController> {
	
	// the sector each consumable unlocks at, in the order of EConsumable
	private static readonly int[] CONSUMABLE_UNLOCK_LEVELS = { 0, 2, 4, 6, 8 };
	
	private static ConsumableData consumables = null;
	
	[SerializeField]
	[Tooltip("How long the pulse reveals the enemies it reaches, in seconds.")]
	private float pulseDuration = 5.0f;
	
	public ConsumableData Consumables {
		get { return consumables; }
	}
	
	public float PulseDuration {
		get { return this.pulseDuration; }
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
			consumables.unlockLevels[consumable] = CONSUMABLE_UNLOCK_LEVELS[i];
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
			case EConsumable.Pulse:
				return this.pulseDuration;
			default:
				return 0.0f; // TODO(issue 5)
		}
	}
	
	public void ActivateRepairConsumable(bool fromLoot) {
		// TODO(issue 5)
	}
	
	public void ActivateReloadConsumable(bool fromLoot) {
		// TODO(issue 5)
	}
	
	public void ActivatePulseConsumable(bool fromLoot) {
		// TODO(issue 5)
	}
	
	public void ActivateSlowerConsumable(bool fromLoot) {
		// TODO(issue 5)
	}
	
	public void ActivateOhShitConsumable(bool fromLoot) {
		// TODO(issue 5)
	}
	
	public void ActivateDroneConsumable(Vector3 position) {
		// TODO(issue 5)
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
			this.amounts = new Dictionary<EConsumable, int>(other.amounts);
			this.unlockLevels = new Dictionary<EConsumable, int>(other.unlockLevels);
			this.unlocked = new List<EConsumable>(other.unlocked);
		}
	}
}
