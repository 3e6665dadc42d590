/*
 * Restarts the NewEnemySpawn animation on each Init and returns itself to the EnemyController
 * spawn pool.
 */
using UnityEngine;

public class SpawnEnemyObject : SpawnObject {
    
    public override void Init() {
        base.Init();
        this.gameObject.GetComponent<Animator>().Play("NewEnemySpawn", 0, 0.0f);
    }
    
	public override void CleanObject() {
        UnitySingleton<EnemyController>.Instance.PutSpawnInPool(this.gameObject);
    }
}
