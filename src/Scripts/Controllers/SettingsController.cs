using UnityEngine;
using System;
using System.IO;
using static GameUtils;

public class SettingsController : UnitySingleton<SettingsController> {
	
	private const string SETTINGS_FILE = "settings1_30.json";
	
	private static SettingsData settings = null;
	
	/// <summary>
	/// The player's settings (also the audio volumes and the language), loaded from the settings file on first use.
	/// </summary>
	public SettingsData Settings {
		get {
			if (settings == null) {
				Exception loadException = JsonUtils<SettingsData>.Load(SETTINGS_FILE, out settings, ELoadType.DynamicData);
				if (loadException != null) {
					settings = new SettingsData();
				}
			}
			return settings;
		}
	}
	
	public void SaveSettings() {
		JsonUtils<SettingsData>.Save(SETTINGS_FILE, Settings, false);
	}
	
	public EGraphicSetting GetGraphicSettings() {
		return Settings.graphicSetting;
	}
	
	public void SetGraphicSettings(EGraphicSetting graphicSetting) {
		Settings.graphicSetting = graphicSetting;
		SaveSettings();
	}
	
	public bool GetDragAndRelease() {
		return Settings.dragAndRelease;
	}
	
	public void SetDragAndRelease(bool dragAndRelease) {
		Settings.dragAndRelease = dragAndRelease;
		SaveSettings();
	}
	
	public enum EGraphicSetting {
		Performance,
		Normal,
		Quality
	}
	
	[Serializable]
	public class SettingsData {
		public EGraphicSetting graphicSetting = EGraphicSetting.Normal;
		public bool dragAndRelease = false;
		public float musicVolume = 1.0f;
		public float soundVolume = 1.0f;
		public SystemLanguage language = SystemLanguage.English;
		// signed in to Google Play when the game last ran
		public bool googlePlaySignedIn = false;
	}
}
