using UnityEngine;
using System;
using static GameUtils;

public class BuildingController : UnitySingleton<BuildingController> {
	
	public override void Awake() {
		base.Awake();
		
		BuildingData[] buildingsData = Resources.LoadAll<BuildingData>("Buildings");
		foreach (BuildingPositionObject position in FindObjectsOfType<BuildingPositionObject>()) {
			PlaceBuilding(Array.Find(buildingsData, buildingData => buildingData.baseID == position.BuildingType), position);
		}
	}
	
	private void PlaceBuilding(BuildingData buildingData, BuildingPositionObject position) {
		GameObject building = (GameObject)Instantiate(Resources.Load("BuildingPrefab"), position.transform.position, Quaternion.identity, GameObject.Find("Bases").transform);
		building.name = buildingData.baseID.ToString();
		
		BuildingObject buildingObject = building.GetComponent<BuildingObject>();
		buildingObject.Node = position.Node;
		buildingObject.InitBuildingData(buildingData);
	}
	
	public void ConsumableConsumed(LootObject.ELootType lootType) {
		// TODO(issue 5)
	}
}
