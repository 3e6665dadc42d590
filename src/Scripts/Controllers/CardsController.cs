/*
 * Holds how many upgrade cards the player has for each weapon and upgrade. The counts live in a
 * static nested dictionary shared across scenes, loaded from a remote copy or from a local JSON
 * file. Every change is queued for saving through DataController.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using static GameUtils;

public class CardsController : UnitySingleton<CardsController> {
	
	private static Dictionary<BaseID, Dictionary<EWeaponUpgrade, int>> weaponCards = null;
	
	public Dictionary<BaseID, Dictionary<EWeaponUpgrade, int>> WeaponCards {
		get { return weaponCards; }
	}
	
	public void SaveWeaponCards(DataController.SAVEPRIORITY priority) {
		UnitySingleton<DataController>.Instance.SaveCardData(priority);
	}
	
	public void LoadWeaponCards(Dictionary<BaseID, Dictionary<EWeaponUpgrade, int>> remoteCards) {
		if (remoteCards == null) {
			Exception loadException = JsonUtils<Dictionary<BaseID, Dictionary<EWeaponUpgrade, int>>>.Load("weaponcards1_21.json", out weaponCards, ELoadType.DynamicData);
			// Only a FileLoadException itself, compared by exact type, rebuilds the cards at zero.
			if (loadException != null && loadException.GetType() == typeof(FileLoadException)) {
				ResetCards();
			}
		} else {
			weaponCards = remoteCards;
		}
	}
	
	public void ResetCards() {
		weaponCards = new Dictionary<BaseID, Dictionary<EWeaponUpgrade, int>>();
		// Every BaseID below COUNT gets every upgrade below COUNT at zero, so the lookups below
		// find a key for each pair.
		for (int i = 0; i < (int)BaseID.COUNT; i++) {
			weaponCards[(BaseID)i] = new Dictionary<EWeaponUpgrade, int>();
			for (int u = 0; u < (int)EWeaponUpgrade.COUNT; u++) {
				weaponCards[(BaseID)i][(EWeaponUpgrade)u] = 0;
			}
		}
		SaveWeaponCards(DataController.SAVEPRIORITY.QUEUE);
	}
	
	public int GetWeaponCards(BaseID weaponID, EWeaponUpgrade upgrade) {
		// The dictionary indexer throws KeyNotFoundException for a weapon or upgrade not in the
		// data.
		return weaponCards[weaponID][upgrade];
	}
	
	public bool HasAmountOfWeaponCards(BaseID weaponID, EWeaponUpgrade upgrade, int amount) {
		return weaponCards[weaponID][upgrade] >= amount;
	}
	
	public void AddWeaponCard(BaseID weaponID, EWeaponUpgrade upgrade, int amount) {
		weaponCards[weaponID][upgrade] += amount;
		SaveWeaponCards(DataController.SAVEPRIORITY.QUEUE);
	}
	
	public void RemoveWeaponCard(BaseID weaponID, EWeaponUpgrade upgrade, int amount) {
		// Subtracted as given, with no floor at zero.
		weaponCards[weaponID][upgrade] -= amount;
		SaveWeaponCards(DataController.SAVEPRIORITY.QUEUE);
	}
}
