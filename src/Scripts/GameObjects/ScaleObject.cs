/*
 * Adjusts an object's position and scale to the playfield once PlayfieldController is initialized,
 * trying in Awake and then every Update until each has been applied once.
 */
using UnityEngine;

public class ScaleObject : MonoBehaviour {

    [SerializeField] private bool scalePosition = true;
    [SerializeField] private bool scaleSize = true;
    [SerializeField] private bool inverseSize = false;

    private bool positioned = false;
    private bool scaled = false;

    /// <summary>
    /// True only after both steps have run.
    /// </summary>
    public bool IsScaled {
        get {
            return this.positioned && this.scaled;
        }
    }

    public void Awake() {
        this.ApplyScale();
    }
    
    private void Update() {
        if (!this.positioned) {
            this.ApplyPosition();
        }
        if (!this.scaled) {
            this.ApplyScale();
        }
    }

    private void ApplyPosition() {
        if (UnitySingleton<PlayfieldController>.Instance.Initialized) {
            if (this.scalePosition) {
                this.gameObject.transform.position =  UnitySingleton<PlayfieldController>.Instance.AdjustScalePosition(this.gameObject.transform.position);
            } 
            // Marked done even when position scaling is off, so IsScaled can become true.
            this.positioned = true;
        }
    }

    /// <summary>
    /// Applies either the normal or the inverse size adjustment, never both, and only once.
    /// </summary>
    private void ApplyScale() {
        if (UnitySingleton<PlayfieldController>.Instance.Initialized) {
            if (this.scaleSize && !this.inverseSize) {
                this.gameObject.transform.localScale = UnitySingleton<PlayfieldController>.Instance.AdjustScaleSize(this.gameObject.transform.localScale);
            }
            if (this.scaleSize && this.inverseSize) {
                this.gameObject.transform.localScale = UnitySingleton<PlayfieldController>.Instance.AdjustScaleSizeInverse(this.gameObject.transform.localScale);
            }
            this.scaled = true;
        }
    }
}
