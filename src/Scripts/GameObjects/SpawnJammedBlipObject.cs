/*
 * Restarts the JammedBlip animation on each Init and returns itself to the EnemyController
 * jammed-blip pool.
 */
using UnityEngine;

public class SpawnJammedBlipObject : SpawnObject {
    
    public override void Init() {
        base.Init();
        this.gameObject.GetComponent<Animator>().Play("JammedBlip", 0, 0.0f);
    }
    
	public override void CleanObject() {
        UnitySingleton<EnemyController>.Instance.PutJammedBlipInPool(this.gameObject);
    }
}
