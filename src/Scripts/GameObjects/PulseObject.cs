using UnityEngine;

/// <summary>
/// The pulse consumable: a collider tagged Pulse that spreads from the radar over the field; the enemies it reaches show.
/// </summary>
public class PulseObject : MonoBehaviour {

    [SerializeField] private float expandDuration = 2.0f;
    // reaches the corners of the field from its centre
    [SerializeField] private float maxRadius = 1120.0f;

    private float timer = 0.0f;

    public void Update() {
        if (UnitySingleton<WaveController>.Instance.Paused) return;

        this.timer += Time.deltaTime;
        float radius = this.maxRadius * Mathf.Min(this.timer / this.expandDuration, 1.0f);
        this.transform.localScale = new Vector3(radius, radius, 1.0f);
        if (this.timer >= this.expandDuration) {
            Destroy(this.gameObject);
        }
    }
}
