/*
 * Turns the radar sweep one full circle every turnDuration seconds while the wave runs. It holds
 * still while WaveController is paused or dependencies are not ready.
 */
using UnityEngine;

public class RadarController : UnitySingleton<RadarController> {
	
	[SerializeField]
	[Tooltip("Seconds the sweep takes to turn once.")]
	private float turnDuration = 5.0f;
	[SerializeField]
	[Tooltip("The sweep: a collider tagged RadarScan, turning around the radar.")]
	private Transform radarScan;
	
	private float angle = 0.0f;
	
	public override bool Update() {
		if (!base.Update() || UnitySingleton<WaveController>.Instance.Paused) {
			return false;
		}
		
		// clockwise
		this.angle = (this.angle - 360.0f * Time.deltaTime / this.turnDuration) % 360.0f;
		this.radarScan.rotation = Quaternion.Euler(0.0f, 0.0f, this.angle);
		return true;
	}
	
	/// <summary>
	/// An enemy the sweep passes shows for half a turn, then fades.
	/// </summary>
	public float GetRevealTimer() {
		return this.turnDuration * 0.5f;
	}
	
	public void PlayDetectedSound() {
		UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.RadarDetected);
	}
	
	public void PlayJammedDetectedSound() {
		UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.RadarJammedDetected);
	}
}
