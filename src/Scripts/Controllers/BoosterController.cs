/*
 * Works out the stat multipliers that timed booster packs and a per-battle boost give. Booster
 * packs are tracked as UTC end times in PackController's saved data, and a pack counts as running
 * while its end time is still ahead. IsStatUpgraded maps a weapon upgrade to the matching pack's
 * multiplier, or to 1. The battle boost is a single stat type, drawn when its loot is collected
 * and held only on this instance.
 */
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
	
	[Header("Booster packs")]
	[SerializeField]
	[Tooltip("How long a booster pack bought runs, in hours.")]
	private float boosterPackDuration = 24.0f;
	[Header("Battle boost")]
	[SerializeField]
	[Tooltip("The multiplier of the stat the match boost loot boosts for the rest of the battle.")]
	private float battleBoostMultiplier = 1.5f;
	
	// the controller is not kept from scene to scene: a battle starts with no boost
	private EBoostType currentBattleBoost = EBoostType.None;
	
	public EBoostType CurrentBattleBoost {
		get { return this.currentBattleBoost; }
	}
	
	public float BattleBoostMultiplier {
		get { return this.battleBoostMultiplier; }
	}
	
	public bool BoosterTypeActive(EBoosterPackType type) {
		DateTime endTime;
		// A pack type with no stored end time counts as not running.
		return UnitySingleton<PackController>.Instance.PackSave.boosterEndTimes.TryGetValue(type, out endTime) && endTime > DateTime.UtcNow;
	}
	
	/// <summary>
	/// The multiplier a running booster pack gives the upgrade's stat; 1 when none does.
	/// </summary>
	public float IsStatUpgraded(EWeaponUpgrade upgrade) {
		// Speed, air, ground and explosion radius follow the offensive pack; reload, regeneration,
		// sight radius and health follow the defensive one.
		switch (upgrade) {
			case EWeaponUpgrade.SPEED:
				return GetBoosterMultiplier(EBoosterPackType.Offensive, this.weaponSpeed);
			case EWeaponUpgrade.AIR:
				return GetBoosterMultiplier(EBoosterPackType.Offensive, this.airDamage);
			case EWeaponUpgrade.GROUND:
				return GetBoosterMultiplier(EBoosterPackType.Offensive, this.groundDamage);
			case EWeaponUpgrade.EXPLOSION_RADIUS:
				return GetBoosterMultiplier(EBoosterPackType.Offensive, this.explosionRadius);
			case EWeaponUpgrade.RELOAD:
				// Reload is scaled by the startingAmmo multiplier.
				return GetBoosterMultiplier(EBoosterPackType.Defensive, this.startingAmmo);
			case EWeaponUpgrade.REGEN:
				return GetBoosterMultiplier(EBoosterPackType.Defensive, this.regeneration);
			case EWeaponUpgrade.VISIBILITY_RADIUS:
				return GetBoosterMultiplier(EBoosterPackType.Defensive, this.sightRadius);
			case EWeaponUpgrade.HEALTH:
				return GetBoosterMultiplier(EBoosterPackType.Defensive, this.health);
			default:
				// Any other upgrade gets no booster.
				return 1.0f;
		}
	}
	
	private float GetBoosterMultiplier(EBoosterPackType type, float multiplier) {
		return BoosterTypeActive(type) ? multiplier : 1.0f;
	}
	
	/// <summary>
	/// A booster pack bought runs for its duration, after what is left of the same booster.
	/// </summary>
	public void ActivateBoosterPack(EBoosterPackType type) {
		PackController packController = UnitySingleton<PackController>.Instance;
		// A running pack of the same type is extended from its end: with 5 hours left and a
		// 24-hour duration, it ends 29 hours from now. An expired or missing pack starts now.
		DateTime start = BoosterTypeActive(type) ? packController.PackSave.boosterEndTimes[type] : DateTime.UtcNow;
		packController.PackSave.boosterEndTimes[type] = start.AddHours(this.boosterPackDuration);
		packController.SavePackData(DataController.SAVEPRIORITY.QUEUE);
	}
	
	/// <summary>
	/// The match boost loot boosts one stat of the weapons, drawn at random, for the rest of the battle.
	/// </summary>
	public void AwardBattleBoost(Vector3 position) {
		// Random.Range with ints excludes its maximum, hence the +1: the draw is Damage,
		// ProjectileSpeed or RegenSpeed, never None.
		this.currentBattleBoost = (EBoostType)UnityEngine.Random.Range((int)EBoostType.Damage, (int)EBoostType.RegenSpeed + 1);
		// The key is built from the upper-cased name, e.g. BATTLE_BOOST_PROJECTILESPEED_TEXT.
		string boostText = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString("BATTLE_BOOST_" + this.currentBattleBoost.ToString().ToUpper() + "_TEXT");
		UnitySingleton<WaveController>.Instance.ShowFlyingText(FlyingTextObject.EFlyingTextType.Heal, boostText, position, FlyingTextObject.EFlyingTextDirection.Up);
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
