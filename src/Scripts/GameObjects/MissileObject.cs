using UnityEngine;

public class MissileObject : MovingWeaponObject {

    // half the opening of the seeker's cone
    private const float SEEKER_ANGLE = 20.0f;

    [SerializeField] private float lockOnDistance = 100.0f;

    /// <summary>
    /// Locks on the enemy nearest its target, if one is close enough, and follows it until it hits it.
    /// </summary>
    public override void Init() {
        base.Init();
        this.hasExploded = false;

        this.targetEnemy = this.FindEnemyNearTarget();
        if (this.targetEnemy) {
            this.ExplodeOnTargetOnly = true;
            this.enemyDetectedAnimTimer = this.enemyDetectionAnimDuration;
        }
        this.CreateConeLines(this.startPosition);
    }

    private GameObject FindEnemyNearTarget() {
        GameObject nearestEnemy = null;
        float nearestDistance = this.lockOnDistance * UnitySingleton<PlayfieldController>.Instance.WidthScale;
        foreach (GameObject enemy in UnitySingleton<EnemyController>.Instance.AliveEnemies) {
            float distance = Vector3.Distance(enemy.transform.position, this.targetPosition);
            if (distance < nearestDistance && this.CheckTargetAlive(enemy)) {
                nearestEnemy = enemy;
                nearestDistance = distance;
            }
        }
        return nearestEnemy;
    }

    public override void Update() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;

        if (!this.initialized) return;

        // its enemy is gone: it explodes where it last saw it
        if (this.targetEnemy && !this.CheckTargetAlive(this.targetEnemy)) {
            this.targetEnemy = null;
        }

        if (this.hasExploded) {
            // timer so animation can be played
            this.explodeInSeconds -= Time.deltaTime;
        } else if (Vector3.Distance(this.transform.position, this.targetPosition) <= this.speed * Time.deltaTime) {
            this.transform.position = this.targetPosition;
            SpawnExplosion();
            this.hasExploded = true;
        } else {
            this.MoveObject();
            this.UpdateLines(this.transform.position, SEEKER_ANGLE);
        }

        if (this.explodeInSeconds < 0) {
            this.ClearObject();
        }

        this.CheckOutside();

        UpdateTrails(this.currentTrailCount, ref this.activeWeaponTrails, ref UnitySingleton<WeaponController>.Instance.inactiveWeaponTrails);
    }
}
