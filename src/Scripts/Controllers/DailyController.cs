/*
 * Tracks the daily challenge: the UTC day it was last won and how many times it has been won. That
 * state comes from remote data or a local file, and a FileLoadException resets it. CompleteDaily
 * stamps today and saves at once with INSTANT priority, and IsDailyComplete compares that stamp
 * with today's UTC date.
 */
using UnityEngine;
using System;
using System.IO;
using static GameUtils;

public class DailyController : UnitySingleton<DailyController> {
	
	private static DailyData dynamicData = null;
	
	public DailyData DynamicData {
		get { return dynamicData; }
	}
	
	public void SaveDailyData(DataController.SAVEPRIORITY priority) {
		UnitySingleton<DataController>.Instance.SaveDailyData(priority);
	}
	
	public void LoadDailyData(DailyData remoteData) {
		if (remoteData == null) {
			Exception loadException = JsonUtils<DailyData>.Load("daily1_30.json", out dynamicData, ELoadType.DynamicData);
			if (loadException != null && loadException.GetType() == typeof(FileLoadException)) {
				ResetDailyData();
			}
		} else {
			dynamicData = remoteData;
		}
	}
	
	public void ResetDailyData() {
		dynamicData = new DailyData();
		SaveDailyData(DataController.SAVEPRIORITY.QUEUE);
	}
	
	/// <summary>
	/// Whether today's daily challenge has been won.
	/// </summary>
	public bool IsDailyComplete() {
		// Before any win, lastCompletedDay is DateTime.MinValue, which never equals today. A null
		// state also reads as not complete.
		return dynamicData != null && dynamicData.lastCompletedDay == DateTime.UtcNow.Date;
	}
	
	public void CompleteDaily() {
		dynamicData.lastCompletedDay = DateTime.UtcNow.Date;
		dynamicData.completedAmount++;
		SaveDailyData(DataController.SAVEPRIORITY.INSTANT);
	}
	
	[Serializable]
	public class DailyData {
		public DateTime lastCompletedDay = DateTime.MinValue;
		public int completedAmount;
		
		public DailyData() {
		}
		
		public DailyData(DailyData other) {
			this.lastCompletedDay = other.lastCompletedDay;
			this.completedAmount = other.completedAmount;
		}
	}
}
