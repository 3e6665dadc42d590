using UnityEngine;

public class SpawnDroneObject : SpawnObject {

    public override void Init() {
        base.Init();
    }
    
	/// <summary>
	/// Drones are only deactivated and never returned to a pool.
	/// </summary>
	public override void CleanObject() {
        // DO NOT POOL DRONES
        // just hide drone
        this.gameObject.SetActive(false);
    }
}
