using UnityEngine;
using System;
using System.Collections.Generic;
using static GameUtils;

public class LootController : UnitySingleton<LootController> {
	
	public LootValues creditLootValues;
	public LootValues goldLootValues;
	
	[SerializeField]
	[Tooltip("Seconds the loot an enemy drops waits to be collected.")]
	private float lootLifeTime = 8.0f;
	
	private GameObject lootContainer;
	private Queue<GameObject> inactiveLoot = new Queue<GameObject>();
	
	public override void Awake() {
		base.Awake();
		this.lootContainer = new GameObject("Loot");
	}
	
	public GameObject GetLootFromPool() {
		if (this.inactiveLoot.Count > 0) {
			GameObject loot = this.inactiveLoot.Dequeue();
			loot.SetActive(true);
			return loot;
		}
		GameObject newLoot = (GameObject)Instantiate(Resources.Load("Loot"));
		newLoot.transform.parent = this.lootContainer.transform;
		newLoot.name = "Loot " + this.lootContainer.transform.childCount;
		return newLoot;
	}
	
	public void PutLootInPool(GameObject loot) {
		loot.SetActive(false);
		this.inactiveLoot.Enqueue(loot);
	}
	
	/// <summary>
	/// The bonus units carry loot: credits, gold, a match boost or a drone, left where they die. The wave waits for it.
	/// </summary>
	public void DropLoot(UnitType enemyType, Vector3 position) {
		if (enemyType != UnitType.CONVOY && enemyType != UnitType.TRANSPORT) {
			return;
		}
		GameObject loot = GetLootFromPool();
		loot.transform.position = position;
		LootObject.ELootType lootType = (LootObject.ELootType)UnityEngine.Random.Range((int)LootObject.ELootType.Credits, (int)LootObject.ELootType.Drone + 1);
		loot.GetComponent<LootObject>().Init(lootType, this.lootLifeTime, true);
	}
	
	/// <summary>
	/// The least and the most a loot is worth, by difficulty (Normal, Hard, Insane).
	/// </summary>
	[Serializable]
	public class LootValues {
		public int[] minValues;
		public int[] maxValues;
		
		public int RollLootValue(EGameDifficulty difficulty) {
			return UnityEngine.Random.Range(this.minValues[(int)difficulty], this.maxValues[(int)difficulty] + 1);
		}
	}
}
