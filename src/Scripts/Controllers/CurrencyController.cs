/*
 * Holds the player's two currencies, credits and gold, in a static CurrencyData that
 * LoadCurrencies fills from remote data or a local file, or that ResetCurrencies creates. Every
 * change goes through ModifyCreditsAmount or ModifyGoldAmount. Each of these updates the amount,
 * hands saving to DataController at the caller's priority and records a currencyChanged analytics
 * event.
 */
using UnityEngine;
using System;
using System.IO;
using static GameUtils;
using DeltaDNA;

public class CurrencyController : UnitySingleton<CurrencyController> {
	
	private const int STARTING_CREDITS = 500;
	private const int STARTING_GOLD = 20;
	
	/// <summary>
	/// Static, so every instance and property reads the same data. It stays null until
	/// LoadCurrencies or ResetCurrencies runs.
	/// </summary>
	private static CurrencyData currency = null;
	
	public CurrencyData Currency {
		get { return currency; }
	}
	
	public int Credits {
		get { return currency.credits; }
	}
	
	public int Gold {
		get { return currency.gold; }
	}
	
	public void SaveCurrencies(DataController.SAVEPRIORITY priority) {
		UnitySingleton<DataController>.Instance.SaveCurrencyData(priority);
	}
	
	public void LoadCurrencies(CurrencyData remoteData) {
		// Remote data, when given, replaces the local state. Otherwise the local file is read, and
		// only a FileLoadException falls back to the starting amounts.
		if (remoteData == null) {
			Exception loadException = JsonUtils<CurrencyData>.Load("currency1_21.json", out currency, ELoadType.DynamicData);
			if (loadException != null && loadException.GetType() == typeof(FileLoadException)) {
				ResetCurrencies();
			}
		} else {
			currency = remoteData;
		}
	}
	
	public void ResetCurrencies() {
		currency = new CurrencyData();
		currency.credits = STARTING_CREDITS;
		currency.gold = STARTING_GOLD;
		SaveCurrencies(DataController.SAVEPRIORITY.QUEUE);
	}
	
	public bool HasEnoughCurrency(int amount, ECurrencyType currencyType) {
		return GetCurrencyAmount(currencyType) >= amount;
	}
	
	/// <summary>
	/// An unknown currency type counts as 0, so HasEnoughCurrency for it holds only when the amount
	/// is 0 or less. For example, gold 20 against an amount of 25 gives false.
	/// </summary>
	public int GetCurrencyAmount(ECurrencyType currencyType) {
		switch (currencyType) {
			case ECurrencyType.Credit:
				return currency.credits;
			case ECurrencyType.Gold:
				return currency.gold;
			default:
				return 0;
		}
	}
	
	/// <summary>
	/// A negative amount spends. Nothing here keeps the total from going below zero, so BuyPack
	/// checks HasEnoughCurrency first.
	/// </summary>
	public void ModifyCreditsAmount(int amount, CreditsSource source, DataController.SAVEPRIORITY priority) {
		currency.credits += amount;
		SaveCurrencies(priority);
		RecordCurrencyEvent("credits", amount, source.ToString());
	}
	
	public void ModifyGoldAmount(int amount, GoldSource source, DataController.SAVEPRIORITY priority) {
		currency.gold += amount;
		SaveCurrencies(priority);
		RecordCurrencyEvent("gold", amount, source.ToString());
	}
	
	private void RecordCurrencyEvent(string currencyName, int amount, string source) {
		GameEvent gameEvent = new GameEvent("currencyChanged")
			.AddParam("currency", currencyName)
			.AddParam("amount", amount)
			.AddParam("source", source);
		DDNA.Instance.RecordEvent(gameEvent);
	}
	
	[Serializable]
	public class CurrencyData {
		public int credits;
		public int gold;
		
		public CurrencyData() {
		}
		
		public CurrencyData(CurrencyData other) {
			this.credits = other.credits;
			this.gold = other.gold;
		}
	}
}
