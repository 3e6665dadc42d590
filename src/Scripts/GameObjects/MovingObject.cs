/*
 * Base for objects that move straight from a start position toward a target. The StartPosition,
 * TargetPosition and SetSpeed setters must be used before Init, which places the object, aims it
 * and marks it initialized. While the battle is not paused, Update moves the object every frame
 * and clears it once it leaves the playfield, and FixedUpdate turns it to face its heading.
 * Subclasses lay a trail of pooled pieces through UpdateTrails, and ClearObject returns them to
 * the pool that the last UpdateTrails call was given.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingObject : MonoBehaviour {

    // seconds between two pieces of a trail
    private const float TRAIL_DELAY = 0.1f;

    [SerializeField] private GameObject trailPrefab;
    /// <summary>
    /// The most trail pieces kept at once; 0 means no trail.
    /// </summary>
    [SerializeField] private int trailCount = 0;

    protected bool initialized = false;
    protected Vector3 startPosition;
    protected Vector3 targetPosition;
    protected Vector3 direction;
    protected float speed;
    protected SpriteRenderer spriteRenderer;
    /// <summary>
    /// Either trailCount or 0 with the Performance graphics setting; subclasses pass it to
    /// UpdateTrails.
    /// </summary>
    protected int currentTrailCount;
    protected Queue<GameObject> activeWeaponTrails = new Queue<GameObject>();

    /// <summary>
    /// The pool given to the last UpdateTrails call. ClearObject uses it only when pieces exist,
    /// and only UpdateTrails lays pieces.
    /// </summary>
    private Queue<GameObject> inactiveTrails;
    private float trailTimer = 0.0f;

    public Vector3 StartPosition {
        set { this.startPosition = value; }
    }

    public Vector3 TargetPosition {
        get { return this.targetPosition; }
        set { this.targetPosition = value; }
    }

    public float SetSpeed {
        set { this.speed = value; }
    }

    public virtual void Init() {
        this.spriteRenderer = this.GetComponent<SpriteRenderer>();
        this.transform.position = this.startPosition;
        // When start and target are equal, Vector3.Normalize returns a zero vector, so the object
        // does not move.
        this.direction = Vector3.Normalize(this.targetPosition - this.startPosition);
        // no trails with the performance graphics
        this.currentTrailCount = UnitySingleton<SettingsController>.Instance.GetGraphicSettings() == SettingsController.EGraphicSetting.Performance ? 0 : this.trailCount;
        this.trailTimer = 0.0f;
        // Set last; until it is set, Update, FixedUpdate and CheckOutside do nothing.
        this.initialized = true;
    }

    public virtual void Update() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;

        if (!this.initialized) return;

        this.MoveObject();
        this.CheckOutside();
    }

    public virtual void FixedUpdate() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;

        if (!this.initialized) return;

        this.RotateObject();
    }

    protected virtual void MoveObject() {
        // Example: speed 5 at deltaTime 0.02 moves the object 0.1 along its direction.
        this.transform.position += this.direction * this.speed * Time.deltaTime;
    }

    protected virtual void RotateObject() {
        // Keeps the z axis forward and points the sprite's up axis along the heading, which turns
        // the sprite in the 2D plane.
        this.transform.rotation = Quaternion.LookRotation(Vector3.forward, this.direction);
    }

    /// <summary>
    /// Leaves the field once off the screen.
    /// </summary>
    protected void CheckOutside() {
        if (!this.initialized) return;

        Vector3 position = this.transform.position;
        Vector3 bottomLeft = UnitySingleton<PlayfieldController>.Instance.BottomLeft;
        Vector3 topRight = UnitySingleton<PlayfieldController>.Instance.TopRight;
        // The bounds are inclusive: an object exactly on an edge stays on the field.
        if (position.x < bottomLeft.x || position.x > topRight.x || position.y < bottomLeft.y || position.y > topRight.y) {
            this.ClearObject();
        }
    }

    /// <summary>
    /// Lays a piece of trail where the object is now and then, keeping the newest trailCount pieces; the others go back to the pool.
    /// </summary>
    protected void UpdateTrails(int trailCount, ref Queue<GameObject> activeTrails, ref Queue<GameObject> inactiveTrails) {
        // Kept so that ClearObject returns pieces to the same pool they were taken from.
        this.inactiveTrails = inactiveTrails;

        // The timer runs down on every call, so a piece is laid about every TRAIL_DELAY seconds.
        // At deltaTime 0.02 that is every fifth frame.
        this.trailTimer -= Time.deltaTime;
        if (this.initialized && trailCount > 0 && this.trailTimer <= 0.0f) {
            this.trailTimer = TRAIL_DELAY;

            GameObject trail;
            if (inactiveTrails.Count > 0) {
                trail = inactiveTrails.Dequeue();
                trail.SetActive(true);
            } else {
                trail = (GameObject)Instantiate(this.trailPrefab);
                // A new piece is parented to the object's parent rather than to the object, so it
                // stays where it was laid instead of following.
                trail.transform.parent = this.transform.parent;
            }
            trail.transform.position = this.transform.position;
            trail.transform.rotation = this.transform.rotation;

            // an enemy's trail shows as much of it as the radar does
            RadarObject radarObject = this.GetComponent<RadarObject>();
            if (radarObject) {
                trail.GetComponent<RadarObject>().Inherit(radarObject);
            }
            activeTrails.Enqueue(trail);
        }

        // Drops the oldest pieces first. With trailCount 3 and a piece every 0.1 seconds, the
        // trail covers about 0.3 seconds of movement. With trailCount 0, every piece goes back to
        // the pool.
        while (activeTrails.Count > trailCount) {
            GameObject trail = activeTrails.Dequeue();
            trail.SetActive(false);
            inactiveTrails.Enqueue(trail);
        }
    }

    public virtual void OnTriggerEnter2D(Collider2D coll) {
    }

    public virtual void ClearObject() {
        // Stops all further movement and trail laying but leaves the GameObject alone.
        // MovingEnemyObject hands the object to EnemyController's pool after this call.
        this.initialized = false;

        while (this.activeWeaponTrails.Count > 0) {
            GameObject trail = this.activeWeaponTrails.Dequeue();
            trail.SetActive(false);
            this.inactiveTrails.Enqueue(trail);
        }
    }
}
