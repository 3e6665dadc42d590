/*
 * Base for projectiles that steer toward a target, detonate through WeaponController and return to
 * its pool when cleared. Init resets the per-flight state, since ClearObject hands the same object
 * back to the pool for reuse. MoveObject re-aims at the target's current position before the base
 * movement runs, and OnTriggerEnter2D can end a flight early on an Air or Ground collider.
 * Subclasses can draw a two-line cone: CreateConeLines must run before UpdateLines, which opens
 * the cone while there is no target, narrows it during the detection timer, then points both lines
 * at the target.
 */
using UnityEngine;

public class MovingWeaponObject : MovingObject {

    /// <summary>
    /// Length of the cone-closing animation; UpdateLines divides the remaining detection timer by
    /// it to get the share of the open angle still shown.
    /// </summary>
    [SerializeField] protected float enemyDetectionAnimDuration = 1.0f;
    
    [SerializeField] private bool explodeOnTrigger = false;

    // line parameters
    [SerializeField] protected GameUtils.LineParameters lineParameters;
    protected GameObject lineOneGO;
    protected GameObject lineTwoGO;
    protected LineRenderer lineOne;
    protected LineRenderer lineTwo;
    protected float enemyDetectedAnimTimer = 0.0f;
    private bool explodeOnTargetOnly = false;
    private float radius;
    private float groundPower;
    private float airPower;

    protected bool hasExploded = false;

    /// <summary>
    /// Time from arrival to clearing; Init copies it into explodeInSeconds, which subclasses count
    /// down once the target is reached.
    /// </summary>
    [SerializeField] protected float explodeTimer = 0.25f;
    protected GameObject targetEnemy;

    protected float explodeInSeconds;
    // line parameters
    private Vector3 lastDirOne = Vector3.zero;
    private Vector3 lastDirTwo = Vector3.zero;

    /// <summary>
    /// Key under which ClearObject returns this object to the WeaponController projectile pool.
    /// </summary>
    private GameUtils.BaseID weaponID;

    public GameUtils.BaseID WeaponID {
        get{ return this.weaponID; } 
        set{ this.weaponID = value; } 
    }
    /// <summary>
    /// Write-only; Init sets it back to false, so it must be set after each Init for a flight that
    /// should ignore everything but the target.
    /// </summary>
    public bool ExplodeOnTargetOnly {
        set {
            this.explodeOnTargetOnly = value;
        }
    }

    /// <summary>
    /// A zero lastDir after this reset tells the cone code there is no previous direction to
    /// compare against.
    /// </summary>
    public override void Init() {
        base.Init();
        this.enemyDetectedAnimTimer = 0.0f;
        this.explodeInSeconds = this.explodeTimer;
        this.explodeOnTargetOnly = false;
        this.lastDirOne = Vector3.zero;
        this.lastDirTwo = Vector3.zero;
    }

    public float GroundPower {
        get { return this.groundPower; }
        set { this.groundPower = value; }
    }
    public float AirPower {
        get { return this.airPower; }
        set { this.airPower = value; }
    }
    public float Radius {
        get { return this.radius; }
        set { this.radius = value; }
    }

    public GameObject TargetEnemy {
        get { return this.targetEnemy; }
        set { this.targetEnemy = value; }
    }

    public void Awake() {
        // load shader for line
        if (this.lineParameters.lineMaterial == null) {
            this.lineParameters.lineMaterial = new Material(Shader.Find("Sprites/Default"));
        }
    }
    
    protected override void MoveObject() {
        // With a target, the direction is recomputed toward its current position on every move, so
        // the shot follows a moving enemy; without one it keeps its last direction.
        if (this.targetEnemy) {
            this.targetPosition = this.targetEnemy.transform.position;
            this.direction = Vector3.Normalize(this.targetPosition - this.transform.position);
        }
        base.MoveObject();
    }
    
    public override void OnTriggerEnter2D(Collider2D coll) {
        // Trigger detonation is opt-in; an exploded projectile, or any collider other than the
        // target when target-only is set, is rejected before the tag test.
        if (!explodeOnTrigger) return;
        if (this.hasExploded) return;
        if (this.explodeOnTargetOnly && coll.gameObject != this.targetEnemy) return;

        if (coll.CompareTag("Air") || coll.CompareTag("Ground")) {
            SpawnExplosion();
            this.ClearObject();
        }
    }
    
    protected void SpawnExplosion() {
        UnitySingleton<WeaponController>.Instance.SpawnExplosion(this.transform.position, GroundPower, AirPower, Radius);
    }

    public override void ClearObject() {
		UnitySingleton<WeaponController>.Instance.PutProjectileInPool(this.WeaponID, this.gameObject);
        base.ClearObject();
    }
    
    /// <summary>
    /// True only when the object exists (Unity's null check also treats destroyed objects as
    /// missing) and its MovingEnemyObject is not dead; the component is assumed present.
    /// </summary>
    protected bool CheckTargetAlive(GameObject enemy) {
        if (enemy) {
            MovingEnemyObject enemyObject = enemy.GetComponent<MovingEnemyObject>();
            if (!enemyObject.IsDead) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Each line's child object and LineRenderer are created only on first use and reused
    /// afterwards; every call just moves both to the start position.
    /// </summary>
    protected void CreateConeLines(Vector3 startPosition) {
        // line one
        if (this.lineOneGO == null) {
            this.lineOneGO = new GameObject("LineOne");
            this.lineOneGO.transform.parent = this.gameObject.transform;
			this.lineOne = this.lineOneGO.AddComponent<LineRenderer>();
			this.lineOne.material = this.lineParameters.lineMaterial;
			this.lineOne.SetColors(this.lineParameters.lineLargeColor, this.lineParameters.lineLargeColor);
			this.lineOne.SetWidth(this.lineParameters.lineLargeWidth, this.lineParameters.lineLargeWidth);
            this.lineOne.sortingOrder = 10;
        }

        this.lineOneGO.transform.position = startPosition;

        // line two
        if (this.lineTwoGO == null) {
            this.lineTwoGO = new GameObject("LineTwo");
            this.lineTwoGO.transform.parent = this.gameObject.transform;
			this.lineTwo = this.lineTwoGO.AddComponent<LineRenderer>();
			this.lineTwo.material = this.lineParameters.lineMaterial;
			this.lineTwo.SetColors(this.lineParameters.lineLargeColor, this.lineParameters.lineLargeColor);
			this.lineTwo.SetWidth(this.lineParameters.lineLargeWidth, this.lineParameters.lineLargeWidth);
            this.lineTwo.sortingOrder = 10;
		}

		this.lineTwoGO.transform.position = startPosition;
    }
    
    protected void UpdateLines(Vector3 startPosition, float openAngle) {
	    if (!this.targetEnemy) {
            this.SetLinesPositionsWithOpenAngle(startPosition, openAngle, 1.0f);
            return;
	    }

	    // The cone closes linearly: with a duration of 1 and 0.4 left, each line sits at 0.4 times
	    // the open angle; the timer is clamped at zero so the target branch then takes over.
	    if (this.enemyDetectedAnimTimer > 0.0f) {
            // do detected anim
            this.SetLinesPositionsWithOpenAngle(startPosition, openAngle, this.enemyDetectedAnimTimer / this.enemyDetectionAnimDuration);
            this.enemyDetectedAnimTimer -= Time.deltaTime;
            this.enemyDetectedAnimTimer = Mathf.Max(this.enemyDetectedAnimTimer, 0.0f);
        }
        else {
            this.SetLinesPositions(startPosition, this.targetEnemy.transform.position, this.targetEnemy.transform.position);
        }
    }

    /// <summary>
    /// Rotates the flight direction about the z axis by minus and plus openAngle × t to get the two
    /// line directions.
    /// </summary>
    private void SetLinesPositionsWithOpenAngle(Vector3 startPosition, float openAngle, float t) {
        // normals of lines
        Vector3 normalOne = Vector3.Normalize(Quaternion.AngleAxis(-openAngle  * t, Vector3.forward) * this.direction);
        Vector3 normalTwo = Vector3.Normalize(Quaternion.AngleAxis(openAngle * t, Vector3.forward) * this.direction);

        // prevent lines from jumping around (find new vector, since AngleSigned will be unstable)
        if (this.lastDirOne != Vector3.zero && GameUtils.AngleDir(normalOne, this.lastDirOne) < 0) {
            normalOne = this.lastDirOne;
        } 
        this.lastDirOne = normalOne;
        if (this.lastDirTwo != Vector3.zero && GameUtils.AngleDir(normalTwo, this.lastDirTwo) > 0) {
            normalTwo = this.lastDirTwo;
        } 
        this.lastDirTwo = normalTwo;

        // get line endpoints based on normal
        Vector3 lineOneEndPos = GameUtils.FindBorderPosition(startPosition, normalOne);
        Vector3 lineTwoEndPos = GameUtils.FindBorderPosition(startPosition, normalTwo);

        this.SetLinesPositions(startPosition, lineOneEndPos, lineTwoEndPos);

    }
    /// <summary>
    /// Writes straight to both renderers, so CreateConeLines must have run first.
    /// </summary>
    private void SetLinesPositions(Vector3 startPosition, Vector3 lineOneEndPos, Vector3 lineTwoEndPos) {
        this.lineOne.SetPosition(0, startPosition);
        this.lineOne.SetPosition(1, lineOneEndPos);
        this.lineTwo.SetPosition(0, startPosition);
        this.lineTwo.SetPosition(1, lineTwoEndPos);
    }
}
