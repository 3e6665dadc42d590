/*
 * Collects the game's saved state from thirteen controller singletons and writes each part that
 * changed to its own JSON file. The Save*Data methods set static dirty flags and raise a shared
 * save priority. Update then calls SaveData when the 60-second timer runs out, when the priority
 * is INSTANT, or when the priority is QUEUE and its 5-second timer runs out. SaveData writes only
 * the dirty parts, clears all the flags, and records played time in LocalInfo. Loading hands each
 * controller either a part of a SaveDataBundle or null. Each part sets a loaded flag, and saving
 * waits until AllLoaded is true.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using Newtonsoft.Json;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

using AchievementData = AchievementController.Achievement;
using AchievementDict = System.Collections.Generic.Dictionary<System.Int32, AchievementController.Achievement>;

using ChallengeData = ChallengeController.ChallengeJSON;
using ChallengeDict = System.Collections.Generic.Dictionary<System.String, ChallengeController.ChallengeJSON>;

using LastStandData = ChallengeController.LastStandJSON;
using LastStandDict = System.Collections.Generic.Dictionary<System.Int32, ChallengeController.LastStandJSON>;

using OperationData = ChallengeController.OperationJSON;
using OperationDict = System.Collections.Generic.Dictionary<System.Int32, ChallengeController.OperationJSON>;

using ConsumableData = ConsumableController.ConsumableData;

using CurrencyData = CurrencyController.CurrencyData;

using CardDict = System.Collections.Generic.Dictionary<GameUtils.BaseID, System.Collections.Generic.Dictionary<GameUtils.EWeaponUpgrade, System.Int32>>;

using UpgradeDict = System.Collections.Generic.Dictionary<GameUtils.BaseID, System.Collections.Generic.Dictionary<GameUtils.EWeaponUpgrade, System.Int32>>;

using AdvertismentDict = System.Collections.Generic.Dictionary<RewardData.ERewardType, System.DateTime>;

using WeaponData = System.Collections.Generic.List<GameUtils.BaseID>;

using PackData = PackController.PackSaveData;

using LeaderboardData = LeaderboardController.LeaderboardData;

using DailyData = DailyController.DailyData;

public class DataController : UnitySingleton<DataController>
{
  /// <summary>
  /// Static dirty flags, one per saved part. A Save*Data method sets one, DataDirty ORs them all,
  /// and SaveData clears every one after its writes.
  /// </summary>
  private static bool achievementDataDirty = false;
  private static bool challengeDataDirty = false;
  private static bool lastStandDataDirty = false;
  private static bool operationDataDirty = false;
  private static bool consumableDataDirty = false;
  private static bool currencyDataDirty = false;
  private static bool cardDataDirty = false;
  private static bool upgradeDataDirty = false;
  private static bool advertismentDataDirty = false;
  private static bool weaponDataDirty = false;
  private static bool packDataDirty = false;
  private static bool leaderboardDirty = false;
  private static bool dailyDirty = false;

  /// <summary>
  /// Played time, last save time and Play Games user id, kept in localInfo and rewritten to its own
  /// file on every SaveData that finds dirty data.
  /// </summary>
  [Serializable]
  private class LocalInfo
  {
    /// <summary>
    /// Starts with zero played time, the current UTC time and an empty id. Setup fills the id in
    /// only when the player is signed in, so otherwise it stays empty.
    /// </summary>
    public LocalInfo()
    {
      totalPlayedTime = TimeSpan.Zero;
      lastSaved = DateTime.UtcNow;
      gpgsUserId = string.Empty;
    }

    public void Setup()
    {
      if (PlayGamesPlatform.Instance.IsAuthenticated())
      {
        gpgsUserId = PlayGamesPlatform.Instance.GetUserId();
      }
    }

    private TimeSpan totalPlayedTime;
    public TimeSpan TotalPlayedTime
    {
      get { return totalPlayedTime; }
      set { totalPlayedTime = value; }
    }

    private DateTime lastSaved;
    public DateTime LastSaved
    {
      get { return lastSaved; }
      set { lastSaved = value; }
    }

    private string gpgsUserId;
    public string GpgsUserId
    {
      get { return gpgsUserId; }
      set { gpgsUserId = value; }
    }
    /// <summary>
    /// D2 pads each number to at least two digits. For example, 1 day, 2 h, 3 m and 4 s gives
    /// "Days: 01 - 02:03:04". Hours stay 0–23 because whole days are split out, but 100 or more
    /// days prints three digits.
    /// </summary>
    public string TotalPlayedTimeString()
    {
      return string.Format("Days: {0:D2} - {1:D2}:{2:D2}:{3:D2}",
                           totalPlayedTime.Days,
                           totalPlayedTime.Hours,
                           totalPlayedTime.Minutes,
                           totalPlayedTime.Seconds);
    }
  }

  /// <summary>
  /// A snapshot of all thirteen saved parts that converts to and from UTF-8 JSON. The fields are
  /// private but marked [JsonProperty], so Json.NET still writes and reads them. The getters give
  /// read-only access from outside.
  /// </summary>
  [Serializable]
  public class SaveDataBundle
  {
    /// <summary>
    /// Json.NET builds a bundle with the public parameterless constructor, which copies the live
    /// controller state. Replace makes values from the JSON overwrite those collections instead of
    /// being appended to them. Any field missing from the JSON keeps the copied live value. With
    /// TypeNameHandling.None, no $type metadata is written or used.
    /// </summary>
    private static readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings
    {
      ObjectCreationHandling = ObjectCreationHandling.Replace,
      TypeNameHandling = TypeNameHandling.None
    };

    [JsonProperty]
    private List<AchievementData> achievement;
    public List<AchievementData> Achievement
    {
      get { return achievement; }
    }

    [JsonProperty]
    private List<ChallengeData> challenge;
    public List<ChallengeData> Challenge
    {
      get { return challenge; }
    }

    [JsonProperty]
    private List<LastStandData> lastStand;
    public List<LastStandData> LastStand
    {
      get { return lastStand; }
    }

    [JsonProperty]
    private List<OperationData> operation;
    public List<OperationData> Operation
    {
      get { return operation; }
    }

    [JsonProperty]
    private ConsumableData consumable;
    public ConsumableData Consumable
    {
      get { return consumable; }
    }

    [JsonProperty]
    private CurrencyData currency;
    public CurrencyData Currency
    {
      get { return currency; }
    }

    [JsonProperty]
    private CardDict card;
    public CardDict Card
    {
      get { return card; }
    }

    [JsonProperty]
    private UpgradeDict upgrade;
    public UpgradeDict Upgrade
    {
      get { return upgrade; }
    }

    [JsonProperty]
    private AdvertismentDict advertisment;
    public AdvertismentDict Advertisment
    {
      get { return advertisment; }
    }

    [JsonProperty]
    private WeaponData weapon;
    public WeaponData Weapon
    {
      get { return weapon; }
    }

    [JsonProperty]
    private PackData pack;
    public PackData Pack
    {
      get { return pack; }
    }

    [JsonProperty]
    private LeaderboardData leaderboard;
    public LeaderboardData Leaderboard
    {
      get { return leaderboard; }
    }

    [JsonProperty]
    private DailyData daily;
    public DailyData Daily
    {
      get { return daily; }
    }

    /// <summary>
    /// Each list and dictionary here is a new container, but its elements are the controllers' own
    /// objects. For card and upgrade, the inner per-weapon dictionaries are shared with the
    /// controllers, so later changes through the controllers can show up in this bundle.
    /// </summary>
    public SaveDataBundle()
    {
      // achievements
      achievement = new List<AchievementData>(UnitySingleton<AchievementController>.Instance.Achievements);

      // challenges
      challenge = new List<ChallengeData>(UnitySingleton<ChallengeController>.Instance.ChallengesJSON);

      // laststands
      lastStand = new List<LastStandData>(UnitySingleton<ChallengeController>.Instance.LastStandsJSON);

      // operations
      operation = new List<OperationData>(UnitySingleton<ChallengeController>.Instance.OperationsJSON);

      // consumables
      consumable = new ConsumableData(UnitySingleton<ConsumableController>.Instance.Consumables);

      // currency
      currency = new CurrencyData(UnitySingleton<CurrencyController>.Instance.Currency);

      // card
      card = new CardDict(UnitySingleton<CardsController>.Instance.WeaponCards);

      // upgrade
      upgrade = new UpgradeDict(UnitySingleton<UpgradeController>.Instance.WeaponUpgrades);

      // advertisment
      advertisment = new AdvertismentDict(UnitySingleton<AdvertismentController>.Instance.WatchedAds);

      // weapon
      weapon = new WeaponData(UnitySingleton<WeaponController>.Instance.UnlockedWeapons);

      // pack
      pack = new PackData(UnitySingleton<PackController>.Instance.PackSave);

      // leaderboard
      leaderboard = new LeaderboardData(UnitySingleton<LeaderboardController>.Instance.Leaderboards);

      //daily
      daily = new DailyData(UnitySingleton<DailyController>.Instance.DynamicData);
    }

    /// <summary>
    /// Returns null for null or empty input, with a warning. It also returns null, after logging
    /// the message, when deserialization throws. OnGameLoaded treats that null as a signal to fall
    /// back to local loading.
    /// </summary>
    public static SaveDataBundle FromByteArray(byte[] array)
    {
      if(array == null || array.Length == 0)
      {
        Debug.LogWarning("Serialization of zero sized array!");
        return null;
      }
      
      using (MemoryStream ms = new MemoryStream(array))
      using (StreamReader reader = new StreamReader(ms, Encoding.UTF8))
      {
        try
        {
          // The bytes are read as UTF-8, matching what ToByteArray produces.
          return JsonConvert.DeserializeObject<SaveDataBundle>(reader.ReadToEnd(), serializerSettings);

        }
        catch (Exception ex) { Debug.LogError("Error when reading stream: " + ex.Message); }

      }
      return null;
    }

    /// <summary>
    /// The inverse of FromByteArray: the bundle is serialized with the same settings and encoded as
    /// UTF-8 bytes.
    /// </summary>
    public static byte[] ToByteArray(SaveDataBundle bundle)
    {
      return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(bundle, serializerSettings));
    }
  }

  /// <summary>
  /// Static loaded flags, one per part. Only the matching Load*Data method sets each one, and
  /// nothing here resets them. Once a flag is true, RequestLocalLoadData skips that part, and once
  /// all are true, RequestLoadData returns at once.
  /// </summary>
  private static bool achievementDataLoaded = false;
  public bool AchievementDataLoaded { get { return achievementDataLoaded; } }

  private static bool challengeDataLoaded = false;
  public bool ChallengeDataLoaded { get { return challengeDataLoaded; } }

  private static bool lastStandDataLoaded = false;
  public bool LastStandDataLoaded { get { return lastStandDataLoaded; } }

  private static bool operationDataLoaded = false;
  public bool OperationDataLoaded { get { return operationDataLoaded; } }

  private static bool consumableDataLoaded = false;
  public bool ConsumableDataLoaded { get { return consumableDataLoaded; } }

  private static bool currencyDataLoaded = false;
  public bool CurrencyDataLoaded { get { return currencyDataLoaded; } }

  private static bool cardDataLoaded = false;
  public bool CardDataLoaded { get { return cardDataLoaded; } }

  private static bool upgradeDataLoaded = false;
  public bool UpgradeDataLoaded { get { return upgradeDataLoaded; } }

  private static bool advertismentDataLoaded = false;
  public bool AdvertismentDataLoaded { get { return advertismentDataLoaded; } }

  private static bool weaponDataLoaded = false;
  public bool WeaponDataLoaded { get { return weaponDataLoaded; } }

  private static bool packDataLoaded = false;
  public bool PackDataLoaded { get { return packDataLoaded; } }

  private static bool leaderboardLoaded = false;
  public bool LeaderboardLoaded { get { return leaderboardLoaded; } }

  private static bool dailyLoaded = false;
  public bool DailyLoaded { get { return dailyLoaded; } }

  /// <summary>
  /// Null until LoadLocalInfo runs. SaveData reads it through UpdateLocalInfo, and RequestLoadData
  /// reloads it when it is still null.
  /// </summary>
  LocalInfo localInfo;

  /// <summary>
  /// Static, so this one-time setup holds across every instance for the whole application run.
  /// </summary>
  private static bool isInitialized = false;
  /// <summary>
  /// Seconds left before a forced save. Update decreases it every frame, and SaveData sets it back
  /// to 60.
  /// </summary>
  private static float maxSaveTimer = 0.0f;
  /// <summary>
  /// Seconds left before a queued save. Update decreases it only while savePriority is QUEUE, and
  /// SaveData sets it back to 5.
  /// </summary>
  private static float maxQueueTimer = 0.0f;
  private const float LOCAL_SAVE_MAX_INTERVAL = 60.0f;
  private const float LOCAL_SAVE_QUEUE_INTERVAL = 5.0f;
  /// <summary>
  /// The whole seconds of realtimeSinceStartup at the last save, used to add only the time since
  /// then to the total played time.
  /// </summary>
  private static int savedPlayedSeconds = 0;

  /// <summary>
  /// The order matters: the Save*Data methods compare priorities with &gt;, which relies on NORMAL
  /// &lt; QUEUE &lt; INSTANT. NORMAL waits for the 60 s timer, QUEUE for the 5 s timer, and INSTANT
  /// saves on the next Update.
  /// </summary>
  public enum SAVEPRIORITY
  {
    NORMAL,
    QUEUE,
    INSTANT
  }

  /// <summary>
  /// The Save*Data methods only raise this, and Update sets it back to NORMAL after each save.
  /// </summary>
  private static SAVEPRIORITY savePriority = SAVEPRIORITY.NORMAL;
  /// <summary>
  /// True only while SaveData runs or until OnGameSaved clears it. Update does not start a QUEUE
  /// save while it is true.
  /// </summary>
  private static bool isSaving = false;

  /// <summary>
  /// The static isInitialized guard makes DontDestroyOnLoad, the timer setup and LoadLocalInfo run
  /// once per application run, even if another instance's Awake runs later.
  /// </summary>
  public override void Awake() //Only called once
  {
    base.Awake();

    // APPLICATION START
    if (isInitialized == false)
    {
      DontDestroyOnLoad(gameObject);

      maxSaveTimer = LOCAL_SAVE_MAX_INTERVAL;
      maxQueueTimer = LOCAL_SAVE_QUEUE_INTERVAL;

      isInitialized = true;

      LoadLocalInfo();
    }
  }

  /**
   * Set which datas needs to be saved 
   */
  public void SaveAchievementData(SAVEPRIORITY priority)
  {
    // Marks the part dirty; every Save*Data method below follows the same pattern. The priority is
    // only ever raised, never lowered. For example, INSTANT followed by NORMAL still saves on the
    // next Update.
    achievementDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveChallengeData(SAVEPRIORITY priority)
  {
    challengeDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveLastStandData(SAVEPRIORITY priority)
  {
    lastStandDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveOperationData(SAVEPRIORITY priority)
  {
    operationDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveConsumableData(SAVEPRIORITY priority)
  {
    consumableDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveCurrencyData(SAVEPRIORITY priority)
  {
    currencyDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveCardData(SAVEPRIORITY priority)
  {
    cardDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveUpgradeData(SAVEPRIORITY priority)
  {
    upgradeDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveAdvertismentData(SAVEPRIORITY priority)
  {
    advertismentDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveWeaponData(SAVEPRIORITY priority)
  {
    weaponDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SavePackData(SAVEPRIORITY priority)
  {
    packDataDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveLeaderboardData(SAVEPRIORITY priority)
  {
    leaderboardDirty = true;

    if(priority > savePriority)
    {
      savePriority = priority;
    }
  }
  public void SaveDailyData(SAVEPRIORITY priority)
  {
    dailyDirty = true;

    if (priority > savePriority)
    {
      savePriority = priority;
    }
  }
  /// <summary>
  /// True when at least one of the thirteen parts has been marked since the last save.
  /// </summary>
  private bool DataDirty()
  {
    return achievementDataDirty ||
        challengeDataDirty ||
        lastStandDataDirty ||
        operationDataDirty ||
        consumableDataDirty ||
        currencyDataDirty ||
        cardDataDirty ||
        upgradeDataDirty ||
        advertismentDataDirty ||
        weaponDataDirty ||
        packDataDirty ||
        leaderboardDirty ||
        dailyDirty;
  }

  /**
   * Local save
   */
  public void SaveData()
  {
    // Both timers are reset before the dirty check. So any call, even one with nothing to save,
    // pushes the next forced save a full 60 s away.
    maxSaveTimer = LOCAL_SAVE_MAX_INTERVAL;
    maxQueueTimer = LOCAL_SAVE_QUEUE_INTERVAL;

    // This return does not change savePriority. When Update is the caller, it sets the priority
    // back to NORMAL afterward.
    if (DataDirty() == false)
    {
      Debug.Log("DataController: SaveData() Nothing new to save! " + DateTime.UtcNow.TimeOfDay.ToString());
      return;
    }

    // Example: realtimeSinceStartup is 130.7, which truncates to 130, and savedPlayedSeconds is
    // 70, so 60 s are added. savedPlayedSeconds moves forward only here, so time from saves
    // skipped for having nothing dirty is still counted on the next real save.
    int playedSeconds = (int)Time.realtimeSinceStartup;
    UpdateLocalInfo(DateTime.UtcNow, localInfo.TotalPlayedTime.Add(new TimeSpan(0, 0, playedSeconds - savedPlayedSeconds)));
    savedPlayedSeconds = playedSeconds;

    isSaving = true;

    Debug.Log("DataController: SaveData() " + savePriority.ToString() + " @ " + DateTime.UtcNow.TimeOfDay.ToString());

    // Each dirty part is written from the live controller, not from a SaveDataBundle, under its
    // own file name.
    if (achievementDataDirty)
      JsonUtils<List<AchievementData>>.Save("achievements1_21.json", UnitySingleton<AchievementController>.Instance.Achievements, false);
    
    if (challengeDataDirty)
      JsonUtils<List<ChallengeData>>.Save("challenges1_21.json", UnitySingleton<ChallengeController>.Instance.ChallengesJSON, false);

    if (lastStandDataDirty)
      JsonUtils<List<LastStandData>>.Save("laststands1_21_2.json", UnitySingleton<ChallengeController>.Instance.LastStandsJSON, false);

    if (operationDataDirty)
      JsonUtils<List<OperationData>>.Save("operations1_29.json", UnitySingleton<ChallengeController>.Instance.OperationsJSON, false);

    if (consumableDataDirty)
      JsonUtils<ConsumableData>.Save("consumables1_21.json", UnitySingleton<ConsumableController>.Instance.Consumables, false);

    if (currencyDataDirty)
      JsonUtils<CurrencyData>.Save("currency1_21.json", UnitySingleton<CurrencyController>.Instance.Currency, false);

    if (cardDataDirty)
      JsonUtils<CardDict>.Save("weaponcards1_21.json", UnitySingleton<CardsController>.Instance.WeaponCards, false);

    if (upgradeDataDirty)
      JsonUtils<UpgradeDict>.Save("weaponupgrades1_21.json", UnitySingleton<UpgradeController>.Instance.WeaponUpgrades, false);

    if (advertismentDataDirty)
      JsonUtils<AdvertismentDict>.Save("watchedads1_21.json", UnitySingleton<AdvertismentController>.Instance.WatchedAds, false);

    if (weaponDataDirty)
      JsonUtils<WeaponData>.Save("weaponcontroller1_21.json", UnitySingleton<WeaponController>.Instance.UnlockedWeapons, false);

    if (packDataDirty)
      JsonUtils<PackData>.Save("packdata1_21.json", UnitySingleton<PackController>.Instance.PackSave, false);

    if (leaderboardDirty)
      JsonUtils<LeaderboardData>.Save("leaderboards1_21.json", UnitySingleton<LeaderboardController>.Instance.Leaderboards, false);
    
    if (dailyDirty)
      JsonUtils<DailyData>.Save("daily1_30.json", UnitySingleton<DailyController>.Instance.DynamicData, false);

    // The flags are cleared only after every write above has run, so the parts are saved before
    // they are marked clean.
    dailyDirty = false;
    leaderboardDirty = false;
    packDataDirty = false;
    weaponDataDirty = false;
    advertismentDataDirty = false;
    upgradeDataDirty = false;
    cardDataDirty = false;
    currencyDataDirty = false;
    consumableDataDirty = false;
    operationDataDirty = false;
    lastStandDataDirty = false;
    challengeDataDirty = false;
    achievementDataDirty = false;

    isSaving = false;
  }

  /// <summary>
  /// Overwrites played time and last save time. The user id is refreshed only while signed in, so a
  /// signed-out save keeps the earlier id. The local info file is written on every call.
  /// </summary>
  private void UpdateLocalInfo(DateTime time, TimeSpan playedTime)
  {
    localInfo.TotalPlayedTime = playedTime;
    localInfo.LastSaved = time;
    if (PlayGamesPlatform.Instance.IsAuthenticated())
    {
      localInfo.GpgsUserId = PlayGamesPlatform.Instance.GetUserId();
    }

    JsonUtils<LocalInfo>.Save("localinfo1_29.json", localInfo, false);
  }

  /// <summary>
  /// Logs the result and clears isSaving, which lets a queued save start again in Update.
  /// </summary>
  void OnGameSaved(bool success)
  {
    Debug.Log("DataController: OnGameSaved() " + success);
    isSaving = false;
  }

  /**
   * Local Load
   */
  private void LoadLocalInfo()
  {
    // Only a FileLoadException replaces localInfo with fresh defaults plus the user id from Setup.
    // On success, or with any other exception, localInfo keeps whatever Load assigned through the
    // out parameter.
    Exception e = JsonUtils<LocalInfo>.Load("localinfo1_29.json", out localInfo, GameUtils.ELoadType.DynamicData);
    if (e != null && e.GetType() == typeof(FileLoadException))
    {
      localInfo = new LocalInfo();
      localInfo.Setup();
    }
  }

  /// <summary>
  /// Passes the data to its controller; the local path passes null. The loaded flag is set only
  /// after that call returns. The other Load*Data methods follow the same pattern.
  /// </summary>
  private void LoadAchievementData(List<AchievementData> remoteData)
  {
    UnitySingleton<AchievementController>.Instance.LoadAchievements(remoteData);

    Debug.Log("DataController: Achievments Loaded");

    achievementDataLoaded = true;
  }

  private void LoadChallengeData(List<ChallengeData> remoteData)
  {
    UnitySingleton<ChallengeController>.Instance.LoadChallenges(remoteData);

    Debug.Log("DataController: Challenge Loaded");

    challengeDataLoaded = true;
  }

  private void LoadLastStandData(List<LastStandData> remoteData)
  {
    UnitySingleton<ChallengeController>.Instance.LoadLastStands(remoteData);

    Debug.Log("DataController: Last Stand Loaded");

    lastStandDataLoaded = true;
  }

  private void LoadOperationData(List<OperationData> remoteData)
  {
    UnitySingleton<ChallengeController>.Instance.LoadOperations(remoteData);

    Debug.Log("DataController: Last Operation Loaded");

    operationDataLoaded = true;
  }

  private void LoadConsumableData(ConsumableData remoteData)
  {
    UnitySingleton<ConsumableController>.Instance.LoadConsumables(remoteData);

    Debug.Log("DataController: Consumable Loaded");

    consumableDataLoaded = true;
  }

  private void LoadCurrencyData(CurrencyData remoteData)
  {
    UnitySingleton<CurrencyController>.Instance.LoadCurrencies(remoteData);

    Debug.Log("DataController: Currency Loaded");

    currencyDataLoaded = true;
  }

  private void LoadCardData(CardDict remoteData)
  {
    UnitySingleton<CardsController>.Instance.LoadWeaponCards(remoteData);

    Debug.Log("DataController: Card Loaded");

    cardDataLoaded = true;
  }

  private void LoadUpgradeData(UpgradeDict remoteData)
  {
    UnitySingleton<UpgradeController>.Instance.LoadWeaponUpgrades(remoteData);

    Debug.Log("DataController: Upgrade Loaded");

    upgradeDataLoaded = true;
  }

  private void LoadAdvertismentData(AdvertismentDict remoteData)
  {
    UnitySingleton<AdvertismentController>.Instance.LoadAdvertismentsWatched(remoteData);

    Debug.Log("DataController: Advertisment Loaded");

    advertismentDataLoaded = true;
  }

  private void LoadWeaponData(WeaponData remoteData)
  {
    UnitySingleton<WeaponController>.Instance.LoadWeaponController(remoteData);

    Debug.Log("DataController: Weapon Loaded");

    weaponDataLoaded = true;
  }

  private void LoadPackData(PackData remoteData)
  {
    UnitySingleton<PackController>.Instance.LoadPackData(remoteData);

    Debug.Log("DataController: Packs Loaded");

    packDataLoaded = true;
  }

  private void LoadLeaderboardData(LeaderboardData remoteData)
  {
    UnitySingleton<LeaderboardController>.Instance.LoadLeaderboardData(remoteData);

    Debug.Log("DataController: Leaderboards Loaded");

    leaderboardLoaded = true;
  }

  private void LoadDailyData(DailyData remoteData)
  {
    UnitySingleton<DailyController>.Instance.LoadDailyData(remoteData);

    Debug.Log("DataController: Daily Loaded");

    dailyLoaded = true;
  }

  /// <summary>
  /// True only when all thirteen parts are loaded. Update and OnApplicationFocus save only after
  /// this, so the files are not written before loading has finished.
  /// </summary>
  public bool AllLoaded
  {
    get
    {
      return achievementDataLoaded &&
              challengeDataLoaded &&
              lastStandDataLoaded &&
              operationDataLoaded &&
              consumableDataLoaded &&
              currencyDataLoaded &&
              cardDataLoaded &&
              upgradeDataLoaded &&
              advertismentDataLoaded &&
              weaponDataLoaded &&
              packDataLoaded &&
              leaderboardLoaded &&
              dailyLoaded;
    }
  }

  /// <summary>
  /// A null bundle, such as one from a failed FromByteArray, falls back to local loading for the
  /// parts not yet loaded.
  /// </summary>
  void OnGameLoaded(SaveDataBundle saveData)
  {
    if (saveData == null)
    {
      RequestLocalLoadData();
      return;
    }

    TransferData(saveData);
  }

  /// <summary>
  /// Every part of the bundle goes to its controller, including fields that were null in the JSON,
  /// and each loaded flag is set along the way.
  /// </summary>
  private void TransferData(SaveDataBundle saveData)
  {
    LoadAchievementData(saveData.Achievement);
    LoadChallengeData(saveData.Challenge);
    LoadLastStandData(saveData.LastStand);
    LoadOperationData(saveData.Operation);
    LoadConsumableData(saveData.Consumable);
    LoadCurrencyData(saveData.Currency);
    LoadCardData(saveData.Card);
    LoadUpgradeData(saveData.Upgrade);
    LoadAdvertismentData(saveData.Advertisment);
    LoadWeaponData(saveData.Weapon);
    LoadPackData(saveData.Pack);
    LoadLeaderboardData(saveData.Leaderboard);
    LoadDailyData(saveData.Daily);
  }
  /// <summary>
  /// Makes sure localInfo exists, then loads locally. It returns early when every part is already
  /// loaded, so repeated calls do not reload anything.
  /// </summary>
  public void RequestLoadData()
  {
    if (AllLoaded == true)
      return;
    
    if (localInfo == null)
    {
      LoadLocalInfo();
    }

    Debug.Log("DataController: RequestLoadData() " + DateTime.UtcNow.TimeOfDay.ToString());
    RequestLocalLoadData();
  }

  /// <summary>
  /// Only parts whose flag is still false are loaded, with null as the data. Parts already loaded
  /// from a bundle are not loaded twice.
  /// </summary>
  private void RequestLocalLoadData()
  {
    Debug.Log("DataController: RequestLocalLoadData()");

    if(achievementDataLoaded == false)
      LoadAchievementData(null);

    if (challengeDataLoaded == false)
      LoadChallengeData(null);

    if (lastStandDataLoaded == false)
      LoadLastStandData(null);

    if (operationDataLoaded == false)
      LoadOperationData(null);

    if (consumableDataLoaded == false)
      LoadConsumableData(null);

    if (currencyDataLoaded == false)
      LoadCurrencyData(null);

    if (cardDataLoaded == false)
      LoadCardData(null);

    if (upgradeDataLoaded == false)
      LoadUpgradeData(null);

    if (advertismentDataLoaded == false)
      LoadAdvertismentData(null);

    if (weaponDataLoaded == false)
      LoadWeaponData(null);

    if (packDataLoaded == false)
      LoadPackData(null);

    if (leaderboardLoaded == false)
      LoadLeaderboardData(null);

    if (dailyLoaded == false)
      LoadDailyData(null);
  }
  
  /// <summary>
  /// Saving starts only when the base Update returns true and every part is loaded. The return
  /// value passes that result on.
  /// </summary>
  public override bool Update()
  {
    if (base.Update() == false)
    {
      return false;
    }

    if (AllLoaded == false)
    {
      return false;
    }

    // Example: a QUEUE request lets the 5 s queue timer run. After about 5 s of frames, if no save
    // is in progress, SaveData runs even though the 60 s timer still has time left.
    maxSaveTimer -= Time.deltaTime;
    if (savePriority == SAVEPRIORITY.QUEUE)
    {
      maxQueueTimer -= Time.deltaTime;
    }

    // Any one of the three conditions starts a save. For example, INSTANT saves on the very next
    // Update, whatever the timers show.
    if (maxSaveTimer <= 0.0f ||
      savePriority == SAVEPRIORITY.INSTANT ||
      (savePriority == SAVEPRIORITY.QUEUE && !isSaving && maxQueueTimer <= 0.0f))
    {
      SaveData();
      // Set back after every save here, even an empty one. Together with the timer reset in
      // SaveData, this starts the next cycle from NORMAL.
      savePriority = SAVEPRIORITY.NORMAL;
    }

    return true;
  }

  /// <summary>
  /// Losing focus saves at once once everything is loaded, and SaveData still returns early if
  /// nothing is dirty. Regaining focus only restarts the 60 s timer and leaves savePriority as it
  /// was.
  /// </summary>
  void OnApplicationFocus(bool hasFocus)
  {
    if (hasFocus == false)
    {
      if (AllLoaded == true)
      {
        SaveData();
      }
    }
    else
    {
      maxSaveTimer = LOCAL_SAVE_MAX_INTERVAL;
    }
  }

  /// <summary>
  /// Calls every controller's reset in turn. This method neither marks data dirty nor changes the
  /// loaded flags.
  /// </summary>
  public void ResetAllData()
  {
    UnitySingleton<AchievementController>.Instance.ResetAchievements();
    UnitySingleton<ChallengeController>.Instance.ResetChallenges();
    UnitySingleton<ChallengeController>.Instance.ResetLastStands();
    UnitySingleton<ChallengeController>.Instance.ResetOperations();
    UnitySingleton<ConsumableController>.Instance.ResetConsumables();
    UnitySingleton<CurrencyController>.Instance.ResetCurrencies();
    UnitySingleton<CardsController>.Instance.ResetCards();
    UnitySingleton<UpgradeController>.Instance.ResetUpgrades();
    UnitySingleton<AdvertismentController>.Instance.ResetAdvertismentsWatched();
    UnitySingleton<WeaponController>.Instance.ResetWeaponController();
    UnitySingleton<PackController>.Instance.ResetPackData();
    UnitySingleton<LeaderboardController>.Instance.ResetLeaderboardController();
    UnitySingleton<DailyController>.Instance.ResetDailyData();
  }
}
