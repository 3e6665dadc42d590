using UnityEngine;
using System.Collections.Generic;
using static GameUtils;
using DeltaDNA;

public class WaveController : UnitySingleton<WaveController> {
	
	[SerializeField]
	[Tooltip("Credits for each kill beyond the first of one explosion.")]
	private int multiKillCredits = 10;
	
	private ChallengeData challenge;
	// the wave being fought, from 0; a last stand's round
	private int waveNumber = 0;
	private bool wavesStarted = false;
	private int clearedWaveEnemies = 0;
	private bool battleOver = false;
	private bool victory = false;
	
	private int score = 0;
	private int shots = 0;
	private Dictionary<CreditsSource, int> credits = new Dictionary<CreditsSource, int>();
	private Dictionary<GoldSource, int> gold = new Dictionary<GoldSource, int>();
	
	private GameObject flyingTextContainer;
	private Queue<GameObject> inactiveFlyingTexts = new Queue<GameObject>();
	
	/// <summary>
	/// The battle is over: everything on the field stops.
	/// </summary>
	public bool Paused {
		get { return this.battleOver; }
	}
	
	public ChallengeData.EChallengeType CurrentChallengeType {
		get { return this.challenge.GetChallengeType(); }
	}
	
	/// <summary>
	/// The wave of the challenge's data being fought; a last stand plays its last one again for every further round.
	/// </summary>
	public int CurrentWaveIndex {
		get { return CurrentChallengeType == ChallengeData.EChallengeType.LastStand ? Mathf.Min(this.waveNumber, this.challenge.waves.Length - 1) : this.waveNumber; }
	}
	
	public int CurrentLastStandRoundIndex {
		get { return this.waveNumber; }
	}
	
	public override void Awake() {
		base.Awake();
		this.challenge = UnitySingleton<ChallengeController>.Instance.GetCurrentChallenge();
		this.flyingTextContainer = new GameObject("FlyingTexts");
	}
	
	public override bool Update() {
		if (!base.Update()) {
			return false;
		}
		
		if (this.battleOver) {
			FinishBattle();
			return false;
		}
		
		if (!this.wavesStarted) {
			// The battle is ready once the weapons can be placed, and the first wave comes once they are.
			WeaponController weaponController = UnitySingleton<WeaponController>.Instance;
			UnitySingleton<FlowStateController>.Instance.LoadingScreen(!weaponController.Initialized);
			if (weaponController.WeaponsPlaced()) {
				this.wavesStarted = true;
				StartWave();
			}
		}
		return true;
	}
	
	#region Waves
	
	private void StartWave() {
		this.clearedWaveEnemies = 0;
		UnitySingleton<EnemyController>.Instance.SetWaveEnemies(UnitySingleton<ChallengeController>.Instance.GetCurrentWaveData());
	}
	
	/// <summary>
	/// A wave's enemy died, escaped or reached a base.
	/// </summary>
	public void WaveEnemyCleared() {
		this.clearedWaveEnemies++;
	}
	
	/// <summary>
	/// The next wave (a last stand's next round) comes once the wave's enemies have all come and gone and no loot is left; the battle is won after the last wave.
	/// </summary>
	public void CheckIfClearedWaves() {
		if (!this.wavesStarted || this.battleOver) {
			return;
		}
		
		EnemyController enemyController = UnitySingleton<EnemyController>.Instance;
		bool cleared;
		if (CurrentChallengeType == ChallengeData.EChallengeType.LastStand) {
			// EnemyController counts a round's spawns down apart from the wave's entries, which HasClearedAllEnemies reads.
			cleared = enemyController.AliveEnemies.Count == 0 && this.clearedWaveEnemies >= UnitySingleton<ChallengeController>.Instance.GetCurrentWaveData().enemyAmount;
		} else {
			cleared = enemyController.HasClearedAllEnemies();
		}
		if (!cleared || !enemyController.HasClearedAllLoot()) {
			return;
		}
		
		this.waveNumber++;
		if (CurrentChallengeType != ChallengeData.EChallengeType.LastStand && this.waveNumber == this.challenge.waves.Length) {
			EndBattle(true);
		} else {
			StartWave();
		}
	}
	
	/// <summary>
	/// Victory after the last wave, defeat when no base is left; the battle ends at the next update.
	/// </summary>
	public void EndBattle(bool victory) {
		this.battleOver = true;
		this.victory = victory;
	}
	
	/// <summary>
	/// The earnings and the progress are kept, and the menu comes back.
	/// </summary>
	private void FinishBattle() {
		UnitySingleton<EnemyController>.Instance.CleanUp();
		
		CurrencyController currencyController = UnitySingleton<CurrencyController>.Instance;
		foreach (KeyValuePair<CreditsSource, int> earned in this.credits) {
			currencyController.ModifyCreditsAmount(earned.Value, earned.Key, DataController.SAVEPRIORITY.QUEUE);
		}
		foreach (KeyValuePair<GoldSource, int> earned in this.gold) {
			currencyController.ModifyGoldAmount(earned.Value, earned.Key, DataController.SAVEPRIORITY.QUEUE);
		}
		
		if (this.victory) {
			UnitySingleton<ChallengeController>.Instance.ChallengeWon(this.score);
		} else if (CurrentChallengeType == ChallengeData.EChallengeType.LastStand) {
			UnitySingleton<ChallengeController>.Instance.LastStandLost(this.waveNumber + 1, this.score);
		}
		
		GameEvent battleEvent = new GameEvent("battleEnded")
			.AddParam("challengeID", this.challenge.challengeID)
			.AddParam("victory", this.victory)
			.AddParam("waveNumber", this.waveNumber)
			.AddParam("score", this.score)
			.AddParam("shots", this.shots);
		DDNA.Instance.RecordEvent(battleEvent);
		
		UnitySingleton<DataController>.Instance.SaveData();
		UnitySingleton<FlowStateController>.Instance.LoadScene(FlowStateController.MENU_SCENE);
	}
	
	#endregion
	
	#region Score and earnings
	
	public void FiredWeapon() {
		this.shots++;
	}
	
	public void EnemyKilled(int score, Vector3 position) {
		this.score += score;
		RecordCredits(score, CreditsSource.EnemyKilled);
		AddCredits(score, position, CreditsSource.EnemyKilled, FlyingTextObject.EFlyingTextDirection.Up);
	}
	
	/// <summary>
	/// Two or more kills by one explosion pay extra.
	/// </summary>
	public void ManageMultipleKills(int killCount, Vector3 position) {
		if (killCount < 2) {
			return;
		}
		int bonus = this.multiKillCredits * (killCount - 1);
		RecordCredits(bonus, CreditsSource.MultiKill);
		AddCredits(bonus, position, CreditsSource.MultiKill, FlyingTextObject.EFlyingTextDirection.Up);
	}
	
	/// <summary>
	/// The credits earned in the battle, by where they come from; they are paid when it ends.
	/// </summary>
	public void RecordCredits(int amount, CreditsSource source) {
		this.credits.TryGetValue(source, out int earned);
		this.credits[source] = earned + amount;
	}
	
	/// <summary>
	/// Shows credits earned where they were earned (RecordCredits keeps them).
	/// </summary>
	public void AddCredits(int amount, Vector3 position, CreditsSource source, FlyingTextObject.EFlyingTextDirection direction) {
		ShowFlyingText(FlyingTextObject.EFlyingTextType.Credits, "+" + amount, position, direction);
	}
	
	public void AddGold(int amount, Vector3 position, GoldSource source, FlyingTextObject.EFlyingTextDirection direction) {
		this.gold.TryGetValue(source, out int earned);
		this.gold[source] = earned + amount;
		ShowFlyingText(FlyingTextObject.EFlyingTextType.Gold, "+" + amount, position, direction);
	}
	
	#endregion
	
	#region Flying texts
	
	public void ShowFlyingText(FlyingTextObject.EFlyingTextType type, string message, Vector3 position, FlyingTextObject.EFlyingTextDirection direction) {
		bool earning = type == FlyingTextObject.EFlyingTextType.Credits || type == FlyingTextObject.EFlyingTextType.Gold;
		
		FlyingTextObject.FlyingTextInfo info = new FlyingTextObject.FlyingTextInfo();
		info.position = position;
		info.type = type;
		info.direction = direction;
		info.behaviour = earning ? FlyingTextObject.EFlyingTextBehaviour.FastAndHold : FlyingTextObject.EFlyingTextBehaviour.Normal;
		info.fontColor = type == FlyingTextObject.EFlyingTextType.Heal ? COLOR_GREEN_BOOST : Color.white;
		info.fontStyle = type == FlyingTextObject.EFlyingTextType.DamageBold ? FontStyle.Bold : FontStyle.Normal;
		GetFlyingTextFromPool().GetComponent<FlyingTextObject>().Init(info, message);
	}
	
	private GameObject GetFlyingTextFromPool() {
		if (this.inactiveFlyingTexts.Count > 0) {
			GameObject flyingText = this.inactiveFlyingTexts.Dequeue();
			flyingText.SetActive(true);
			return flyingText;
		}
		GameObject newFlyingText = (GameObject)Instantiate(Resources.Load("FlyingText"));
		newFlyingText.transform.parent = this.flyingTextContainer.transform;
		return newFlyingText;
	}
	
	public void PutFlyingTextInPool(GameObject flyingText) {
		flyingText.SetActive(false);
		this.inactiveFlyingTexts.Enqueue(flyingText);
	}
	
	#endregion
}
