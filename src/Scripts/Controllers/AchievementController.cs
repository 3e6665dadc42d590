/*
 * Keeps the player's achievement progress in a static list, so it outlives scene changes, and
 * pairs each entry with its AchievementData asset by achievementID. Progress comes either from a
 * remote list or from a local JSON file. When that file fails with a FileLoadException, a fresh
 * list is built from the assets instead. UpdateAchievementProgression raises matching entries and
 * marks them completed and new, and UpdateAchievementUI fills the profile list and clears those
 * new marks. Each change is queued for saving through DataController.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;
using static GameUtils;

public class AchievementController : UnitySingleton<AchievementController> {
	
	/// <summary>
	/// Static, so every instance and every scene shares the one list; it stays null until
	/// LoadAchievements or ResetAchievements runs.
	/// </summary>
	private static List<Achievement> achievements = null;
	
	private AchievementData[] achievementsData;
	
	public List<Achievement> Achievements {
		get { return achievements; }
	}
	
	public AchievementData[] AchievementsData {
		get {
			if (this.achievementsData == null) {
				// Loaded once per instance on first use, from every AchievementData asset in a
				// Resources folder named Achievements.
				this.achievementsData = Resources.LoadAll<AchievementData>("Achievements");
			}
			return this.achievementsData;
		}
	}
	
	public void SaveAchievements(DataController.SAVEPRIORITY priority) {
		UnitySingleton<DataController>.Instance.SaveAchievementData(priority);
	}
	
	public void LoadAchievements(List<Achievement> remoteAchievements) {
		if (remoteAchievements == null) {
			Exception loadException = JsonUtils<List<Achievement>>.Load("achievements1_21.json", out achievements, ELoadType.DynamicData);
			// GetType() is compared exactly, so only a FileLoadException itself starts the list
			// over; a subclass or any other error does not.
			if (loadException != null && loadException.GetType() == typeof(FileLoadException)) {
				ResetAchievements();
			}
		} else {
			achievements = remoteAchievements;
		}
	}
	
	public void ResetAchievements() {
		achievements = new List<Achievement>();
		foreach (AchievementData achievementData in AchievementsData) {
			// One entry per asset, with zero progress, not completed and not new.
			achievements.Add(new Achievement(achievementData.achievementID));
		}
		SaveAchievements(DataController.SAVEPRIORITY.QUEUE);
	}
	
	public AchievementData GetAchievementData(int achievementID) {
		// Linear search over the assets; it returns null when no asset has that ID, and
		// UpdateAchievementProgression skips such entries.
		return Array.Find(AchievementsData, achievementData => achievementData.achievementID == achievementID);
	}
	
	public void UpdateAchievementProgression(AchievementData.EAchievementType type, int amount, AchievementData.EAchievementOverride overrideType) {
		foreach (Achievement achievement in achievements) {
			AchievementData achievementData = GetAchievementData(achievement.achievementID);
			// Completed entries are skipped, so isNew is set once per achievement and later
			// progress never sets it again.
			if (achievementData == null || achievementData.achievementType != type || achievement.completed) {
				continue;
			}
			
			// Only Progress adds the amount; any other override type leaves progress as it is,
			// though the goal check below still runs.
			switch (overrideType) {
				case AchievementData.EAchievementOverride.Progress:
					achievement.progress += amount;
					break;
			}
			
			// E.g. progress 8 plus an amount of 5 against a goal of 10 gives 13, which is clamped
			// to 10 and marked completed and new.
			if (achievement.progress >= achievementData.goal) {
				achievement.progress = achievementData.goal;
				achievement.completed = true;
				achievement.isNew = true;
			}
		}
		// One save after the loop, whether or not any entry changed.
		SaveAchievements(DataController.SAVEPRIORITY.QUEUE);
	}
	
	/// <summary>
	/// Newly completed achievements that the player has not seen yet.
	/// </summary>
	public int GetNewAchievementAmount() {
		return achievements.FindAll(achievement => achievement.isNew).Count;
	}
	
	/// <summary>
	/// Lists the achievements with their progress in the profile tab's AchievementList; once shown, none counts as new.
	/// </summary>
	public void UpdateAchievementUI() {
		Transform achievementList = GameObject.Find("AchievementList").transform;
		for (int i = 0; i < achievements.Count; i++) {
			// Rows are reused by index, and a new one is instantiated only when the list runs out,
			// so the list grows to the achievement count; extra existing rows are left as they
			// are.
			if (i == achievementList.childCount) {
				Instantiate(Resources.Load("AchievementItem"), Vector3.zero, Quaternion.identity, achievementList);
			}
			GameObject achievementItem = achievementList.GetChild(i).gameObject;
			AchievementData achievementData = GetAchievementData(achievements[i].achievementID);
			
			achievementItem.GetComponent<LocalizedText>().LocalizedTextID = achievementData.nameID;
			GameUtils.GetChildGameObject(achievementItem, "TextProgress").GetComponent<Text>().text = achievements[i].progress + "/" + achievementData.goal;
			// The float cast keeps the division from truncating: progress 3 of a goal of 10 shows
			// "3/10" and a slider at 0.3.
			GameUtils.GetChildGameObject(achievementItem, "SliderProgress").GetComponent<Slider>().value = (float)achievements[i].progress / achievementData.goal;
			GameUtils.GetChildGameObject(achievementItem, "Completed").SetActive(achievements[i].completed);
			
			achievements[i].isNew = false;
		}
		SaveAchievements(DataController.SAVEPRIORITY.QUEUE);
	}
	
	[Serializable]
	public class Achievement {
		public int achievementID;
		public int progress;
		public bool completed;
		public bool isNew;
		
		public Achievement() {
		}
		
		public Achievement(int achievementID) {
			this.achievementID = achievementID;
		}
	}
}
