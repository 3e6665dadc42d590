/*
 * Holds the game's shared colours, enums and static helpers: child lookup, flat vector maths
 * clipped to the playfield, difficulty multipliers, unit classes, and localization keys built from
 * enum names. Nothing here keeps state of its own. The playfield, localization and consumable
 * helpers read the UnitySingleton instances of PlayfieldController, LocalizationManager and
 * ConsumableController.
 */
using UnityEngine;
using System;

public static class GameUtils {
	
	#region Colors
	
	public static readonly Color COLOR_CYAN_CREDITS = new Color(0.0f, 0.9f, 1.0f, 1.0f);
	public static readonly Color COLOR_YELLOW_GOLD = new Color(1.0f, 0.84f, 0.0f, 1.0f);
	public static readonly Color COLOR_GREEN_BOOST = new Color(0.3f, 1.0f, 0.3f, 1.0f);
	public static readonly Color COLOR_RED_SUPPORT = new Color(1.0f, 0.25f, 0.25f, 1.0f);
	public static readonly Color COLOR_STAT_BOOSTED = new Color(0.3f, 1.0f, 0.3f, 1.0f);
	
	#endregion
	
	#region Enums
	
	/// <summary>
	/// COUNT is 6, right after MISSILE through FLAK (0 to 5), so a loop from 0 up to but not
	/// including COUNT visits those six only; CITY and the ids after it sit above COUNT, and NONE
	/// sits below 0.
	/// </summary>
	public enum BaseID {
		NONE = -1,
		MISSILE = 0,
		ARTILLERY = 1,
		LASER = 2,
		RAILGUN = 3,
		ROCKETS = 4,
		FLAK = 5,
		COUNT = 6,
		CITY = 7,
		AMMODEPOT = 8,
		RADARSTATION = 9,
		JAMMER = 10,
		AIRFIELD = 11
	}
	
	public enum EWeaponUpgrade {
		SPEED,
		RELOAD,
		REGEN,
		AIR,
		GROUND,
		EXPLOSION_RADIUS,
		VISIBILITY_RADIUS,
		HEALTH,
		COUNT
	}
	
	/// <summary>
	/// Count and COUNT are the same value, 5, the number of members listed before them.
	/// </summary>
	public enum EConsumable {
		Repair,
		Reload,
		Pulse,
		Slower,
		OhShit,
		Count,
		COUNT = Count
	}
	
	public enum ECurrencyType {
		None,
		Credit,
		Gold
	}
	
	public enum CreditsSource {
		LootReward,
		BoosterLootReward,
		WeaponUnlocked,
		WeaponUpgraded,
		PackBought,
		EnemyKilled,
		MultiKill
	}
	
	public enum GoldSource {
		LootReward,
		PackBought
	}
	
	public enum EGameDifficulty {
		Normal,
		Hard,
		Insane
	}
	
	public enum ELoadType {
		DynamicData
	}
	
	public enum ETimeType {
		Minutes,
		Seconds
	}
	
	public enum EBossSpecial {
		Repair,
		JamRadar,
		Shield
	}
	
	public enum UnitType {
		NONE,
		INFANTRY,
		TANK,
		HELICOPTER,
		JET,
		BALLISTICMISSILE,
		CONVOY,
		TRANSPORT,
		REPAIRTANK,
		ECMPLANE,
		SHIELDTANK
	}
	
	public enum EMovementType {
		Straight,
		StraightToBase,
		FollowPathToBase,
		FollowPathToExit
	}
	
	public enum ETargetBaseType {
		All,
		City
	}
	
	[Serializable]
	public class LineParameters {
		public Material lineMaterial;
		public Color lineLargeColor = Color.white;
		public float lineLargeWidth = 2.0f;
	}
	
	#endregion
	
	#region Game objects
	
	/// <summary>
	/// Finds a game object by name among the given object and its children.
	/// </summary>
	public static GameObject GetChildGameObject(GameObject fromGameObject, string withName, bool includeInactive = true) {
		// GetComponentsInChildren includes fromGameObject itself, so its own name can match; among
		// duplicate names the first in that search order wins, and no match gives null.
		Transform[] transforms = fromGameObject.GetComponentsInChildren<Transform>(includeInactive);
		foreach (Transform transform in transforms) {
			if (transform.gameObject.name == withName) {
				return transform.gameObject;
			}
		}
		return null;
	}
	
	#endregion
	
	#region Maths
	
	/// <summary>
	/// Which side of a the vector b lies: -1 to the right, 1 to the left, 0 on it.
	/// </summary>
	public static float AngleDir(Vector3 a, Vector3 b) {
		// Only x and y count here, giving the z of the cross product: for a = (1, 0) and b = (0,
		// 1) it is 1*1 - 0*0 = 1, so b lies to the left.
		float cross = a.x * b.y - a.y * b.x;
		if (cross > 0.0f) {
			return 1.0f;
		} else if (cross < 0.0f) {
			return -1.0f;
		}
		return 0.0f;
	}
	
	public static float GetSqrDistanceBetweenVectors(Vector3 a, Vector3 b) {
		// The cast to Vector2 drops z, so points at different depths are compared by x and y
		// alone.
		return ((Vector2)(a - b)).sqrMagnitude;
	}
	
	/// <summary>
	/// Where a ray from a point inside the play area leaves it.
	/// </summary>
	public static Vector3 FindBorderPosition(Vector3 startPosition, Vector3 direction) {
		Vector3 bottomLeft = UnitySingleton<PlayfieldController>.Instance.BottomLeft;
		Vector3 topRight = UnitySingleton<PlayfieldController>.Instance.TopRight;
		
		// Each axis gives how many direction-lengths the ray travels before it meets that axis's
		// wall, and the smallest is the first wall hit. For example, with start (0, 0), corners
		// (-10, -5) and (10, 5), and direction (1, 1), x gives 10 and y gives 5, so the result is
		// (5, 5).
		float distance = Mathf.Infinity;
		if (direction.x > 0.0f) {
			distance = Mathf.Min(distance, (topRight.x - startPosition.x) / direction.x);
		} else if (direction.x < 0.0f) {
			distance = Mathf.Min(distance, (bottomLeft.x - startPosition.x) / direction.x);
		}
		if (direction.y > 0.0f) {
			distance = Mathf.Min(distance, (topRight.y - startPosition.y) / direction.y);
		} else if (direction.y < 0.0f) {
			distance = Mathf.Min(distance, (bottomLeft.y - startPosition.y) / direction.y);
		}
		// A zero direction matches no branch, so the distance stays infinite and the start comes
		// back unchanged.
		if (float.IsInfinity(distance)) {
			return startPosition;
		}
		
		// A start already past a wall the ray heads towards gives a negative distance, which is
		// clamped to 0 so the start itself is returned.
		Vector3 borderPosition = startPosition + direction * Mathf.Max(distance, 0.0f);
		borderPosition.z = startPosition.z;
		return borderPosition;
	}
	
	#endregion
	
	#region Difficulty
	
	/// <summary>
	/// Time between two enemy spawns of a wave.
	/// </summary>
	public static float GetTTK(EGameDifficulty difficulty, ChallengeData.EChallengeType challengeType) {
		// Normal gives 3.0, Hard 2.5 and Insane 2.0; LastStand takes off a fifth, so Insane
		// LastStand gives 1.6.
		float ttk = 3.0f;
		switch (difficulty) {
			case EGameDifficulty.Hard:
				ttk = 2.5f;
				break;
			case EGameDifficulty.Insane:
				ttk = 2.0f;
				break;
		}
		if (challengeType == ChallengeData.EChallengeType.LastStand) {
			ttk *= 0.8f;
		}
		return ttk;
	}
	
	/// <summary>
	/// Buildings produce their consumables slower on harder difficulties.
	/// </summary>
	public static float GetConsumableProductionTimeMultiplier(EGameDifficulty difficulty) {
		switch (difficulty) {
			case EGameDifficulty.Hard:
				return 1.25f;
			case EGameDifficulty.Insane:
				return 1.5f;
			default:
				return 1.0f;
		}
	}
	
	/// <summary>
	/// Enemies are tougher on harder difficulties.
	/// </summary>
	public static float GetEnemyHealthMultiplier(EGameDifficulty difficulty) {
		switch (difficulty) {
			case EGameDifficulty.Hard:
				return 1.3f;
			case EGameDifficulty.Insane:
				return 1.6f;
			default:
				return 1.0f;
		}
	}
	
	#endregion
	
	#region Units
	
	public static bool IsBossUnit(UnitType unitType) {
		return unitType == UnitType.REPAIRTANK || unitType == UnitType.ECMPLANE || unitType == UnitType.SHIELDTANK;
	}
	
	public static bool IsSpecialUnit(UnitType unitType) {
		// Every boss unit also counts as special, because this check includes IsBossUnit.
		return unitType == UnitType.CONVOY || unitType == UnitType.TRANSPORT || unitType == UnitType.BALLISTICMISSILE || IsBossUnit(unitType);
	}
	
	#endregion
	
	#region Localization
	
	public static string GetWeaponLocalizedName(BaseID weaponID) {
		// The enum name goes straight into the key, so LASER gives WEAPON_LASER_NAME, and renaming
		// a BaseID member changes the key that is looked up.
		return UnitySingleton<LocalizationManager>.Instance.GetLocalizedString("WEAPON_" + weaponID + "_NAME");
	}
	
	public static string GetWeaponLocalizedDesc(BaseID weaponID) {
		return UnitySingleton<LocalizationManager>.Instance.GetLocalizedString("WEAPON_" + weaponID + "_DESC");
	}
	
	public static string GetWeaponUpgradeLocalizedName(BaseID weaponID, EWeaponUpgrade upgrade) {
		// The laser's speed is the time its beam takes to charge.
		if (weaponID == BaseID.LASER && upgrade == EWeaponUpgrade.SPEED) {
			return UnitySingleton<LocalizationManager>.Instance.GetLocalizedString("UPGRADE_CHARGE_NAME");
		}
		// Other upgrades use their enum name as it is, for example UPGRADE_EXPLOSION_RADIUS_NAME.
		return UnitySingleton<LocalizationManager>.Instance.GetLocalizedString("UPGRADE_" + upgrade + "_NAME");
	}
	
	public static string GetConsumableLocalizedName(EConsumable consumable) {
		// Consumable names are mixed case, so they are upper-cased for the key: Repair gives
		// CONSUMABLE_REPAIR_NAME.
		return UnitySingleton<LocalizationManager>.Instance.GetLocalizedString("CONSUMABLE_" + consumable.ToString().ToUpper() + "_NAME");
	}
	
	public static string GetConsumableLocalizedDesc(EConsumable consumable) {
		return UnitySingleton<LocalizationManager>.Instance.GetLocalizedString("CONSUMABLE_" + consumable.ToString().ToUpper() + "_DESC");
	}
	
	public static string GetConsumableLocalizedStats(EConsumable consumable) {
		// The localized stats text is used as a format string, filled with the value from
		// ConsumableController.GetConsumableStat.
		return string.Format(UnitySingleton<LocalizationManager>.Instance.GetLocalizedString("CONSUMABLE_" + consumable.ToString().ToUpper() + "_STATS"),
		                     UnitySingleton<ConsumableController>.Instance.GetConsumableStat(consumable));
	}
	
	public static Sprite GetConsumableIcon(EConsumable consumable, bool large) {
		// Unlike the text keys, the path keeps the enum's own casing, for example
		// Images/ConsumablePulseIconLarge.
		return (Sprite)Resources.Load("Images/Consumable" + consumable + (large ? "IconLarge" : "Icon"), typeof(Sprite));
	}
	
	#endregion
}
