/*
 * An enemy unit that walks node by node along a path of PathNodes, or straight from its start to
 * its target, toward a base or an exit. InitEnemy must run before it moves: it sets the enemy's
 * stats from its EnemyData, rank and difficulty, and then InitPath and Init place it. Explosions
 * lower its health through ReceiveDamage. At zero health it scores and drops loot at once, then
 * waits on the radar before it leaves. Reaching a base hurts that base, and reaching an exit
 * simply removes the enemy. Every way out ends in ClearObject, which returns the object to
 * EnemyController's pool and, outside the end-of-battle clean up, updates the alive list and the
 * wave count and asks WaveController whether the wave is over.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingEnemyObject : MovingObject {

    // how long a dead enemy stays on the radar before it leaves the field
    private const float DEATH_DURATION = 1.0f;
    // the share of an explosion's damage an enemy takes when it is not close to its centre
    private const float FAR_DAMAGE_MULTIPLIER = 0.5f;

    private EnemyData enemyData;
    private List<PathNode> path;
    private GameObject targetBase;
    /// <summary>
    /// Set by Die; a dead enemy no longer moves and only counts down deathTimer before it is
    /// cleared.
    /// </summary>
    private bool isDead = false;

    private RadarObject radarObject;
    /// <summary>
    /// Wave enemies count toward clearing the wave and use the enemy trail pool; the others use the
    /// bonus trail pool and do not count.
    /// </summary>
    private bool isFromWave;
    private float health;
    private float maxHealth;
    private float power;
    private int score;
    /// <summary>
    /// Index in path of the node being walked to; InitPath starts it at 1 because node 0 is where
    /// the enemy starts.
    /// </summary>
    private int pathIndex;
    private float deathTimer;
    /// <summary>
    /// True while this boss's special is switched on in EnemyController; TurnOffSpecial clears it
    /// so the special is switched off at most once, whether by Die or by ClearObject.
    /// </summary>
    private bool specialActive = false;
    /// <summary>
    /// Set by CleanUp so that ClearObject skips the alive list and the wave bookkeeping.
    /// </summary>
    private bool cleaningUp = false;

    public EnemyData EnemyData {
        get { return this.enemyData; }
    }

    public List<PathNode> Path {
        get { return this.path; }
        set { this.path = value; }
    }

    public GameObject TargetBase {
        get { return this.targetBase; }
        set { this.targetBase = value; }
    }

    public bool IsDead {
        get { return this.isDead; }
    }

    /// <summary>
    /// Every per-life field is reset here, because ClearObject hands the object back to
    /// EnemyController's pool and it can be given out again. Example for maxHealth: HealthMax 100
    /// with a rank multiplier of 1.5 and a difficulty multiplier of 2 gives 300, and the enemy
    /// starts at full health. Score 12 with a rank multiplier of 1.5 gives 18.
    /// </summary>
    public void InitEnemy(EnemyData enemyData, GameUtils.EGameDifficulty difficulty, EnemyController.EEnemyRank enemyRank, bool isFromWave) {
        EnemyController enemyController = UnitySingleton<EnemyController>.Instance;
        bool isBoss = GameUtils.IsBossUnit(enemyData.enemyType);

        this.enemyData = enemyData;
        this.isFromWave = isFromWave;
        this.isDead = false;
        this.cleaningUp = false;
        this.gameObject.tag = enemyData.isAirUnit ? "Air" : "Ground";
        // Die turns the collider off, so a reused enemy needs it on again before explosions can
        // hit it.
        this.GetComponent<Collider2D>().enabled = true;
        this.GetComponent<SpriteRenderer>().sprite = enemyData.sprite;

        this.maxHealth = enemyData.attributes.HealthMax * enemyController.GetEnemyHealthMaxRankMultiplier(enemyRank, isBoss) * GameUtils.GetEnemyHealthMultiplier(difficulty);
        this.health = this.maxHealth;
        // Scaled by the playfield's WidthScale, as MissileObject's lock-on distance is, so speeds
        // keep the same share of the field at any width.
        this.speed = enemyData.attributes.Speed * enemyController.GetEnemySpeedRankMultiplier(enemyRank) * UnitySingleton<PlayfieldController>.Instance.WidthScale;
        this.power = enemyData.attributes.Power;
        this.score = Mathf.RoundToInt(enemyData.attributes.Score * enemyController.GetEnemyScoreRankMultiplier(enemyRank));

        // hidden until the radar finds it
        this.radarObject = this.GetComponent<RadarObject>();
        this.radarObject.Reset();

        // A boss registers its special's time and value with EnemyController and switches it on as
        // it spawns; TurnOffSpecial switches it off again.
        this.specialActive = isBoss;
        if (isBoss) {
            enemyController.SetSpecial(enemyData.bossSpecial, enemyData.specialTime, enemyData.specialValue);
            enemyController.SetSpecialActive(enemyData.bossSpecial, true);
        }

        // InitPath ends in Init, which moves the enemy to startPosition and aims it at
        // targetPosition.
        this.InitPath();
    }

    /// <summary>
    /// Starts from the path's first node, or straight from the start position.
    /// </summary>
    public void InitPath() {
        // A path needs at least two nodes, since node 1 is read. Without a path, startPosition and
        // targetPosition must already have been set through their properties.
        if (this.path != null) {
            this.pathIndex = 1;
            this.startPosition = this.path[0].transform.position;
            this.targetPosition = this.path[1].transform.position;
        }
        this.Init();
    }

    /// <summary>
    /// The node the enemy is heading for; this needs a path and fails without one.
    /// </summary>
    public PathNode GetNextPathNode() {
        return this.path[this.pathIndex];
    }

    public override void Update() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;

        // A dead enemy stays where it died until deathTimer runs out and then clears itself.
        if (this.isDead) {
            this.deathTimer -= Time.deltaTime;
            if (this.deathTimer <= 0.0f) {
                this.ClearObject();
            }
            return;
        }

        // Moves the enemy and may clear it if it has left the screen. If it was cleared,
        // initialized is now false, so UpdateTrails below only trims the trail and lays no new
        // piece.
        base.Update();

        // the bonus units (not from the wave) have trails of their own
        if (this.isFromWave) {
            this.UpdateTrails(this.currentTrailCount, ref this.activeWeaponTrails, ref UnitySingleton<WeaponController>.Instance.inactiveEnemyTrails);
        } else {
            this.UpdateTrails(this.currentTrailCount, ref this.activeWeaponTrails, ref UnitySingleton<WeaponController>.Instance.inactiveBonusTrails);
        }
    }

    protected override void MoveObject() {
        // The consumable's multiplier scales every enemy's step. Example: speed 2, multiplier 0.5
        // and deltaTime 0.02 give a step of 0.02.
        float step = this.speed * UnitySingleton<ConsumableController>.Instance.EnemySpeedMultiplier * Time.deltaTime;
        // The enemy snaps onto the node only once the node is within one step, so it never
        // overshoots it.
        if (Vector3.Distance(this.transform.position, this.targetPosition) > step) {
            this.transform.position += this.direction * step;
            return;
        }

        this.transform.position = this.targetPosition;
        // Advances to the next node and turns toward it; after the path's last node, or with no
        // path at all, the destination has been reached.
        if (this.path != null && this.pathIndex < this.path.Count - 1) {
            this.pathIndex++;
            this.targetPosition = this.path[this.pathIndex].transform.position;
            this.direction = Vector3.Normalize(this.targetPosition - this.transform.position);
        } else {
            this.ReachedDestination();
        }
    }

    /// <summary>
    /// At a base the enemy blows itself up on it; at an exit it escapes.
    /// </summary>
    private void ReachedDestination() {
        BaseObject reachedBase = this.GetDestinationBase();
        if (reachedBase) {
            // no longer heading for it, should the base go down
            this.path = null;
            this.targetBase = null;
            reachedBase.ReceiveDamage(this.power);
        }
        // In both cases the enemy leaves through ClearObject, which counts it as cleared for the
        // wave but gives no score or loot, because only Die gives those.
        this.ClearObject();
    }

    /// <summary>
    /// Prefers the base it was given. Otherwise it looks for a base whose node is the path's last
    /// node. Null means the enemy has reached an exit.
    /// </summary>
    private BaseObject GetDestinationBase() {
        if (this.targetBase) {
            return this.targetBase.GetComponent<BaseObject>();
        }
        if (this.path != null) {
            PathNode lastNode = this.path[this.path.Count - 1];
            foreach (GameObject baseObject in UnitySingleton<BaseController>.Instance.Bases.Values) {
                if (baseObject.GetComponent<BaseObject>().Node == lastNode) {
                    return baseObject.GetComponent<BaseObject>();
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Full damage close to the explosion, less further out; the shield special takes its share.
    /// </summary>
    public void ReceiveDamage(float damage, bool isClose) {
        // An enemy that has already died ignores further hits, such as other explosions in the
        // same frame.
        if (this.isDead) return;

        if (!isClose) {
            damage *= FAR_DAMAGE_MULTIPLIER;
        }
        EnemyController enemyController = UnitySingleton<EnemyController>.Instance;
        if (enemyController.IsSpecialActive(GameUtils.EBossSpecial.Shield)) {
            // Example: a far hit of 40 becomes 20, and a shield value of 0.25 lowers that to 15.
            // The flying text shows the damage after both cuts.
            damage *= 1.0f - enemyController.GetSpecialValue(GameUtils.EBossSpecial.Shield);
        }
        this.health -= damage;

        FlyingTextObject.EFlyingTextType textType = isClose ? FlyingTextObject.EFlyingTextType.DamageBold : FlyingTextObject.EFlyingTextType.Damage;
        UnitySingleton<WaveController>.Instance.ShowFlyingText(textType, Mathf.RoundToInt(damage).ToString(), this.transform.position, FlyingTextObject.EFlyingTextDirection.Up);

        // Health can fall below zero and is not clamped; only the crossing matters.
        if (this.health <= 0.0f) {
            this.Die();
        }
    }

    public void Heal(float amount) {
        this.health = Mathf.Min(this.health + amount, this.maxHealth);
        UnitySingleton<WaveController>.Instance.ShowFlyingText(FlyingTextObject.EFlyingTextType.Heal, "+" + Mathf.RoundToInt(amount), this.transform.position, FlyingTextObject.EFlyingTextDirection.Up);
    }

    /// <summary>
    /// The kill's score, credits and loot are given at once. The enemy's clearing for the wave
    /// waits until ClearObject runs after DEATH_DURATION.
    /// </summary>
    private void Die() {
        this.isDead = true;
        this.deathTimer = DEATH_DURATION;
        // no more explosions count it
        this.GetComponent<Collider2D>().enabled = false;
        this.radarObject.Death(DEATH_DURATION);
        this.TurnOffSpecial();
        UnitySingleton<WaveController>.Instance.EnemyKilled(this.score, this.transform.position);
        UnitySingleton<LootController>.Instance.DropLoot(this.enemyData.enemyType, this.transform.position);
    }

    private void TurnOffSpecial() {
        if (this.specialActive) {
            this.specialActive = false;
            UnitySingleton<EnemyController>.Instance.SetSpecialActive(this.enemyData.bossSpecial, false);
        }
    }

    /// <summary>
    /// The battle ends: EnemyController empties its list of alive enemies itself.
    /// </summary>
    public void CleanUp() {
        this.cleaningUp = true;
    }

    /// <summary>
    /// Reached from the death timer, from reaching a destination and from leaving the screen. The
    /// special is switched off first and the trails are returned before the object goes back to the
    /// pool.
    /// </summary>
    public override void ClearObject() {
        EnemyController enemyController = UnitySingleton<EnemyController>.Instance;

        this.TurnOffSpecial();
        base.ClearObject();
        enemyController.PutEnemyInPool(this.enemyData.enemyType, this.gameObject);

        // During the end-of-battle clean up, EnemyController empties the alive list itself, so the
        // list and wave bookkeeping are skipped.
        if (this.cleaningUp) return;

        enemyController.AliveEnemies.Remove(this.gameObject);
        if (this.isFromWave) {
            enemyController.NumAliveEnemiesFromWave--;
            // Feeds the count that a last stand's round check compares with the wave's
            // enemyAmount.
            UnitySingleton<WaveController>.Instance.WaveEnemyCleared();
        }
        // Called after every removal, so the wave ends on the removal of its last enemy, as long
        // as no loot is left.
        UnitySingleton<WaveController>.Instance.CheckIfClearedWaves();
    }
}
