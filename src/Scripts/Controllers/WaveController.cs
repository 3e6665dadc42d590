using UnityEngine;
using static GameUtils;

public class WaveController : UnitySingleton<WaveController> {
	
	public bool Paused {
		get { return false; } // TODO(issue 4)
	}
	
	public ChallengeData.EChallengeType CurrentChallengeType {
		get { return ChallengeData.EChallengeType.Operation; } // TODO(issue 4)
	}
	
	public int CurrentWaveIndex {
		get { return 0; } // TODO(issue 4)
	}
	
	public int CurrentLastStandRoundIndex {
		get { return 0; } // TODO(issue 4)
	}
	
	public void FiredWeapon() {
		// TODO(issue 4)
	}
	
	public void CheckIfClearedWaves() {
		// TODO(issue 4)
	}
	
	public void ManageMultipleKills(int killCount, Vector3 position) {
		// TODO(issue 4)
	}
	
	public void RecordCredits(int amount, CreditsSource source) {
		// TODO(issue 4)
	}
	
	public void AddCredits(int amount, Vector3 position, CreditsSource source, FlyingTextObject.EFlyingTextDirection direction) {
		// TODO(issue 4)
	}
	
	public void AddGold(int amount, Vector3 position, GoldSource source, FlyingTextObject.EFlyingTextDirection direction) {
		// TODO(issue 4)
	}
	
	public void PutFlyingTextInPool(GameObject flyingText) {
		// TODO(issue 4)
	}
}
