using UnityEngine;

public class LaserObject : MovingWeaponObject {

    // half the opening of the beam's cone when it starts charging
    private const float CHARGE_ANGLE = 30.0f;

    private float chargeTimer;

    /// <summary>
    /// The laser's speed is the time its beam takes to charge: the cone closes on the target, then the beam hits it.
    /// </summary>
    public override void Init() {
        base.Init();
        this.hasExploded = false;
        this.chargeTimer = this.speed;
        this.CreateConeLines(this.startPosition);
    }

    public override void Update() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;

        if (!this.initialized) return;

        if (this.hasExploded) {
            // timer so animation can be played
            this.explodeInSeconds -= Time.deltaTime;
            if (this.explodeInSeconds < 0) {
                this.ClearObject();
            }
            return;
        }

        this.chargeTimer -= Time.deltaTime;
        this.UpdateLines(this.startPosition, CHARGE_ANGLE * Mathf.Max(this.chargeTimer, 0.0f) / this.speed);
        if (this.chargeTimer <= 0.0f) {
            this.transform.position = this.targetPosition;
            SpawnExplosion();
            this.hasExploded = true;
        }
    }
}
