using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using static GameUtils;

public class ChallengeController : UnitySingleton<ChallengeController> {
	
	private static List<ChallengeJSON> challengesJSON = null;
	private static List<LastStandJSON> lastStandsJSON = null;
	private static List<OperationJSON> operationsJSON = null;
	
	private static ChallengeData.EChallengeType currentChallengeTab = ChallengeData.EChallengeType.Mission;
	private static ChallengeData currentChallenge = null;
	
	#region Saved progress
	
	public List<ChallengeJSON> ChallengesJSON {
		get { return challengesJSON; }
	}
	
	public List<LastStandJSON> LastStandsJSON {
		get { return lastStandsJSON; }
	}
	
	public List<OperationJSON> OperationsJSON {
		get { return operationsJSON; }
	}
	
	public void LoadChallenges(List<ChallengeJSON> remoteChallenges) {
		if (remoteChallenges == null) {
			Exception loadException = JsonUtils<List<ChallengeJSON>>.Load("challenges1_21.json", out challengesJSON, ELoadType.DynamicData);
			if (loadException != null && loadException.GetType() == typeof(FileLoadException)) {
				ResetChallenges();
			}
		} else {
			challengesJSON = remoteChallenges;
		}
	}
	
	public void LoadLastStands(List<LastStandJSON> remoteLastStands) {
		if (remoteLastStands == null) {
			Exception loadException = JsonUtils<List<LastStandJSON>>.Load("laststands1_21_2.json", out lastStandsJSON, ELoadType.DynamicData);
			if (loadException != null && loadException.GetType() == typeof(FileLoadException)) {
				ResetLastStands();
			}
		} else {
			lastStandsJSON = remoteLastStands;
		}
	}
	
	public void LoadOperations(List<OperationJSON> remoteOperations) {
		if (remoteOperations == null) {
			Exception loadException = JsonUtils<List<OperationJSON>>.Load("operations1_29.json", out operationsJSON, ELoadType.DynamicData);
			if (loadException != null && loadException.GetType() == typeof(FileLoadException)) {
				ResetOperations();
			}
		} else {
			operationsJSON = remoteOperations;
		}
	}
	
	public void ResetChallenges() {
		challengesJSON = new List<ChallengeJSON>();
		UnitySingleton<DataController>.Instance.SaveChallengeData(DataController.SAVEPRIORITY.QUEUE);
	}
	
	public void ResetLastStands() {
		lastStandsJSON = new List<LastStandJSON>();
		UnitySingleton<DataController>.Instance.SaveLastStandData(DataController.SAVEPRIORITY.QUEUE);
	}
	
	public void ResetOperations() {
		operationsJSON = new List<OperationJSON>();
		UnitySingleton<DataController>.Instance.SaveOperationData(DataController.SAVEPRIORITY.QUEUE);
	}
	
	#endregion
	
	#region Challenges
	
	public ChallengeData.EChallengeType CurrentChallengeTab {
		get { return currentChallengeTab; }
		set { currentChallengeTab = value; }
	}
	
	/// <summary>
	/// The sector the player has reached: one more than the operations won.
	/// </summary>
	public int GetChallengeProgressionIndex() {
		return operationsJSON.FindAll(operation => operation.completed).Count + 1;
	}
	
	public int ConvertSectorNumberToChallengeNumber(int sectorNumber) {
		return sectorNumber; // TODO(issue 4)
	}
	
	public ChallengeData GetCurrentChallenge() {
		return currentChallenge;
	}
	
	public ChallengeData GetCurrentChallengeData() {
		return currentChallenge;
	}
	
	public EGameDifficulty GetCurrentChallengeDifficulty() {
		return currentChallenge != null ? currentChallenge.difficulty : EGameDifficulty.Normal;
	}
	
	public ChallengeData.WaveData2 GetCurrentWaveData() {
		return null; // TODO(issue 4)
	}
	
	public void LastStandButtonClicked(int id) {
		// TODO(issue 4)
	}
	
	#endregion
	
	[Serializable]
	public class ChallengeJSON {
		public int challengeID;
		public bool completed;
		public int bestScore;
	}
	
	[Serializable]
	public class LastStandJSON {
		public int lastStandID;
		public int bestRound;
	}
	
	[Serializable]
	public class OperationJSON {
		public int operationID;
		public bool completed;
	}
}
