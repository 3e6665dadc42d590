/*
 * Places a building prefab at each building position in the scene when it loads, taking its
 * settings from the BuildingData asset whose baseID matches the position. Later it tells producing
 * buildings when their consumable has been collected, so they show their production again.
 */
using UnityEngine;
using System;
using static GameUtils;

public class BuildingController : UnitySingleton<BuildingController> {
	
	public override void Awake() {
		base.Awake();
		
		BuildingData[] buildingsData = Resources.LoadAll<BuildingData>("Buildings");
		// A building that produces a consumable stands once the player has unlocked it.
		foreach (BuildingPositionObject position in FindObjectsOfType<BuildingPositionObject>()) {
			BuildingData buildingData = Array.Find(buildingsData, data => data.baseID == position.BuildingType);
			// EConsumable.Count marks a building that produces nothing, so such a building always
			// stands; a producing one needs its consumable unlocked.
			if (buildingData.consumableProduction == EConsumable.Count || UnitySingleton<ConsumableController>.Instance.IsConsumableUnlocked(buildingData.consumableProduction)) {
				PlaceBuilding(buildingData, position);
			}
		}
	}
	
	private void PlaceBuilding(BuildingData buildingData, BuildingPositionObject position) {
		// Parented under the scene object named Bases and named after its baseID.
		GameObject building = (GameObject)Instantiate(Resources.Load("BuildingPrefab"), position.transform.position, Quaternion.identity, GameObject.Find("Bases").transform);
		building.name = buildingData.baseID.ToString();
		
		BuildingObject buildingObject = building.GetComponent<BuildingObject>();
		buildingObject.Node = position.Node;
		buildingObject.InitBuildingData(buildingData);
	}
	
	/// <summary>
	/// The consumable a building produced was collected: the building shows its production again.
	/// </summary>
	public void ConsumableConsumed(LootObject.ELootType lootType) {
		foreach (GameObject baseObject in UnitySingleton<BaseController>.Instance.Bases.Values) {
			BuildingObject building = baseObject.GetComponent<BuildingObject>();
			// Loot and consumable are different enum types, so they are matched by name, and every
			// matching building gets the -1.
			if (building && building.ConsumableProduction.ToString() == lootType.ToString()) {
				building.ManageConsumableProductionUIVisibility(-1);
			}
		}
	}
}
