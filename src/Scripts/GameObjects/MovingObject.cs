using UnityEngine;
using System.Collections.Generic;

public class MovingObject : MonoBehaviour {

    protected bool initialized = false;
    protected Vector3 startPosition;
    protected Vector3 targetPosition;
    protected Vector3 direction;
    protected float speed;
    protected SpriteRenderer spriteRenderer;
    protected int currentTrailCount;
    protected Queue<GameObject> activeWeaponTrails = new Queue<GameObject>();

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
        this.initialized = true; // TODO(issue 4)
    }

    public virtual void Update() {
        // TODO(issue 4)
    }

    public virtual void FixedUpdate() {
        // TODO(issue 4)
    }

    protected virtual void MoveObject() {
        // TODO(issue 4)
    }

    protected virtual void RotateObject() {
        // TODO(issue 4)
    }

    protected void CheckOutside() {
        // TODO(issue 4)
    }

    protected void UpdateTrails(int trailCount, ref Queue<GameObject> activeTrails, ref Queue<GameObject> inactiveTrails) {
        // TODO(issue 4)
    }

    public virtual void OnTriggerEnter2D(Collider2D coll) {
    }

    public virtual void ClearObject() {
        this.initialized = false; // TODO(issue 4)
    }
}
