using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using static GameUtils;

public class PackController : UnitySingleton<PackController> {
	
	private static PackSaveData packSave = null;
	
	public bool isSceneSetup = false;
	
	public PackSaveData PackSave {
		get { return packSave; }
	}
	
	#region Saved data
	
	public void SavePackData(DataController.SAVEPRIORITY priority) {
		UnitySingleton<DataController>.Instance.SavePackData(priority);
	}
	
	public void LoadPackData(PackSaveData remoteData) {
		if (remoteData == null) {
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
		get { return null; } // TODO(issue 3)
	}
	
	public Sprite GetWeaponPackImage(BaseID weaponID) {
		return null; // TODO(issue 3)
	}
	
	public float GetWeaponPackPrice(BaseID weaponID) {
		return 0.0f; // TODO(issue 3)
	}
	
	public void WeaponPackBuyButtonClicked(BaseID weaponID) {
		// TODO(issue 3)
	}
	
	public void SupportPackBuyButtonClicked() {
		// TODO(issue 3)
	}
	
	public void RefreshWeaponPacksInteractibility() {
		// TODO(issue 3)
	}
	
	#endregion
	
	[Serializable]
	public class PackSaveData {
		public int packsOpened;
		// when each running booster pack ends (UTC)
		public Dictionary<BoosterController.EBoosterPackType, DateTime> boosterEndTimes = new Dictionary<BoosterController.EBoosterPackType, DateTime>();
		
		public PackSaveData() {
		}
		
		public PackSaveData(PackSaveData other) {
			this.packsOpened = other.packsOpened;
			this.boosterEndTimes = new Dictionary<BoosterController.EBoosterPackType, DateTime>(other.boosterEndTimes);
		}
	}
}
