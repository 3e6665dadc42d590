/*
 * Runs the store's packs, which are loaded from Resources/Packs as PackData assets. When the menu
 * scene loads, SetupScene finds each pack's view by the pack's name, writes its price and wires
 * its button to BuyPack. Buying checks and deducts the pack's currency, then either starts a
 * booster or opens the pack. An opened pack's prize is drawn, given to CardsController or
 * ConsumableController and shown in the OpenPrize scene on top of the menu. The menu UI stays
 * disabled until that scene unloads. The count of opened packs and the booster end times are saved
 * through DataController.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections.Generic;
using static GameUtils;

public class PackController : UnitySingleton<PackController> {
	
	public const string OPEN_PRIZE_SCENE = "OpenPrize";
	
	/// <summary>
	/// Static, so every instance shares it. It is null until LoadPackData or ResetPackData runs,
	/// and OpenPack writes to it.
	/// </summary>
	private static PackSaveData packSave = null;
	
	// Whether the menu's pack views are found and wired.
	public bool isSceneSetup = false;
	
	private PackData[] packs;
	private Dictionary<PackData, Button> storeButtons = new Dictionary<PackData, Button>();
	
	// The last pack opened and what it gave, shown by the OpenPrize scene.
	private PackData openedPack;
	private List<string> prizes = new List<string>();
	
	public PackSaveData PackSave {
		get { return packSave; }
	}
	
	private PackData[] Packs {
		get {
			// Loaded on first use and kept; the order is whatever Resources.LoadAll returns.
			if (this.packs == null) {
				this.packs = Resources.LoadAll<PackData>("Packs");
			}
			return this.packs;
		}
	}
	
	#region Unity messages
	
	public override void Awake() {
		base.Awake();
		// Only the kept singleton subscribes, so a destroyed duplicate handles no scene events.
		if (Instance != this) {
			return;
		}
		
		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.sceneUnloaded += OnSceneUnloaded;
	}
	
	public override void OnDestroy() {
		base.OnDestroy();
		SceneManager.sceneLoaded -= OnSceneLoaded;
		SceneManager.sceneUnloaded -= OnSceneUnloaded;
	}
	
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		if (scene.name == FlowStateController.MENU_SCENE) {
			SetupScene();
		} else if (scene.name == OPEN_PRIZE_SCENE) {
			ShowPrize();
		}
	}
	
	private void OnSceneUnloaded(Scene scene) {
		if (scene.name == FlowStateController.MENU_SCENE) {
			// storeButtons still holds the unloaded menu's buttons until the next SetupScene
			// clears it.
			this.isSceneSetup = false;
		} else if (scene.name == OPEN_PRIZE_SCENE) {
			// Undoes the EnableMenuUI(false) call made by OpenPack.
			UnitySingleton<MenuUIController>.Instance.EnableMenuUI(true);
		}
	}
	
	#endregion
	
	#region Saved data
	
	public void SavePackData(DataController.SAVEPRIORITY priority) {
		UnitySingleton<DataController>.Instance.SavePackData(priority);
	}
	
	public void LoadPackData(PackSaveData remoteData) {
		if (remoteData == null) {
			// Remote data replaces the local state. Otherwise the local file is read, and only a
			// FileLoadException resets to a fresh PackSaveData.
			Exception loadException = JsonUtils<PackSaveData>.Load("packdata1_21.json", out packSave, ELoadType.DynamicData);
			if (loadException != null && loadException.GetType() == typeof(FileLoadException)) {
				ResetPackData();
			}
		} else {
			packSave = remoteData;
		}
	}
	
	public void ResetPackData() {
		packSave = new PackSaveData();
		SavePackData(DataController.SAVEPRIORITY.QUEUE);
	}
	
	#endregion
	
	#region Packs
	
	public PackData UpgradeSupportPack {
		get { return Array.Find(Packs, pack => pack.packType == PackData.EPackType.Support); }
	}
	
	private PackData GetWeaponPack(BaseID weaponID) {
		// The first weapon upgrade pack for that weapon, or null when Packs has none.
		return Array.Find(Packs, pack => pack.packType == PackData.EPackType.WeaponUpgrade && pack.weaponID == weaponID);
	}
	
	public Sprite GetWeaponPackImage(BaseID weaponID) {
		return GetWeaponPack(weaponID).packImage;
	}
	
	public float GetWeaponPackPrice(BaseID weaponID) {
		return GetWeaponPack(weaponID).packPrice;
	}
	
	public void WeaponPackBuyButtonClicked(BaseID weaponID) {
		BuyPack(GetWeaponPack(weaponID));
	}
	
	public void SupportPackBuyButtonClicked() {
		BuyPack(UpgradeSupportPack);
	}
	
	/// <summary>
	/// The store sells the upgrade pack of the unlocked weapons only.
	/// </summary>
	public void RefreshWeaponPacksInteractibility() {
		foreach (PackData pack in Packs) {
			if (pack.packType == PackData.EPackType.WeaponUpgrade) {
				// Indexes storeButtons, so SetupScene must have run for the current menu. Buttons
				// of other pack types keep their state.
				this.storeButtons[pack].interactable = UnitySingleton<WeaponController>.Instance.IsWeaponUnlocked(pack.weaponID);
			}
		}
	}
	
	/// <summary>
	/// Each pack of the store is the object of its name, with its price in TextCost.
	/// </summary>
	private void SetupScene() {
		GameObject menuCanvas = GameObject.Find("MenuUICanvas");
		// The menu scene is new each time it loads, so earlier buttons are dropped and each new
		// button gets one listener.
		this.storeButtons.Clear();
		foreach (PackData pack in Packs) {
			GameObject storePack = GameUtils.GetChildGameObject(menuCanvas, pack.name);
			// The "0" format rounds to a whole number, so 149.6 shows as 150.
			GameUtils.GetChildGameObject(storePack, "TextCost").GetComponent<Text>().text = pack.packPrice.ToString("0");
			
			Button buyButton = storePack.GetComponent<Button>();
			// The lambda captures this iteration's pack, so each button buys its own pack.
			buyButton.onClick.AddListener(() => { BuyPack(pack); });
			this.storeButtons[pack] = buyButton;
		}
		this.isSceneSetup = true;
		
		RefreshWeaponPacksInteractibility();
	}
	
	private void BuyPack(PackData pack) {
		CurrencyController currencyController = UnitySingleton<CurrencyController>.Instance;
		int price = (int)pack.packPrice;
		
		if (!currencyController.HasEnoughCurrency(price, pack.currencyType)) {
			// The popup gets the shortfall: a price of 100 with 30 held shows 70.
			UnitySingleton<MenuUIController>.Instance.ShowNotEnoughCurrencyPopup(price - currencyController.GetCurrencyAmount(pack.currencyType), pack.currencyType);
			return;
		}
		
		if (pack.currencyType == ECurrencyType.Gold) {
			// Spending is a negative change, and the analytics event records the purchase as its
			// source.
			currencyController.ModifyGoldAmount(-price, GoldSource.PackBought, DataController.SAVEPRIORITY.QUEUE);
		} else {
			currencyController.ModifyCreditsAmount(-price, CreditsSource.PackBought, DataController.SAVEPRIORITY.QUEUE);
		}
		
		// A booster pack gives no prize and skips the OpenPrize scene.
		if (pack.packType == PackData.EPackType.Booster) {
			UnitySingleton<BoosterController>.Instance.ActivateBoosterPack(pack.boosterType);
		} else {
			OpenPack(pack);
		}
	}
	
	/// <summary>
	/// Gives the pack's prize: cards of the weapon's upgrades, or consumables of the unlocked kinds, drawn at random; then shows it.
	/// </summary>
	private void OpenPack(PackData pack) {
		this.openedPack = pack;
		this.prizes.Clear();
		
		if (pack.packType == PackData.EPackType.WeaponUpgrade) {
			// One count per weapon upgrade, indexed by the EWeaponUpgrade values below COUNT.
			int[] cards = DrawPrize(pack.prizeAmount, (int)EWeaponUpgrade.COUNT);
			for (int i = 0; i < cards.Length; i++) {
				if (cards[i] > 0) {
					UnitySingleton<CardsController>.Instance.AddWeaponCard(pack.weaponID, (EWeaponUpgrade)i, cards[i]);
					this.prizes.Add(GetWeaponUpgradeLocalizedName(pack.weaponID, (EWeaponUpgrade)i) + " x" + cards[i]);
				}
			}
		} else {
			List<EConsumable> unlocked = UnitySingleton<ConsumableController>.Instance.Consumables.unlocked;
			// The counts line up with the unlocked list's order, so unlocked[i] receives
			// consumables[i].
			int[] consumables = DrawPrize(pack.prizeAmount, unlocked.Count);
			for (int i = 0; i < consumables.Length; i++) {
				if (consumables[i] > 0) {
					UnitySingleton<ConsumableController>.Instance.AddConsumable(unlocked[i], consumables[i]);
					this.prizes.Add(GetConsumableLocalizedName(unlocked[i]) + " x" + consumables[i]);
				}
			}
		}
		
		packSave.packsOpened++;
		SavePackData(DataController.SAVEPRIORITY.QUEUE);
		
		UnitySingleton<MenuUIController>.Instance.EnableMenuUI(false);
		// Loaded additively, so the menu stays beneath it. OnSceneLoaded then calls ShowPrize,
		// which reads the openedPack and prizes set above.
		SceneManager.LoadScene(OPEN_PRIZE_SCENE, LoadSceneMode.Additive);
	}
	
	private int[] DrawPrize(int amount, int kinds) {
		// Each of the amount draws adds one to a random kind, so the counts always sum to amount.
		// For example, 5 draws over 3 kinds may give [2, 0, 3].
		int[] drawn = new int[kinds];
		for (int i = 0; i < amount; i++) {
			drawn[UnityEngine.Random.Range(0, kinds)]++;
		}
		return drawn;
	}
	
	private void ShowPrize() {
		GameObject prizeCanvas = GameObject.Find("OpenPrizeCanvas");
		GameUtils.GetChildGameObject(prizeCanvas, "PackImage").GetComponent<Image>().sprite = this.openedPack.packImage;
		GameUtils.GetChildGameObject(prizeCanvas, "TextPrize").GetComponent<Text>().text = string.Join("\n", this.prizes);
		// Unloading OpenPrize fires OnSceneUnloaded, which turns the menu UI back on.
		GameUtils.GetChildGameObject(prizeCanvas, "CollectButton").GetComponent<Button>().onClick.AddListener(() => { SceneManager.UnloadSceneAsync(OPEN_PRIZE_SCENE); });
	}
	
	#endregion
	
	[Serializable]
	public class PackSaveData {
		public int packsOpened;
		// when each running booster pack ends (UTC)
		public Dictionary<BoosterController.EBoosterPackType, DateTime> boosterEndTimes = new Dictionary<BoosterController.EBoosterPackType, DateTime>();
		
		public PackSaveData() {
		}
		
		/// <summary>
		/// A new dictionary, so the copy's booster end times change apart from other's.
		/// </summary>
		public PackSaveData(PackSaveData other) {
			this.packsOpened = other.packsOpened;
			this.boosterEndTimes = new Dictionary<BoosterController.EBoosterPackType, DateTime>(other.boosterEndTimes);
		}
	}
}
