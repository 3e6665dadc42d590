/*
 * Tracks the challenges the player can play (operations, last stands and a daily event) and what
 * they have achieved in each. Saved progress lives in three static lists loaded from remote data
 * or local JSON files. Static fields also carry the chosen challenge from the menu into the battle
 * scene and a new-level flag back again. Each time the menu scene loads, its lists are rebuilt
 * from the ChallengeData assets, and a flag set by a first operation win unlocks weapons and
 * consumables. ChallengeWon and LastStandLost record results and save them at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections.Generic;
using static GameUtils;

public class ChallengeController : UnitySingleton<ChallengeController> {
	
	/// <summary>
	/// Static, like the other progress lists and the current challenge, so they survive the scene
	/// change between menu and battle.
	/// </summary>
	private static List<ChallengeJSON> challengesJSON = null;
	private static List<LastStandJSON> lastStandsJSON = null;
	private static List<OperationJSON> operationsJSON = null;
	
	private static ChallengeData.EChallengeType currentChallengeTab = ChallengeData.EChallengeType.Mission;
	private static ChallengeData currentChallenge = null;
	// a won operation reached a new level: the menu shows what it unlocks when it comes back
	private static bool newLevelReached = false;
	
	// the campaign's operations, the last stands and the daily event
	private ChallengeData[] challengesData;
	
	#region Unity messages
	
	public override void Awake() {
		base.Awake();
		// Only the kept instance loads the assets and subscribes to scene loads.
		if (Instance != this) {
			return;
		}
		
		this.challengesData = Resources.LoadAll<ChallengeData>("Challenges");
		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	public override void OnDestroy() {
		base.OnDestroy();
		// Removing a handler that was never added does nothing, so this also runs harmlessly on a
		// duplicate that returned early from Awake.
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}
	
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		if (scene.name != FlowStateController.MENU_SCENE) {
			return;
		}
		
		FillChallengeLists();
		if (newLevelReached) {
			// The flag is cleared before the unlocks run, so they run once per new level.
			newLevelReached = false;
			// The level is the count of operations won: after the first win the index is 2, so the
			// level is 1.
			int level = GetChallengeProgressionIndex() - 1;
			UnitySingleton<WeaponController>.Instance.UnlockStandardWeaponByLevel(level);
			UnitySingleton<WeaponController>.Instance.ShowUnlockAdvancedWeaponByLevel(level);
			UnitySingleton<ConsumableController>.Instance.UnlockConsumableByLevel(level);
		}
	}
	
	#endregion
	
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
			// Only a FileLoadException itself starts the list over; a remote list, when given,
			// replaces the local file entirely.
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
		// Counts the won entries: with 3 operations won, the index is 4.
		return operationsJSON.FindAll(operation => operation.completed).Count + 1;
	}
	
	/// <summary>
	/// The operation whose win completes the sector.
	/// </summary>
	public int ConvertSectorNumberToChallengeNumber(int sectorNumber) {
		// Sector 1 maps to the first operation in asset load order; a sector below 1 or past the
		// last operation throws.
		return GetChallenges(ChallengeData.EChallengeType.Operation)[sectorNumber - 1].challengeID;
	}
	
	private ChallengeData[] GetChallenges(ChallengeData.EChallengeType challengeType) {
		return Array.FindAll(this.challengesData, challengeData => challengeData.challengeType == challengeType);
	}
	
	public ChallengeData GetCurrentChallenge() {
		return currentChallenge;
	}
	
	public ChallengeData GetCurrentChallengeData() {
		return currentChallenge;
	}
	
	public EGameDifficulty GetCurrentChallengeDifficulty() {
		// Normal when no challenge has been started.
		return currentChallenge != null ? currentChallenge.difficulty : EGameDifficulty.Normal;
	}
	
	public ChallengeData.WaveData2 GetCurrentWaveData() {
		// Indexes the current challenge's waves by WaveController's current wave index.
		return currentChallenge.waves[UnitySingleton<WaveController>.Instance.CurrentWaveIndex];
	}
	
	public void StartChallenge(ChallengeData challenge) {
		currentChallenge = challenge;
		UnitySingleton<FlowStateController>.Instance.LoadScene(FlowStateController.BATTLE_SCENE);
	}
	
	public void LastStandButtonClicked(int id) {
		StartChallenge(Array.Find(GetChallenges(ChallengeData.EChallengeType.LastStand), lastStand => lastStand.challengeID == id));
	}
	
	/// <summary>
	/// The menu's lists: the operations reached, the last stands and the daily event.
	/// </summary>
	private void FillChallengeLists() {
		GameObject menuCanvas = GameObject.Find("MenuUICanvas");
		
		GameObject operationList = GetChildGameObject(menuCanvas, "OperationList");
		ChallengeData[] operations = GetChallenges(ChallengeData.EChallengeType.Operation);
		// Only the operations reached are listed: with 2 won the index is 3, so the first three
		// are shown, capped at the number of operations.
		for (int i = 0; i < Mathf.Min(GetChallengeProgressionIndex(), operations.Length); i++) {
			// Declared inside the loop so each button's lambda keeps its own operation; a lambda
			// capturing i would see its final value.
			ChallengeData operation = operations[i];
			AddListItem(operationList, "Operation " + (i + 1), operation, () => { StartChallenge(operation); });
		}
		
		GameObject lastStandList = GetChildGameObject(menuCanvas, "LastStandList");
		ChallengeData[] lastStands = GetChallenges(ChallengeData.EChallengeType.LastStand);
		for (int i = 0; i < lastStands.Length; i++) {
			int lastStandID = lastStands[i].challengeID;
			// A last stand opens an info popup with its ID instead of starting at once.
			AddListItem(lastStandList, "LastStand " + (i + 1), lastStands[i], () => { UnitySingleton<MenuUIController>.Instance.ShowLastStandInfoPopup(true, lastStandID); });
		}
		
		// The first Daily asset is used; this throws if there is none.
		ChallengeData daily = GetChallenges(ChallengeData.EChallengeType.Daily)[0];
		AddListItem(GetChildGameObject(menuCanvas, "EventList"), "Daily", daily, () => { StartChallenge(daily); });
	}
	
	private void AddListItem(GameObject list, string itemName, ChallengeData challenge, UnityAction action) {
		GameObject item = (GameObject)Instantiate(Resources.Load("ChallengeListItem"));
		item.name = itemName;
		// worldPositionStays false keeps the prefab's local layout under the list rather than its
		// world position.
		item.transform.SetParent(list.transform, false);
		item.GetComponentInChildren<LocalizedText>().LocalizedTextID = challenge.nameID;
		item.GetComponent<Button>().onClick.AddListener(action);
	}
	
	#endregion
	
	#region End of a battle
	
	/// <summary>
	/// The challenge's best score; an operation won for the first time reaches a new level, the daily is done for the day.
	/// </summary>
	public void ChallengeWon(int score) {
		// Finds or creates this challenge's record, so each challenge has at most one.
		ChallengeJSON challengeJSON = challengesJSON.Find(challenge => challenge.challengeID == currentChallenge.challengeID);
		if (challengeJSON == null) {
			challengeJSON = new ChallengeJSON();
			challengeJSON.challengeID = currentChallenge.challengeID;
			challengesJSON.Add(challengeJSON);
		}
		challengeJSON.completed = true;
		// Keeps the higher score: a best of 1200 stays after a 900 win.
		challengeJSON.bestScore = Mathf.Max(challengeJSON.bestScore, score);
		UnitySingleton<DataController>.Instance.SaveChallengeData(DataController.SAVEPRIORITY.INSTANT);
		
		switch (currentChallenge.GetChallengeType()) {
			case ChallengeData.EChallengeType.Operation:
				// Only the first win of an operation adds its record and raises the new-level flag
				// that OnSceneLoaded reads; later wins change nothing here.
				if (!operationsJSON.Exists(operation => operation.operationID == currentChallenge.challengeID)) {
					OperationJSON operationJSON = new OperationJSON();
					// The operation record is keyed by the challenge's ID.
					operationJSON.operationID = currentChallenge.challengeID;
					operationJSON.completed = true;
					operationsJSON.Add(operationJSON);
					UnitySingleton<DataController>.Instance.SaveOperationData(DataController.SAVEPRIORITY.INSTANT);
					newLevelReached = true;
				}
				break;
			case ChallengeData.EChallengeType.Daily:
				UnitySingleton<DailyController>.Instance.CompleteDaily();
				break;
		}
	}
	
	/// <summary>
	/// A last stand ends when its bases are gone: its best round is kept, and the score goes to its leaderboard.
	/// </summary>
	public void LastStandLost(int round, int score) {
		LastStandJSON lastStandJSON = lastStandsJSON.Find(lastStand => lastStand.lastStandID == currentChallenge.challengeID);
		if (lastStandJSON == null) {
			lastStandJSON = new LastStandJSON();
			lastStandJSON.lastStandID = currentChallenge.challengeID;
			lastStandsJSON.Add(lastStandJSON);
		}
		// Same max rule as bestScore: the best round only ever rises.
		lastStandJSON.bestRound = Mathf.Max(lastStandJSON.bestRound, round);
		UnitySingleton<DataController>.Instance.SaveLastStandData(DataController.SAVEPRIORITY.INSTANT);
		
		// The score is submitted on every loss under the challenge's nameID, whether or not the
		// round is a best.
		UnitySingleton<LeaderboardController>.Instance.SubmitScore(currentChallenge.nameID, score);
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
