/*
 * Keeps a sight-radius trigger collider and its visual child in step with the SightRadius value.
 */
using UnityEngine;

public class SightRadiusObject : MonoBehaviour {

    [SerializeField] protected float sightRadius = 1.0f;
    // hacky and temporary
    [SerializeField] private bool isNewSightRadiusSystem = false;

    public float SightRadius {
        get { return this.sightRadius; }
        set {
            this.sightRadius = value;
            this.InitializeSightRadius();
        }
    }

    private void InitializeSightRadius() {
        // hacky and temporary
        if (!this.isNewSightRadiusSystem) {
            // Under the old system a radius of 2 gives a collider radius of 150 and a child scale
            // of 300, the diameter.
            float actualSightRadius = this.sightRadius * 75.0f;
            CircleCollider2D collider = this.GetComponent<CircleCollider2D>();
            collider.radius = actualSightRadius;
            // set scale of sight radius child object
            GameObject sightRadiusObject = GameObject.Find(this.name + "/SightRadius");
            Vector3 scale = sightRadiusObject.transform.localScale;
            scale.x = scale.y = actualSightRadius * 2.0f;
            sightRadiusObject.transform.localScale = scale;
        }
    }
}
