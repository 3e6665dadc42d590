/*
 * A projectile that flies straight to its target, explodes there once, and clears itself after
 * explodeInSeconds have passed on the target.
 */
using UnityEngine;

public class RailgunObject : MovingWeaponObject {
    
    public override void Init() {
		base.Init();
		// Reset after base Init so a pooled shot can explode again.
		this.hasExploded = false;
	}
    
    public override void Update() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;

        if (!this.initialized) return;
        
        // Arrival compares squared distances to avoid square roots: with the target 10 units away
        // (100), the shot snaps to it once it has travelled 10 or more.
        float distanceToTargetSqr = Vector3.SqrMagnitude(this.targetPosition - this.startPosition);
        float distanceFromStartSqr = Vector3.SqrMagnitude(this.transform.position - this.startPosition);

        if (distanceToTargetSqr <= distanceFromStartSqr) {
            this.transform.position = this.targetPosition;

            // timer so animation can be played
            this.explodeInSeconds -= Time.deltaTime;

            if (!this.hasExploded) {
                SpawnExplosion();
                this.hasExploded = true;
            }
        }
        else {
            this.transform.position += this.direction * Time.deltaTime * this.speed;
        }

        if (this.explodeInSeconds < 0) {
            this.ClearObject();
        }
        
        this.CheckOutside();
        
        UpdateTrails(this.currentTrailCount, ref this.activeWeaponTrails, ref UnitySingleton<WeaponController>.Instance.inactiveWeaponTrails);
    }

    public override void FixedUpdate() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;

        if (!this.initialized) return;

        this.RotateObject();
    }
}
