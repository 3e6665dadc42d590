using UnityEngine;
using static GameUtils;

public class BuildingController : UnitySingleton<BuildingController> {
	
	public void ConsumableConsumed(LootObject.ELootType lootType) {
		// TODO(issue 5)
	}
}
