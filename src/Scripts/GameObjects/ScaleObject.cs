using UnityEngine;

public class ScaleObject : MonoBehaviour {

    [SerializeField] private bool scalePosition = true;
    [SerializeField] private bool scaleSize = true;
    [SerializeField] private bool inverseSize = false;

    private bool positioned = false;
    private bool scaled = false;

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
                Vector3 temp = this.gameObject.transform.position;
                this.gameObject.transform.position =  UnitySingleton<PlayfieldController>.Instance.AdjustScalePosition(temp);
            } 
            this.positioned = true;
        }
    }

    private void ApplyScale() {
        if (UnitySingleton<PlayfieldController>.Instance.Initialized) {
            if (this.scaleSize && !this.inverseSize) {
                Vector3 temp = this.gameObject.transform.localScale;
                this.gameObject.transform.localScale = UnitySingleton<PlayfieldController>.Instance.AdjustScaleSize(temp);
            }
            if (this.scaleSize && this.inverseSize) {
                Vector3 temp = this.gameObject.transform.localScale;
                this.gameObject.transform.localScale = UnitySingleton<PlayfieldController>.Instance.AdjustScaleSizeInverse(temp);
            }
            this.scaled = true;
        }
    }
}
