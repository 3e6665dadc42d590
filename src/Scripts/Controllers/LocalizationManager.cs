/*
 * Serves translated texts by id from a tab-separated table in Resources, which is read once on
 * first use and cached. GetLocalizedString picks the column of the language in the settings and
 * falls back to English for a language outside LANGUAGES. It returns the id itself when the table
 * has no such line. Setting CurrentLanguage writes to the settings and saves them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalizationManager : UnitySingleton<LocalizationManager> {
	
	public const string INCOMING_MISSILE_TEXT = "INCOMING_MISSILE_TEXT";
	public const string ALERT_REPAIR_TEXT = "ALERT_REPAIR_TEXT";
	public const string ALERT_ECM_TEXT = "ALERT_ECM_TEXT";
	public const string ALERT_SHIELD_TEXT = "ALERT_SHIELD_TEXT";
	public const string WEAPON_POSITION_NAME = "WEAPON_POSITION_NAME";
	public const string GOOGLE_LOGIN_TEXT = "GOOGLE_LOGIN_TEXT";
	public const string GOOGLE_LOGOUT_TEXT = "GOOGLE_LOGOUT_TEXT";
	public const string LASTSTAND_POPUP_GP_DESC = "LASTSTAND_POPUP_GP_DESC";
	public const string CARDS_TEXT = "CARDS_TEXT";
	public const string UNLOCK_LVL_TEXT = "UNLOCK_LVL_TEXT";
	public const string LEVEL_TEXT = "LEVEL_TEXT";
	public const string WEAPON_UNLOCKED_TEXT = "WEAPON_UNLOCKED_TEXT";
	public const string CONSUMABLE_UNLOCKED_TEXT = "CONSUMABLE_UNLOCKED_TEXT";
	
	/// <summary>
	/// The order here is the column order of the table after the id.
	/// </summary>
	private static readonly SystemLanguage[] LANGUAGES = { SystemLanguage.English, SystemLanguage.French, SystemLanguage.German };
	
	// Localized strings by id, one per language in the order of LANGUAGES.
	private Dictionary<string, string[]> localizedStrings;
	
	public SystemLanguage CurrentLanguage {
		get { return UnitySingleton<SettingsController>.Instance.Settings.language; }
		set {
			UnitySingleton<SettingsController>.Instance.Settings.language = value;
			// every LocalizedText shows the new language from its next update
			UnitySingleton<SettingsController>.Instance.SaveSettings();
		}
	}
	
	public bool HasLocalizedString(string id) {
		return LoadLocalizedStrings().ContainsKey(id);
	}
	
	public string GetLocalizedString(string id) {
		string[] localized;
		if (!LoadLocalizedStrings().TryGetValue(id, out localized)) {
			Debug.LogWarning("LocalizationManager: no text for " + id);
			return id;
		}
		// IndexOf gives -1 for a language not listed, such as Spanish, and Math.Max turns that
		// into 0, which is English.
		int languageIndex = Math.Max(Array.IndexOf(LANGUAGES, CurrentLanguage), 0);
		return localized[languageIndex];
	}
	
	/// <summary>
	/// Reads Resources/Localization: a tab-separated table, a line per id, then the texts in English, French and German.
	/// </summary>
	private Dictionary<string, string[]> LoadLocalizedStrings() {
		if (this.localizedStrings == null) {
			this.localizedStrings = new Dictionary<string, string[]>();
			TextAsset table = Resources.Load<TextAsset>("Localization");
			foreach (string line in table.text.Split('\n')) {
				// TrimEnd drops the carriage return of CRLF line ends, so the last column holds no
				// stray \r.
				string[] columns = line.TrimEnd('\r').Split('\t');
				// A line needs the id plus three texts. Shorter lines, blank ones included, and
				// lines starting with # are skipped.
				if (columns.Length < 1 + LANGUAGES.Length || columns[0].StartsWith("#")) {
					continue;
				}
				// A later line with the same id replaces the earlier one.
				this.localizedStrings[columns[0]] = new string[] { columns[1], columns[2], columns[3] };
			}
		}
		return this.localizedStrings;
	}
}
