/*
 * A projectile that weaves along a sine path toward its target, then explodes once and clears
 * after explodeInSeconds. Init picks a random swing count and amplitude and derives the wave rate;
 * Update advances a straight-line point and offsets the sprite sideways from it.
 */
using UnityEngine;

public class RocketObject : MovingWeaponObject {
    
    private int swings;
    [SerializeField] private int maxSwings = 7;
    private float totalDistance;
    private float rotationPerUnit;
    private float amplitude;

    private Vector3 right;
    private Vector3 originalPosition;
    private Vector3 lastPosition;

    public override void Init() {
		base.Init();
		this.hasExploded = false;
        // Integer Random.Range excludes its upper bound, so swings runs from 1 to maxSwings − 1.
        this.swings = UnityEngine.Random.Range( 1, this.maxSwings);
        this.amplitude = UnityEngine.Random.Range(3.0f, 20.0f) * UnitySingleton<PlayfieldController>.Instance.HeightScale;

        this.right = Quaternion.AngleAxis(90.0f, Vector3.forward) * this.direction;
        this.originalPosition = this.startPosition;

        this.totalDistance = Vector3.Magnitude(this.targetPosition - this.startPosition);
        // One sine period per swing: 30 units and 3 swings give a 10-unit wavelength, about 0.63
        // radians per unit, and sin(6π) = 0 puts the end back on the straight line.
        this.rotationPerUnit = (2.0f * Mathf.PI) / (this.totalDistance / this.swings);
	}
    
    public override void Update() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;

        if (!this.initialized) return;
        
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
            // originalPosition is the undeviated point; the visible position adds amplitude × sin
            // of the distance covered along the perpendicular.
            this.originalPosition += this.direction * Time.deltaTime * this.speed;

            float distanceFromStart = Vector3.Magnitude(this.originalPosition - this.startPosition);
            float sinRotation = this.rotationPerUnit * distanceFromStart;
            
            this.lastPosition = this.transform.position;
            this.transform.position = this.originalPosition + this.right * Mathf.Sin(sinRotation) * this.amplitude;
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

    /// <summary>
    /// Faces the motion since the previous frame; Vector3.Angle is unsigned, so the sign comes from
    /// dir.y, and leftward motion flips the sprite.
    /// </summary>
    protected override void RotateObject() {
        if (this.hasExploded) return;

        Vector3 dir = (this.transform.position - this.lastPosition).normalized;
        float zRotation = Vector3.Angle(Vector3.right, dir);
        zRotation = dir.y < 0 ? -zRotation : zRotation;

        if (dir.x < 0) this.spriteRenderer.flipY = true;
        
        this.transform.rotation = Quaternion.Euler(0, 0, zRotation);
    }
}
