/*
 * Times a spawn animation: Init starts a countdown of animationTime, Update counts it down only
 * while the wave is not paused, and at zero CleanObject deactivates the object. Without Init the
 * timer stays at zero and the object is never cleaned.
 */
using UnityEngine;

public class SpawnObject : MonoBehaviour {

    // how long the spawn animation plays before the object is cleaned
    [SerializeField] protected float animationTime = 1.0f;

    private float cleanTimer = 0.0f;

    public virtual void Init() {
        this.cleanTimer = this.animationTime;
    }

    public void Update() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;

        if (this.cleanTimer > 0.0f) {
            this.cleanTimer -= Time.deltaTime;
            if (this.cleanTimer <= 0.0f) {
                this.CleanObject();
            }
        }
    }

    public virtual void CleanObject() {
        this.gameObject.SetActive(false);
    }
}
