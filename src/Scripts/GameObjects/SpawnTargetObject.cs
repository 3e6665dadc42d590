/*
 * Restarts the projectile target marker animation on each Init and goes back to WeaponController's
 * marker pool when cleaned.
 */
using UnityEngine;

public class SpawnTargetObject : SpawnObject {

    public override void Init() {
        base.Init();
        // trigger projectile target animation
        this.gameObject.GetComponent<Animator>().Play("ProjectileTargetMarker", 0, 0.0f);
    }
    
	public override void CleanObject() {
        UnitySingleton<WeaponController>.Instance.PutTargetMarkerToPool(this.gameObject);
    }
}
