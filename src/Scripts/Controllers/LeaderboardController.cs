/*
 * Keeps the player's best score per leaderboard id in a static dictionary. The scores come from
 * remote data or a local file and are reset to empty on a FileLoadException. SubmitScore stores a
 * score only when it beats GetHighScore, and then it queues a save.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using static GameUtils;

public class LeaderboardController : UnitySingleton<LeaderboardController> {
	
	private static LeaderboardData leaderboards = null;
	
	public LeaderboardData Leaderboards {
		get { return leaderboards; }
	}
	
	public void SaveLeaderboardData(DataController.SAVEPRIORITY priority) {
		UnitySingleton<DataController>.Instance.SaveLeaderboardData(priority);
	}
	
	public void LoadLeaderboardData(LeaderboardData remoteData) {
		if (remoteData == null) {
			Exception loadException = JsonUtils<LeaderboardData>.Load("leaderboards1_21.json", out leaderboards, ELoadType.DynamicData);
			if (loadException != null && loadException.GetType() == typeof(FileLoadException)) {
				ResetLeaderboardController();
			}
		} else {
			leaderboards = remoteData;
		}
	}
	
	public void ResetLeaderboardController() {
		leaderboards = new LeaderboardData();
		SaveLeaderboardData(DataController.SAVEPRIORITY.QUEUE);
	}
	
	public int GetHighScore(string leaderboardID) {
		int score;
		// An id with no entry reads as 0.
		return leaderboards.highScores.TryGetValue(leaderboardID, out score) ? score : 0;
	}
	
	/// <summary>
	/// Keeps the score when it beats the best one of that leaderboard.
	/// </summary>
	public bool SubmitScore(string leaderboardID, int score) {
		// Only a strictly higher score is kept: with 1200 stored, 1200 returns false and 1201
		// replaces it. A score of 0 or less on a new id is never stored.
		if (score <= GetHighScore(leaderboardID)) {
			return false;
		}
		leaderboards.highScores[leaderboardID] = score;
		SaveLeaderboardData(DataController.SAVEPRIORITY.QUEUE);
		return true;
	}
	
	[Serializable]
	public class LeaderboardData {
		public Dictionary<string, int> highScores = new Dictionary<string, int>();
		
		public LeaderboardData() {
		}
		
		public LeaderboardData(LeaderboardData other) {
			// A new dictionary, so changes to the copy leave other's scores as they are.
			this.highScores = new Dictionary<string, int>(other.highScores);
		}
	}
}
