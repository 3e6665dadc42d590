using UnityEngine;
using System;
using static GameUtils;

public class LootController : UnitySingleton<LootController> {
	
	public LootValues creditLootValues;
	public LootValues goldLootValues;
	
	public GameObject GetLootFromPool() {
		return null; // TODO(issue 5)
	}
	
	public void PutLootInPool(GameObject loot) {
		// TODO(issue 5)
	}
	
	[Serializable]
	public class LootValues {
		public int RollLootValue(EGameDifficulty difficulty) {
			return 0; // TODO(issue 5)
		}
	}
}
