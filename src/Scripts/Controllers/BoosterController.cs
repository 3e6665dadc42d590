using UnityEngine;
using System;
using static GameUtils;

public class BoosterController : UnitySingleton<BoosterController> {
	
	[Header("Offensive booster multipliers")]
	public float groundDamage = 1.25f;
	public float airDamage = 1.25f;
	public float weaponSpeed = 1.25f;
	public float explosionRadius = 1.25f;
	[Header("Defensive booster multipliers")]
	public float health = 1.25f;
	public float regeneration = 1.25f;
	public float startingAmmo = 1.5f;
	public float sightRadius = 1.25f;
	[Header("Credits booster multiplier")]
	public float lootCredits = 1.5f;
	
	public EBoostType CurrentBattleBoost {
		get { return EBoostType.None; } // TODO(issue 5)
	}
	
	public float BattleBoostMultiplier {
		get { return 1.0f; } // TODO(issue 5)
	}
	
	public bool BoosterTypeActive(EBoosterPackType type) {
		return false; // TODO(issue 5)
	}
	
	public float IsStatUpgraded(EWeaponUpgrade upgrade) {
		return 1.0f; // TODO(issue 5)
	}
	
	public void ActivateBoosterPack(EBoosterPackType type) {
		// TODO(issue 5)
	}
	
	public void AwardBattleBoost(Vector3 position) {
		// TODO(issue 5)
	}
	
	public enum EBoostType {
		None,
		Damage,
		ProjectileSpeed,
		RegenSpeed
	}
	
	public enum EBoosterPackType {
		Offensive,
		Defensive,
		Credits
	}
}
