using UnityEngine;
using System.Collections.Generic;
using static GameUtils;

public class BaseController : UnitySingleton<BaseController> {
	
	private Dictionary<BaseID, GameObject> bases = new Dictionary<BaseID, GameObject>();
	
	public Dictionary<BaseID, GameObject> Bases {
		get { return this.bases; }
	}
	
	public override void Awake() {
		base.Awake();
		
		// A weapon position for each weapon the player has: the others stay empty, and no enemy heads for them.
		WeaponPositionObject[] positions = FindObjectsOfType<WeaponPositionObject>();
		for (int i = UnitySingleton<WeaponController>.Instance.UnlockedWeapons.Count; i < positions.Length; i++) {
			positions[i].gameObject.SetActive(false);
			UnitySingleton<PathFindingController>.Instance.RemoveEndNode(positions[i].Node);
		}
	}
	
	/// <summary>
	/// A base is destroyed: the battle is lost when none is left.
	/// </summary>
	public void RemoveBase(BaseID baseID) {
		this.bases.Remove(baseID);
		if (this.bases.Count == 0) {
			UnitySingleton<WaveController>.Instance.EndBattle(false);
		}
	}
}
