using UnityEngine;

public class RadarController : UnitySingleton<RadarController> {
	
	public float GetRevealTimer() {
		return 0.0f; // TODO(issue 4)
	}
	
	public void PlayDetectedSound() {
		UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.RadarDetected);
	}
	
	public void PlayJammedDetectedSound() {
		UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.RadarJammedDetected);
	}
}
