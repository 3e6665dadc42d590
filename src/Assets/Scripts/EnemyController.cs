/*
 * Spawns, pools and tracks enemy units for the current wave, and handles the boss special effects
 * and the on-screen alert text. A wave is loaded with SetWaveEnemies, which clears
 * allEnemiesInWaveSpawned. After that, each Update counts down nextSpawn and calls SpawnEnemy,
 * which picks a unit type according to the challenge type, takes an object from a per-type pool,
 * gives it a path or a straight route, and adds it to aliveEnemies. Spawning stops once the wave's
 * counts run out. Enemy, spawn-effect and jammed-blip objects are reused through queues rather
 * than destroyed. Boss specials are reference-counted through SetSpecialActive and ticked on a
 * timer in UpdateSpecials.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static GameUtils;

/// <summary>
/// Control and handle all things enemy related, such as spawning them and also knows where all the enemies are.
/// </summary>
public class EnemyController : UnitySingleton<EnemyController>
{
    #region rank variables
    /// <summary>
    /// Per-rank health, speed and score multipliers and per-round spawn chances. RollEnemyRank and
    /// the multiplier getters read these values.
    /// </summary>
    [SerializeField]
    private EnemyRankInfo enemyRankInfo;
    #endregion rank variables

    #region variables that is changed in the editor
    /// <summary>
    /// Max enermies that can be alive at the same time during a wave
    /// </summary>
    [SerializeField]
    private int numMaxEnemies = 15;
    /// <summary>
    /// Checked once after each wave spawn in RollBonusUnit against a uniform 0 to 1 roll. With
    /// 0.05, about one wave spawn in twenty also brings a bonus unit.
    /// </summary>
    [Range(0.0f, 1.0f)]
    [SerializeField]
    [Tooltip("Spawn chance of enemy bonus units per enemy spawn")]
    private float bonusUnitSpawnPercentage = 0.05f;
    /// <summary>
    /// A bonus roll below this value gives a CONVOY and any other roll gives a TRANSPORT. With 0.8,
    /// a roll of 0.79 gives a convoy and 0.8 gives a transport.
    /// </summary>
    [Range(0.0f, 1.0f)]
    [Tooltip("Spawn chance of the Convoy (vs Transport Plane)")]
    [SerializeField]
    private float bonusUnitConvoyPercentage = 0.8f;

    /// <summary>
    /// One of these is applied on top of the rank multiplier in GetEnemyHealthMaxRankMultiplier,
    /// chosen by the current challenge difficulty.
    /// </summary>
    [SerializeField]
    [Tooltip("Health multiplier for normal enemies (debug purposes).")]
    private float normalEnemyHealthMultiplier = 1.0f;
    [Tooltip("Health multiplier for hard enemies (debug purposes).")]
    [SerializeField]
    private float hardEnemyHealthMultiplier = 1.0f;
    [Tooltip("Health multiplier for insane enemies (debug purposes).")]
    [SerializeField]
    private float insaneEnemyHealthMultiplier = 1.0f;

    /// <summary>
    /// One of these is applied on top of the rank multiplier in GetEnemySpeedRankMultiplier, chosen
    /// by the current challenge difficulty, so despite the tooltips each covers a single
    /// difficulty.
    /// </summary>
    [SerializeField]
    [Tooltip("Speed multiplier for all modes (debug purposes).")]
    private float normalEnemySpeedMultiplier = 1.0f;
    [SerializeField]
    [Tooltip("Speed multiplier for all modes (debug purposes).")]
    private float hardEnemySpeedMultiplier = 1.0f;
    [SerializeField]
    [Tooltip("Speed multiplier for all modes (debug purposes).")]
    private float insaneEnemySpeedMultiplier = 1.0f;
    #endregion variables that is changed in the editor

    #region variables that are hard coded
    /// <summary>
    /// Refers to the distance between the enemy and base spawn/exit and the edge of the screen.
    /// This helps ensure that the enemy travels a bit more before being destroyed/visible.
    /// This is NOT the exact distance to the edge of the screen.
    /// </summary>
    private readonly float ENEMY_ORIENTATION_DETECTION = 100.0f;
    #endregion variables that are hard coded

    #region other variables
    /// <summary>
    /// Contains the data for all the enemies.
    /// </summary>
    private EnemyData[] enemiesData;
    /// <summary>
    /// The current enemies in the wave
    /// </summary>
    private List<ChallengeData.EnemyInfo> enemiesInWave;
    /// <summary>
    /// The enemies that are still alive.
    /// </summary>
    private List<GameObject> aliveEnemies = new List<GameObject>();
    /// <summary>
    /// Loot objects currently in play. HasClearedAllLoot reports true only when this list is empty.
    /// </summary>
    private List<GameObject> aliveLoot = new List<GameObject>();
    /// <summary>
    /// Determines whether or not all enemies have been spawned in a wave.
    /// Turns true once all enemies has been spawned and remains true until next wave starts.
    /// </summary>
    private bool allEnemiesInWaveSpawned = true;
    /// <summary>
    /// Inactive enemy pool.
    /// </summary>
    private Dictionary<UnitType, Queue<GameObject>> inactiveEnemies = new Dictionary<UnitType, Queue<GameObject>>();
    /// <summary>
    /// Inactive enemy spawn pool
    /// </summary>
    private Queue<GameObject> inactiveSpawns = new Queue<GameObject>();
    /// <summary>
    /// Inactive jammed blip pool
    /// </summary>
    private Queue<GameObject> inactiveJammedBlips = new Queue<GameObject>();
    /// <summary>
    /// The last node that an enemy appeared in. Used to calculate the spawn point of an enemy.
    /// </summary>
    private PathNode lastPathNode;
    /// <summary>
    /// The alert text that appears when an enemy launches a ballistic missile
    /// </summary>
    private Text alertField;
    /// <summary>
    /// When to disable the alert text
    /// </summary>
    private float alertFieldTimer;
    /// <summary>
    /// Used to calculate time delay between spawning 2 enemies.
    /// </summary>
    private float nextSpawn;
    /// <summary>
    /// Change in the number of alive enemies from current wave.
    /// </summary>
    private int numAliveEnemiesFromWave;
    /// <summary>
    /// Total wave spawns remaining, used only by LastStand. It is set in SetWaveEnemies and
    /// spawning stops when it reaches zero.
    /// </summary>
    private int enemyAmountLeftToSpawn;

    // Game objects
    private GameObject enemyContainer;
    private GameObject spawnContainer;
    private GameObject jammedBlipContainer;

    /// <summary>
    /// When trying to spawn a new enemy, it checks if the spawn site is at least this far away to all alive enemies.
    /// </summary>
    [SerializeField]
    [Tooltip("Minimum distance to next enemy when spawning")]
    private float minDistanceToOtherUnits = 75.0f;
    /// <summary>
    /// Max tries when trying to find the best new enemy spawn.
    /// Don't do too much, since this can reduce the framerate significantly!
    /// </summary>
    [SerializeField]
    [Tooltip("Don't do too much, since this can reduce the framerate significantly!")]
    private int triesToFindBetterPosition = 10;

    // Boss specials
    private List<BossSpecial> bossSpecials = new List<BossSpecial>();
    #endregion other variables

    /// <summary>
    /// Adding the same loot object twice has no effect, so each object appears at most once in the
    /// list.
    /// </summary>
    public void RegisterLoot(GameObject loot)
    {
        if (!aliveLoot.Contains(loot))
        {
            aliveLoot.Add(loot);
        }
    }

    /// <summary>
    /// Removing an object that was never registered does nothing.
    /// </summary>
    public void UnregisterLoot(GameObject loot)
    {
        if (aliveLoot.Contains(loot))
        {
            aliveLoot.Remove(loot);
        }
    }

    #region properties
    /// <summary>
    /// Returns the live list itself, not a copy, so callers see and can change the same list this
    /// class iterates.
    /// </summary>
    public List<GameObject> AliveEnemies
    {
        get
        {
            return aliveEnemies;
        }
    }

    /// <summary>
    /// Counts only enemies spawned as wave enemies, not bonus or forced spawns. This class only
    /// ever increments it, so the setter is the way the count is lowered. HasMaxEnemies compares it
    /// against numMaxEnemies.
    /// </summary>
    public int NumAliveEnemiesFromWave
    {
        get
        {
            return numAliveEnemiesFromWave;
        }
        set
        {
            numAliveEnemiesFromWave = value;
        }
    }
    #endregion properties

    /// <summary>
    /// EnemyInfo is a reference type, as the in-place amount decrements in SpawnEnemy show. Copying
    /// each entry into a new object means those decrements never change the wave data that was
    /// passed in.
    /// </summary>
    public void SetWaveEnemies(ChallengeData.WaveData2 waveData)
    {
        enemiesInWave = new List<ChallengeData.EnemyInfo>();
        for (int i = 0; i < waveData.enemyInfo.Length; i++)
        {
            ChallengeData.EnemyInfo info = new ChallengeData.EnemyInfo();
            info.type = waveData.enemyInfo[i].type;
            info.amount = waveData.enemyInfo[i].amount;
            info.spawnPercentage = waveData.enemyInfo[i].spawnPercentage;
            enemiesInWave.Add(info);
        }
        // Resetting allEnemiesInWaveSpawned to false is what lets UpdateEnemySpawn start spawning
        // again. nextSpawn and numAliveEnemiesFromWave keep their previous values.
        enemyAmountLeftToSpawn = waveData.enemyAmount;
        allEnemiesInWaveSpawned = false;
    }

    /// <summary>
    /// GameObject.Find expects objects named RadarScanMask and AlertField in the scene. If either
    /// is missing, the following dereference throws.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        enemyContainer = new GameObject("Enemies");
        spawnContainer = new GameObject("Spawns");
        jammedBlipContainer = new GameObject("JammedBlips");

        // All three pool containers are parented under the radar mask, so pooled objects share its
        // hierarchy. Newly instantiated objects are parented to these containers.
        var radarScanMask = GameObject.Find("RadarScanMask");
        enemyContainer.transform.parent = radarScanMask.transform;
        spawnContainer.transform.parent = radarScanMask.transform;
        jammedBlipContainer.transform.parent = radarScanMask.transform;

        alertField = GameObject.Find("AlertField").GetComponent<Text>();
        alertField.enabled = false;

        alertFieldTimer = 0.0f;
        nextSpawn = 0.0f;

        RegisterDependency(WaveController.Instance);
        RegisterDependency(BaseController.Instance);
        RegisterDependency(WeaponController.Instance);

        // enemiesData must be filled before the first SpawnEnemy, because GetEnemyData searches
        // this array.
        PopulateEnemiesData();
        PopulateBossSpecials();
    }

    private void PopulateEnemiesData()
    {
        // Loads every EnemyData asset from the Resources folder named Enemies. The array order
        // follows whatever LoadAll returns, and GetEnemyData uses the first entry whose type
        // matches.
        Object[] enemies = Resources.LoadAll("Enemies", typeof(EnemyData));
        enemiesData = new EnemyData[enemies.Length];
        for (int i = 0; i < enemiesData.Length; i++)
        {
            enemiesData[i] = enemies[i] as EnemyData;
        }
    }

    /// <summary>
    /// Each EBossSpecial handled here gets exactly one BossSpecial entry. GetBossSpecial returns
    /// null for any type not added here.
    /// </summary>
    private void PopulateBossSpecials()
    {
        bossSpecials.Clear();
        bossSpecials.Add(new BossSpecial(EBossSpecial.Repair));
        bossSpecials.Add(new BossSpecial(EBossSpecial.JamRadar));
        bossSpecials.Add(new BossSpecial(EBossSpecial.Shield));
    }

    /// <summary>
    /// Returns false without doing anything when the base update fails or waves are paused. When
    /// paused, spawn timers, alert timers and special timers all freeze.
    /// </summary>
    public override bool Update()
    {
        if (!base.Update())
            return false;

        // Do not update when waves are paused.
        if (WaveController.Instance.Paused)
            return false;

        // Order per frame: spawn first, then update the alert text. A missile spawned this frame
        // has already reset the alert timer before UpdateAlertField runs.
        UpdateEnemySpawn();
        UpdateAlertField();
        UpdateSpecials();

        return true;
    }

    /// <summary>
    /// Spawning is skipped in three cases: the wave is finished, the cap on live wave enemies is
    /// reached, or the countdown is still positive. While the cap blocks spawning, nextSpawn is not
    /// decremented, so the delay resumes from where it stopped.
    /// </summary>
    private void UpdateEnemySpawn()
    {
        // If we are done spawning enemies for this wave do not spawn anymore
        if (allEnemiesInWaveSpawned)
            return;

        //We have spawned the alloted amount of enemies at the same time (defined in editor), no need to spawn more

        if (this.HasMaxEnemies())
            return;

        //Check if need new enemy spawn
        nextSpawn -= Time.deltaTime;
        // SpawnEnemy adds the next delay to nextSpawn rather than replacing it. A frame that
        // overshoots, for example reaching -0.02, shortens the next wait by that amount.
        if (nextSpawn <= 0.0f)
        {
            SpawnEnemy();
        }
    }

    /// <summary>
    /// The alert stays visible while the timer is positive. Reducing the timer one frame at a time
    /// hides the alert on the first frame after it reaches zero or below.
    /// </summary>
    private void UpdateAlertField()
    {
        //After the alert is triggered, it's on for 3 seconds
        if (alertFieldTimer > 0.0f)
        {
            alertFieldTimer -= Time.deltaTime;
            alertField.enabled = true;
        }
        else
        {
            alertField.enabled = false;
        }
    }

    /// <summary>
    /// Only wave enemies count toward the cap. Bonus and forced spawns can push the live total
    /// above numMaxEnemies.
    /// </summary>
    public bool HasMaxEnemies()
    {
        return numAliveEnemiesFromWave >= numMaxEnemies;
    }

    /// <summary>
    /// Public entry point used by the spawn timer. The parameterless call counts as a wave spawn
    /// because it passes UnitType.NONE without forceSpawn.
    /// </summary>
    public void SpawnEnemy()
    {
        SpawnEnemy(UnitType.NONE, Vector3.zero, false, false, EEnemyRank.Normal);

        // These aren't counted as the wave's enemies.
        RollBonusUnit();
    }

    /// <summary>
    /// Spawns a enemy with the following type
    /// </summary>
    public void SpawnEnemy(UnitType unitTypeOverride, Vector3 overrideStartPosition, bool forceSpawn, bool disableBlip, EEnemyRank enemyRank = EEnemyRank.Normal)
    {
        // Only a call with no type override and no force counts toward the wave. Such a call picks
        // the type itself, updates the wave bookkeeping and schedules the next spawn. Every other
        // call just spawns the given type.
        bool isFromWave = false;

        if (unitTypeOverride == UnitType.NONE && !forceSpawn)
        {
            isFromWave = true;
            numAliveEnemiesFromWave++;

            if (UnitySingleton<WaveController>.Instance.CurrentChallengeType == ChallengeData.EChallengeType.Daily)
            {
                /*
                 Get which units are left to spawn for the current wave
                 Make a new List<'ChallengeData.EnemyInfo>' where each index in
                 the original contains an amount of the unit specific to the index,
                 not just the spawn % rate over all
                 */
                List<int> indexesRemainingEnemiesToSpawn = GetRemainingEnemyInWaveIndexes();
                // Picks uniformly among entries that still have units left, not weighted by their
                // amounts. For example, with amounts {1, 5}, each type is chosen half the time
                // until the first entry is used up.
                int randomOfRemainingIndex = Random.Range(0, indexesRemainingEnemiesToSpawn.Count);
                int randomIndex = indexesRemainingEnemiesToSpawn[randomOfRemainingIndex];

                unitTypeOverride = enemiesInWave[randomIndex].type;
                enemiesInWave[randomIndex].amount--;
                // Rescanning after the decrement marks the wave as done on the spawn that empties
                // the last entry.
                allEnemiesInWaveSpawned = GetRemainingEnemyInWaveIndexes().Count == 0;
            }
            else if (UnitySingleton<WaveController>.Instance.CurrentChallengeType == ChallengeData.EChallengeType.LastStand)
            {
                // LastStand ignores per-entry amounts. It draws each type from the spawnPercentage
                // weights and counts down one shared total. Rank is rolled only in this mode; the
                // other modes keep the rank passed in.
                unitTypeOverride = RollEnemyType();
                enemyAmountLeftToSpawn--;
                enemyRank = RollEnemyRank();
                allEnemiesInWaveSpawned = enemyAmountLeftToSpawn == 0;
            }
            else if (UnitySingleton<WaveController>.Instance.CurrentChallengeType == ChallengeData.EChallengeType.Operation)
            {
                /*
                 Get which units are left to spawn for the current wave
                 Make a new List<'ChallengeData.EnemyInfo>' where each index in
                 the original contains an amount of the unit specific to the index,
                 not just the spawn % rate over all
                 */
                List<int> indexesRemainingEnemiesToSpawn = GetRemainingEnemyInWaveIndexes();
                int randomOfRemainingIndex = Random.Range(0, indexesRemainingEnemiesToSpawn.Count);
                int randomIndex = indexesRemainingEnemiesToSpawn[randomOfRemainingIndex];

                unitTypeOverride = enemiesInWave[randomIndex].type;
                enemiesInWave[randomIndex].amount--;
                allEnemiesInWaveSpawned = GetRemainingEnemyInWaveIndexes().Count == 0;
            }

            // Only get a new ttk if there are units to spawn.
            if (!allEnemiesInWaveSpawned)
            {
                // The next delay is added only while units remain. This leaves nextSpawn at its
                // final value once the wave is finished.
                nextSpawn += GetTTK(UnitySingleton<ChallengeController>.Instance.GetCurrentChallengeDifficulty(), UnitySingleton<ChallengeController>.Instance.GetCurrentChallenge().GetChallengeType());
            }
        }

        /// Spawn the enemy
        EnemyData enemyData = GetEnemyData(unitTypeOverride);
        GameObject enemyObject = GetEnemyFromPool(enemyData);
        MovingEnemyObject enemyMovingObject = enemyObject.GetComponent<MovingEnemyObject>();

        // Movement must be set up before InitEnemy, so the path or start and target positions are
        // in place when the enemy is initialised.
        SetupMovement(enemyMovingObject, enemyData.movementType, enemyData.targetBaseType, overrideStartPosition);

        enemyMovingObject.InitEnemy(enemyData, UnitySingleton<ChallengeController>.Instance.GetCurrentChallengeDifficulty(), enemyRank, isFromWave);
        // Every spawn joins aliveEnemies, whether it is a wave, bonus or forced spawn. The
        // wave-only count is tracked separately in numAliveEnemiesFromWave.
        aliveEnemies.Add(enemyObject);

        /// Setup enemy spawn effect
        if (!disableBlip)
        {
            GameObject enemySpawn = GetSpawnFromPool();
            bool specialUnit = IsSpecialUnit(enemyData.enemyType);
            GetChildGameObject(enemySpawn, "NormalSpawn").SetActive(!specialUnit);
            GetChildGameObject(enemySpawn, "SpecialSpawn").SetActive(specialUnit);
            enemySpawn.transform.position = enemyMovingObject.transform.position;
            enemySpawn.GetComponent<SpawnEnemyObject>().Init();
        }

        UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.NewEnemySpawn);

        // Checked against the final type, so a ballistic missile chosen by the wave roll also
        // triggers the alert.
        if (unitTypeOverride == UnitType.BALLISTICMISSILE)
        {
            ShowIncomingMissileAlert();
        }
    }

    /// <summary>
    /// Cumulative roll over spawnPercentage. With weights 30, 50 and 20 and a roll of 65, the
    /// running total passes 30 and then 80, so the second type is chosen. If the weights sum to
    /// less than the roll, the first entry is used.
    /// </summary>
    private UnitType RollEnemyType()
    {
        bool hasGottenType = false;
        UnitType roll = UnitType.INFANTRY;
        int rand = Random.Range(1, 101);
        int randCombinator = 0;
        for (int i = 0; i < enemiesInWave.Count; i++)
        {
            randCombinator += enemiesInWave[i].spawnPercentage;
            if (rand <= randCombinator)
            {
                roll = enemiesInWave[i].type;
                hasGottenType = true;
                break;
            }
        }
        // fallback
        if (!hasGottenType)
        {
            roll = enemiesInWave[0].type;
        }
        return roll;
    }

    /// <summary>
    /// Ranks are tried from highest to lowest, each with its own roll from 1 to 100. A rank's
    /// chance is its base plus its per-round value times the LastStand round index. With the
    /// default values in round 2, Hero is 1 + 10*2 = 21, so a roll of 21 or less gives Hero. Only
    /// if that fails is Elite tried at 3 + 25*2 = 53.
    /// </summary>
    private EEnemyRank RollEnemyRank()
    {
        int currentRound = UnitySingleton<WaveController>.Instance.CurrentLastStandRoundIndex;
        // higher rank include lower rank

        int rand = Random.Range(1, 101);
        int spawnCriteria = enemyRankInfo.heroBaseSpawnPercentage + enemyRankInfo.heroSpawnPercentagePerRound * currentRound;
        if (rand <= spawnCriteria)
        {
            return EEnemyRank.Hero;
        }
        else
        {
            rand = Random.Range(1, 101);
            spawnCriteria = enemyRankInfo.eliteBaseSpawnPercentage + enemyRankInfo.eliteSpawnPercentagePerRound * currentRound;
            if (rand <= spawnCriteria)
            {
                return EEnemyRank.Elite;
            }
            else
            {
                rand = Random.Range(1, 101);
                spawnCriteria = enemyRankInfo.veteranBaseSpawnPercentage + enemyRankInfo.veteranSpawnPercentagePerRound * currentRound;
                if (rand <= spawnCriteria)
                {
                    return EEnemyRank.Veteran;
                }
                else
                {
                    return EEnemyRank.Normal;
                }
            }
        }
    }

    /// <summary>
    /// Deactivates the spawn effect and queues it for GetSpawnFromPool. A new instance is parented
    /// to spawnContainer, while a reused one keeps its current parent.
    /// </summary>
    public void PutSpawnInPool(GameObject spawn)
    {
        spawn.SetActive(false);
        inactiveSpawns.Enqueue(spawn);
    }

    /// <summary>
    /// Reuses the oldest returned effect first. Instantiate is called only when the queue is empty,
    /// so the number of effect objects grows only to the peak number in use at once.
    /// </summary>
    private GameObject GetSpawnFromPool()
    {
        //Check if we have inactive spawn available to use
        if (inactiveSpawns.Count > 0)
        {
            GameObject spawn = inactiveSpawns.Dequeue();
            spawn.SetActive(true);
            return spawn;
        }

        //Spawn new object
        GameObject instantiateSpawn = Instantiate(Resources.Load("EnemySpawn")) as GameObject;
        instantiateSpawn.transform.parent = spawnContainer.transform;
        return instantiateSpawn;
    }

    /// <summary>
    /// Same queue-based reuse as the spawn effects, for the radar-jamming blips.
    /// </summary>
    public void PutJammedBlipInPool(GameObject jammedBlip)
    {
        jammedBlip.SetActive(false);
        inactiveJammedBlips.Enqueue(jammedBlip);
    }

    public GameObject GetJammedBlipFromPool()
    {
        //Check if we have inactive jammed blips available to use
        if (inactiveJammedBlips.Count > 0)
        {
            GameObject spawn = inactiveJammedBlips.Dequeue();
            spawn.SetActive(true);
            return spawn;
        }

        //Spawn new object
        GameObject instantiateJammedBlip = Instantiate(Resources.Load("JammedBlip")) as GameObject;
        instantiateJammedBlip.transform.parent = jammedBlipContainer.transform;
        return instantiateJammedBlip;
    }

    /// <summary>
    /// Enemies are pooled per UnitType, and the queue for a type is created the first time that
    /// type is returned. This does not remove the object from aliveEnemies.
    /// </summary>
    public void PutEnemyInPool(UnitType enemyType, GameObject enemy)
    {
        enemy.SetActive(false);
        if (!inactiveEnemies.ContainsKey(enemyType))
        {
            inactiveEnemies.Add(enemyType, new Queue<GameObject>());
        }
        inactiveEnemies[enemyType].Enqueue(enemy);
    }

    /// <summary>
    /// Reuses an inactive enemy of the same type when one exists. Otherwise a generic EnemyPrefab
    /// is instantiated and named after its type; InitEnemy in SpawnEnemy then applies the type's
    /// data.
    /// </summary>
    private GameObject GetEnemyFromPool(EnemyData enemyData)
    {
        //Check if we have inactive enemies available to use
        if (inactiveEnemies.ContainsKey(enemyData.enemyType) && inactiveEnemies[enemyData.enemyType].Count > 0)
        {
            GameObject enemy = inactiveEnemies[enemyData.enemyType].Dequeue();
            enemy.SetActive(true);
            return enemy;
        }

        //Spawn new object
        GameObject instantiateEnemy = Instantiate(Resources.Load("EnemyPrefab")) as GameObject;
        instantiateEnemy.name = enemyData.enemyType.ToString();
        instantiateEnemy.transform.parent = enemyContainer.transform;
        return instantiateEnemy;
    }

    /// <summary>
    /// Bonus units are spawned with forceSpawn, so they do not raise numAliveEnemiesFromWave, do
    /// not consume wave amounts and do not change nextSpawn.
    /// </summary>
    private void RollBonusUnit()
    {
        // Do not roll if we are done!
        if (allEnemiesInWaveSpawned)
            return;

        // 5% chance
        float rand = Random.Range(0.0f, 1.0f);
        if (rand <= bonusUnitSpawnPercentage)
        {
            // 80% for convoy, and 20% for transport plane
            float rand2 = Random.Range(0.0f, 1.0f);
            UnitType type = (rand2 < bonusUnitConvoyPercentage) ? UnitType.CONVOY : UnitType.TRANSPORT;
            SpawnEnemy(type, Vector3.zero, true, false);
        }
    }

    /// <summary>
    /// Overwrites any alert text already showing and restarts the three-second timer that
    /// UpdateAlertField counts down.
    /// </summary>
    private void ShowIncomingMissileAlert()
    {
        //Setup text and sound
        alertField.text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(LocalizationManager.INCOMING_MISSILE_TEXT);
        alertField.enabled = true;
        alertFieldTimer = 3.0f;

        UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.MissileAlert);
    }

    /// <summary>
    /// When hiding, the text is still set from the switch, and the timer is zeroed so the next
    /// UpdateAlertField keeps the field disabled. This hides any alert showing at that moment,
    /// whichever caused it.
    /// </summary>
    public void ShowSpecialAlert(EBossSpecial special, bool enable)
    {
        switch (special)
        {
            case EBossSpecial.Repair:
                alertField.text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(LocalizationManager.ALERT_REPAIR_TEXT);
                break;
            case EBossSpecial.JamRadar:
                alertField.text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(LocalizationManager.ALERT_ECM_TEXT);
                break;
            case EBossSpecial.Shield:
                alertField.text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(LocalizationManager.ALERT_SHIELD_TEXT);
                break;
        }

        alertField.enabled = enable;
        if (enable)
        {
            alertFieldTimer = 3.0f;
            UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.SpecialAlert);
        }
        else
        {
            alertFieldTimer = 0f;
        }
    }

    /// <summary>
    /// Removes at most one null entry per call and stops at the first one found. Any further null
    /// entries are handled by the check in RefreshEnemiesDestination's loop.
    /// </summary>
    private void CleanAliveEnemies()
    {
        for (int i = 0; i < aliveEnemies.Count; i++)
        {
            if (aliveEnemies[i] == null)
            {
                Debug.LogWarning("CleanAliveEnemies cleaned enemy at index " + i);
                aliveEnemies.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Populates the array positions and target if needed.
    /// </summary>
    public void SetupMovement(MovingEnemyObject enemyMovingObject, EMovementType movementType, ETargetBaseType targetBaseType, Vector3 overrideStartPosition)
    {
        switch (movementType)
        {
            case EMovementType.FollowPathToBase:
                {
                    PathNode start = null;
                    // A temporary node at the override position is linked both ways to the enemy's
                    // next path node, so FindPath can route from where the enemy currently is.
                    // This relies on the enemy already having a path, as during
                    // RefreshEnemiesDestination.
                    if (overrideStartPosition != Vector3.zero)
                    {
                        // For now, we're just creating a new start node to get to the current path node
                        GameObject tempNode = Instantiate(Resources.Load("Node")) as GameObject;
                        tempNode.name = "NewStartNode";
                        tempNode.transform.position = overrideStartPosition;
                        start = tempNode.GetComponent<PathNode>();
                        start.NodeType = PathNode.PathNodeType.NORMAL;

                        start.ConnectedNodes.Add(enemyMovingObject.GetNextPathNode());
                        enemyMovingObject.GetNextPathNode().ConnectedNodes.Add(start);
                    }
                    else
                    {
                        // lastPathNode is updated only for fresh spawns, so the next
                        // GetRandomValidStartNode call avoids repeating this node.
                        start = GetRandomValidStartNode(PathFindingController.Instance.StartNodes);
                        lastPathNode = start;
                    }

                    List<PathNode> endNodes = PathFindingController.Instance.EndNodes;
                    if (endNodes.Count == 0)
                    {
                        Debug.LogWarning("No End Node detected! Please have atleast 1 end node in the scene.");
                        break;
                    }

                    int rand = Random.Range(0, endNodes.Count);
                    enemyMovingObject.Path = PathFindingController.Instance.FindPath(start, endNodes[rand]);
                    // The temporary node was linked only to the next path node. Removing it from
                    // that node's list and destroying it leaves the shared node graph as it was
                    // before.
                    if (overrideStartPosition != Vector3.zero)
                    {
                        // the new start node only served to find the path: unlink and remove it
                        start.ConnectedNodes[0].ConnectedNodes.Remove(start);
                        Destroy(start.gameObject);
                    }
                }
                break;
            // Requires at least two start nodes, because the exit is a different start node. The
            // loop rerolls until the exit differs from the entry.
            case EMovementType.FollowPathToExit:
                {
                    List<PathNode> startNodes = PathFindingController.Instance.StartNodes;
                    if (startNodes.Count < 2)
                    {
                        Debug.LogError("Not enough Start Nodes detected! Please have atleast 2 start nodes in the scene.");
                        break;
                    }

                    PathNode startNode = GetRandomValidStartNode(startNodes);
                    lastPathNode = startNode;

                    int rand = Random.Range(0, startNodes.Count);
                    while (startNodes[rand] == startNode)
                    {
                        rand = Random.Range(0, startNodes.Count);
                    }
                    enemyMovingObject.Path = PathFindingController.Instance.FindPath(startNode, startNodes[rand]);
                }
                break;
            // Straight-to-base enemies have no path. When GetStartPosition runs, it also sets a
            // TargetPosition, which is then replaced by the chosen base's position.
            case EMovementType.StraightToBase:
                enemyMovingObject.Path = null;

                if (overrideStartPosition != Vector3.zero)
                {
                    enemyMovingObject.StartPosition = overrideStartPosition;
                }
                else
                {
                    GetStartPosition(enemyMovingObject);
                }

                enemyMovingObject.TargetBase = GetTargetBase(targetBaseType);
                enemyMovingObject.TargetPosition = enemyMovingObject.TargetBase.transform.position;
                break;
            // Straight movement keeps the TargetPosition set by GetStartPosition, which is the
            // opposite edge. An override start leaves TargetPosition unchanged from before.
            case EMovementType.Straight:
            default:
                enemyMovingObject.Path = null;

                if (overrideStartPosition != Vector3.zero)
                {
                    enemyMovingObject.StartPosition = overrideStartPosition;
                }
                else
                {
                    GetStartPosition(enemyMovingObject);
                }

                enemyMovingObject.TargetBase = null;
                break;
        }
    }

    /// <summary>
    /// Gets a random path node to start a new enemy. Checks if it is within enemy start orientation
    /// </summary>
    private PathNode GetRandomValidStartNode(List<PathNode> startNodes)
    {
        List<PathNode> validStartNodes = GetValidStartNodes(startNodes);

        int rand = Random.Range(0, validStartNodes.Count);

        if (validStartNodes.Count > 1)
        {
            while (validStartNodes[rand] == lastPathNode)
            {
                rand = Random.Range(0, validStartNodes.Count);
            }
        }

        return validStartNodes[rand];
    }

    /// <summary>
    /// Gets the valid start nodes of a list of start nodes, depending on the enemy start orientation.
    /// </summary>
    private List<PathNode> GetValidStartNodes(List<PathNode> startNodes)
    {
        List<PathNode> validStartNodes = new List<PathNode>();
        ChallengeData.WaveData2 waveData = UnitySingleton<ChallengeController>.Instance.GetCurrentWaveData();
        for (int i = 0; i < startNodes.Count; i++)
        {
            bool isValid = false;
            if (waveData.EnemyOrientationEast)
            {
                if (Mathf.Abs(startNodes[i].transform.position.x - PlayfieldController.Instance.TopRight.x) <
                    ENEMY_ORIENTATION_DETECTION * PlayfieldController.Instance.WidthScale)
                {
                    isValid = true;
                }
            }

            if (waveData.EnemyOrientationNorth)
            {
                if (Mathf.Abs(startNodes[i].transform.position.y - PlayfieldController.Instance.TopRight.y) <
                    ENEMY_ORIENTATION_DETECTION * PlayfieldController.Instance.HeightScale)
                {
                    isValid = true;
                }
            }

            if (waveData.EnemyOrientationSouth)
            {
                if (Mathf.Abs(startNodes[i].transform.position.y - PlayfieldController.Instance.BottomLeft.y) <
                    ENEMY_ORIENTATION_DETECTION * PlayfieldController.Instance.HeightScale)
                {
                    isValid = true;
                }
            }

            if (waveData.EnemyOrientationWest)
            {
                if (Mathf.Abs(startNodes[i].transform.position.x - PlayfieldController.Instance.BottomLeft.x) <
                    ENEMY_ORIENTATION_DETECTION * PlayfieldController.Instance.WidthScale)
                {
                    isValid = true;
                }
            }

            if (isValid)
            {
                validStartNodes.Add(startNodes[i]);
            }
        }

        // With no match, the list that was passed in is returned, so every start node becomes a
        // candidate.
        if (validStartNodes.Count == 0)
        {
            Debug.LogWarning("No valid (with orientation) start nodes were found! Spawning enemy at random orientation.");
            validStartNodes = startNodes;
        }

        return validStartNodes;
    }

    /// <summary>
    /// Updates the destination for any enemies that has the destroyed base as final destination.
    /// </summary>
    public void RefreshEnemiesDestination(GameObject destroyedBase)
    {
        PathNode node = destroyedBase.GetComponent<BaseObject>().Node;

        // Clean dead or missing enemies, just in case.
        CleanAliveEnemies();

        for (int i = 0; i < aliveEnemies.Count; i++)
        {
            if (aliveEnemies[i] == null)
            {
                Debug.LogWarning("Could not clean alive enemies #" + i);
                continue;
            }

            MovingEnemyObject enemy = aliveEnemies[i].GetComponent<MovingEnemyObject>();
            bool doSetup = false;

            if (enemy.Path == null && enemy.TargetBase == destroyedBase)
            {
                doSetup = true;
            }
            else if (enemy.Path != null && enemy.Path[enemy.Path.Count - 1] == node)
            {
                doSetup = true;
            }

            if (doSetup)
            {
                // The enemy's current position is passed as the override start. A path enemy then
                // gets a new path from where it stands, and a straight enemy keeps its position
                // and picks a new base. InitPath then applies the new route.
                SetupMovement(enemy, enemy.EnemyData.movementType, enemy.EnemyData.targetBaseType, aliveEnemies[i].transform.position);
                aliveEnemies[i].GetComponent<MovingEnemyObject>().InitPath();
            }
        }
    }

    /// <summary>
    /// Sets both the start and target positions. The start is on a randomly chosen enabled edge,
    /// and the target is directly across the playfield on the opposite edge.
    /// </summary>
    private void GetStartPosition(MovingEnemyObject movingEnemyObject)
    {
        // The edges are pulled in by 1 plus the scaled adjustment. The random coordinate along the
        // edge is pulled in by a further 50 times WidthScale, keeping it away from the corners.
        float topBottomOffset = 1.0f + PlayfieldController.Instance.HeightAdjust * PlayfieldController.Instance.HeightScale;
        float leftRightOffset = 1.0f + PlayfieldController.Instance.WidthAdjust * PlayfieldController.Instance.WidthScale;

        ChallengeData.WaveData2 waveData = UnitySingleton<ChallengeController>.Instance.GetCurrentWaveData();
        List<EEnemyOrientation> validOrientations = new List<EEnemyOrientation>();

        if (waveData.EnemyOrientationEast)
            validOrientations.Add(EEnemyOrientation.East);
        if (waveData.EnemyOrientationNorth)
            validOrientations.Add(EEnemyOrientation.North);
        if (waveData.EnemyOrientationSouth)
            validOrientations.Add(EEnemyOrientation.South);
        if (waveData.EnemyOrientationWest)
            validOrientations.Add(EEnemyOrientation.West);

        if (validOrientations.Count == 0)
        {
            Debug.LogWarning("There were no enemy orientation set in the challenge data! Spawning enemy at random orientation.");
            validOrientations.Add(EEnemyOrientation.East);
            validOrientations.Add(EEnemyOrientation.North);
            validOrientations.Add(EEnemyOrientation.South);
            validOrientations.Add(EEnemyOrientation.West);
        }

        int index = Random.Range(0, validOrientations.Count);
        EEnemyOrientation orientation = validOrientations[index];

        // Possible start and end positions
        Vector3 start = Vector3.zero, end = Vector3.zero;

        // Determines if the start and end position is far enough away to others units within time.
        bool isValidStartEndCombo = false;

        // The random positions. Need these in case we have more tries!
        float runtimeY = 0.0f;
        float runtimeX = 0.0f;

        // Small counter that keeps track of number of tries for finding a valid position
        int numTries = 0;

        // Minimum distance to other enemy units. Bounds determines behavior how close newly spawned enemies gets to other enemies.
        float minDistanceToOtherEnemiesBounds = minDistanceToOtherUnits * PlayfieldController.Instance.WidthScale;
        float minDistanceToOtherEnemiesSquared = minDistanceToOtherEnemiesBounds * minDistanceToOtherEnemiesBounds;

        // Tries up to triesToFindBetterPosition times. If every try is too close to another enemy,
        // the last candidate is used anyway, so this method always produces a position.
        while (!isValidStartEndCombo && numTries < triesToFindBetterPosition)
        {
            numTries++;
            isValidStartEndCombo = true;

            // start and end positions must be within playfield
            float cullingOffset = 50.0f * PlayfieldController.Instance.WidthScale;
            runtimeY = Random.Range(PlayfieldController.Instance.BottomLeft.y + topBottomOffset + cullingOffset, PlayfieldController.Instance.TopRight.y - topBottomOffset - cullingOffset);
            runtimeX = Random.Range(PlayfieldController.Instance.BottomLeft.x + leftRightOffset + cullingOffset, PlayfieldController.Instance.TopRight.x - leftRightOffset - cullingOffset);

            switch (orientation)
            {
                // West means entering from the left edge and heading right at the same height. The
                // other cases mirror this, so the travel line is always horizontal or vertical.
                case EEnemyOrientation.West:
                    start = new Vector3(PlayfieldController.Instance.BottomLeft.x + leftRightOffset, runtimeY);
                    end = new Vector3(PlayfieldController.Instance.TopRight.x - leftRightOffset, runtimeY);
                    break;
                case EEnemyOrientation.North:
                    start = new Vector3(runtimeX, PlayfieldController.Instance.TopRight.y - topBottomOffset);
                    end = new Vector3(runtimeX, PlayfieldController.Instance.BottomLeft.y + topBottomOffset);
                    break;

                case EEnemyOrientation.East:
                    start = new Vector3(PlayfieldController.Instance.TopRight.x - leftRightOffset, runtimeY);
                    end = new Vector3(PlayfieldController.Instance.BottomLeft.x + leftRightOffset, runtimeY);
                    break;

                case EEnemyOrientation.South:
                    start = new Vector3(runtimeX, PlayfieldController.Instance.BottomLeft.y + topBottomOffset);
                    end = new Vector3(runtimeX, PlayfieldController.Instance.TopRight.y - topBottomOffset);
                    break;
            }

            for (int i = 0; i < aliveEnemies.Count; i++)
            {
                // The cast to Vector2 drops z, so only the on-screen distance counts.
                if (((Vector2)(aliveEnemies[i].transform.position - start)).sqrMagnitude < minDistanceToOtherEnemiesSquared)
                {
                    isValidStartEndCombo = false;
                }
            }
        }

        movingEnemyObject.StartPosition = start;
        movingEnemyObject.TargetPosition = end;
    }

    /// <summary>
    /// Bases is read as key-value pairs of BaseID to base object. City keeps only the CITY key, and
    /// All keeps every base. Any other type, or no matching base, returns null.
    /// </summary>
    public GameObject GetTargetBase(ETargetBaseType targetBaseType)
    {
        List<GameObject> bases = new List<GameObject>();
        for (int i = 0; i < BaseController.Instance.Bases.Count; i++)
        {
            if (targetBaseType == ETargetBaseType.All)
            {
                bases.Add(BaseController.Instance.Bases.ElementAt(i).Value);
            }
            // target only allow CITY
            else if (targetBaseType == ETargetBaseType.City)
            {
                KeyValuePair<BaseID, GameObject> pair = BaseController.Instance.Bases.ElementAt(i);
                if (pair.Key == BaseID.CITY)
                {
                    bases.Add(BaseController.Instance.Bases.ElementAt(i).Value);
                }
            }
        }

        if (bases.Count == 0)
            return null;

        int rand = Random.Range(0, bases.Count);
        return bases.ElementAt(rand);
    }

    /// <summary>
    /// Gets a specific enemy data object.
    /// </summary>
    public EnemyData GetEnemyData(UnitType enemyType)
    {
        for (int i = 0; i < enemiesData.Length; i++)
        {
            if (enemiesData[i].enemyType == enemyType)
            {
                return enemiesData[i];
            }
        }
        Debug.LogWarning("Could not find enemy data : " + enemyType);
        return null;
    }

    /// <summary>
    /// Needs both no live enemies and no wave entries with units left to spawn. Bonus units in
    /// aliveEnemies also count as live enemies here.
    /// </summary>
    public bool HasClearedAllEnemies()
    {
        return AliveEnemies.Count == 0 && GetRemainingEnemyInWaveIndexes().Count == 0;
    }

    /// <summary>
    /// True when everything is cleared, or when every live enemy is a boss unit. A single live
    /// non-boss enemy makes it false.
    /// </summary>
    public bool HasClearedAllNonBossEnemies()
    {
        bool hasCleared = HasClearedAllEnemies();
        if (!hasCleared)
        {
            // check non-boss enemies that's alive
            hasCleared = true;
            for (int i = 0; i < AliveEnemies.Count; i++)
            {
                MovingEnemyObject enemy = AliveEnemies[i].GetComponent<MovingEnemyObject>();
                if (!IsBossUnit(enemy.EnemyData.enemyType))
                {
                    hasCleared = false;
                    break;
                }
            }
        }
        return hasCleared;
    }

    public bool HasClearedAllLoot()
    {
        return aliveLoot.Count == 0;
    }

    /// <summary>
    /// Returns the indices of wave entries whose amount is still above zero. An empty result means
    /// the per-type counts are used up.
    /// </summary>
    private List<int> GetRemainingEnemyInWaveIndexes()
    {
        List<int> remainingEnemyAmounts = new List<int>();
        for (int i = 0; i < enemiesInWave.Count; i++)
        {
            if (enemiesInWave[i].amount > 0)
            {
                remainingEnemyAmounts.Add(i);
            }
        }

        return remainingEnemyAmounts;
    }

    // Used before scene is destroyed
    public void CleanUp()
    {
        // Each enemy gets its own cleanup before the list is emptied.
        foreach (GameObject enemy in aliveEnemies)
        {
            MovingEnemyObject moving = enemy.GetComponent<MovingEnemyObject>();
            moving.CleanUp();
            moving.ClearObject();
        }
        aliveEnemies.Clear();
    }

    /// <summary>
    /// Unity's bool conversion is false for both null and destroyed objects, so those count as not
    /// alive, as does a live object whose IsDead flag is set.
    /// </summary>
    public bool IsEnemyAlive(GameObject enemy)
    {
        if (enemy)
        {
            MovingEnemyObject movingObject = enemy.GetComponent<MovingEnemyObject>();
            if (!movingObject.IsDead)
            {
                return true;
            }
        }
        return false;
    }

    #region boss specials
    /// <summary>
    /// Linear lookup. Returns null for any special not added in PopulateBossSpecials.
    /// </summary>
    private BossSpecial GetBossSpecial(EBossSpecial type)
    {
        for (int i = 0; i < bossSpecials.Count; i++)
        {
            if (bossSpecials[i].bossSpecialType == type)
            {
                return bossSpecials[i];
            }
        }
        return null;
    }

    /// <summary>
    /// active counts how many sources currently hold the special. The alert is shown only on the
    /// change from 0 to 1 and hidden when the count returns to 0. For example, two Repair bosses
    /// give 0→1 (alert shown) and 1→2 (no change); their deaths give 2→1 (no change) and 1→0 (alert
    /// hidden).
    /// </summary>
    public void SetSpecialActive(EBossSpecial special, bool active)
    {
        BossSpecial bossSpecial = GetBossSpecial(special);
        int oldValue = bossSpecial.active;
        bossSpecial.active += active ? 1 : -1;

        // we should show alert!
        if (oldValue == 0 && active)
        {
            ShowSpecialAlert(special, true);
        }
        // we should remove alert!
        else if (bossSpecial.active == 0)
        {
            ShowSpecialAlert(special, false);
        }
    }

    /// <summary>
    /// time is the repeat interval and value is the strength of the effect. nextTimer is reset only
    /// when no countdown is pending, so calling this again does not restart a running countdown.
    /// </summary>
    public void SetSpecial(EBossSpecial special, float time, float value)
    {
        BossSpecial bossSpecial = GetBossSpecial(special);
        bossSpecial.time = time;
        if (bossSpecial.nextTimer <= 0.0f)
        {
            bossSpecial.nextTimer = time;
        }
        bossSpecial.value = value;
    }

    /// <summary>
    /// Only Repair has an effect here: it heals every enemy that is still alive by the special's
    /// value each time its timer fires.
    /// </summary>
    private void RunSpecial(EBossSpecial special)
    {
        switch (special)
        {
            case EBossSpecial.Repair:
                for (int i = 0; i < aliveEnemies.Count; i++)
                {
                    bool isAlive = IsEnemyAlive(aliveEnemies[i]);
                    if (isAlive)
                    {
                        aliveEnemies[i].GetComponent<MovingEnemyObject>().Heal(GetBossSpecial(special).value);
                    }
                }
                break;
            case EBossSpecial.Shield:

                break;
            case EBossSpecial.JamRadar:

                break;
        }
    }

    /// <summary>
    /// Returns false instead of throwing for any special that was never registered.
    /// </summary>
    public bool IsSpecialActive(EBossSpecial special)
    {
        BossSpecial bossSpecial = GetBossSpecial(special);
        return bossSpecial != null && GetBossSpecial(special).active > 0;
    }

    public float GetSpecialValue(EBossSpecial special)
    {
        BossSpecial bossSpecial = GetBossSpecial(special);
        if (bossSpecial != null)
        {
            return GetBossSpecial(special).value;
        }
        return 0.0f;
    }

    /// <summary>
    /// A special ticks only while it is held and has a positive interval. For example, with time =
    /// 2 the first heal comes once nextTimer drops below zero, and then every 2 seconds after that.
    /// </summary>
    public void UpdateSpecials()
    {
        //gets called in update of this class
        for (int i = 0; i < bossSpecials.Count; i++)
        {
            if (bossSpecials[i].active > 0 && bossSpecials[i].time > 0.0f)
            {
                bossSpecials[i].nextTimer -= Time.deltaTime;
                if (bossSpecials[i].nextTimer < 0.0f)
                {
                    bossSpecials[i].nextTimer = bossSpecials[i].time;
                    RunSpecial(bossSpecials[i].bossSpecialType);
                }
            }
        }
    }
    #endregion boss specials

    #region multipliers
    /// <summary>
    /// Rank multiplier, then the boss factor for ranked bosses only, then the difficulty
    /// multiplier. With the defaults, an Elite boss on Hard gives 2.0 * 0.5 * 1.0 = 1.0, and a
    /// Veteran non-boss on Normal gives 1.5.
    /// </summary>
    public float GetEnemyHealthMaxRankMultiplier(EEnemyRank enemyRank, bool isBoss)
    {
        float multiplier = 1.0f;
        switch (enemyRank)
        {
            case EEnemyRank.Hero:
                multiplier = enemyRankInfo.heroHealthMaxMultiplier;
                break;
            case EEnemyRank.Elite:
                multiplier = enemyRankInfo.eliteHealthMaxMultiplier;
                break;
            case EEnemyRank.Veteran:
                multiplier = enemyRankInfo.veteranHealthMaxMultiplier;
                break;
            case EEnemyRank.Normal:
            default:
                multiplier = 1.0f;
                break;
        }

        // A Normal-rank boss keeps 1.0, and bossHealthMaxMultiplier applies only to ranked bosses.
        if (enemyRank != EEnemyRank.Normal)
        {
            // super stronk
            if (isBoss)
            {
                multiplier *= enemyRankInfo.bossHealthMaxMultiplier;
            }
        }

        switch (UnitySingleton<ChallengeController>.Instance.GetCurrentChallengeDifficulty())
        {
            case EGameDifficulty.Insane:
                multiplier *= insaneEnemyHealthMultiplier;
                break;
            case EGameDifficulty.Hard:
                multiplier *= hardEnemyHealthMultiplier;
                break;
            case EGameDifficulty.Normal:
            default:
                multiplier *= normalEnemyHealthMultiplier;
                break;
        }
        return multiplier;
    }

    /// <summary>
    /// Rank speed factor multiplied by the difficulty multiplier. With the defaults, a Hero on
    /// Insane gives 1.6 * 1.0 = 1.6.
    /// </summary>
    public float GetEnemySpeedRankMultiplier(EEnemyRank enemyRank)
    {
        float multiplier = 1.0f;
        switch (enemyRank)
        {
            case EEnemyRank.Hero:
                multiplier = enemyRankInfo.heroSpeedMultiplier;
                break;
            case EEnemyRank.Elite:
                multiplier = enemyRankInfo.eliteSpeedMultiplier;
                break;
            case EEnemyRank.Veteran:
                multiplier = enemyRankInfo.veteranSpeedMultiplier;
                break;
            case EEnemyRank.Normal:
            default:
                multiplier = 1.0f;
                break;
        }

        switch (UnitySingleton<ChallengeController>.Instance.GetCurrentChallengeDifficulty())
        {
            case EGameDifficulty.Insane:
                multiplier *= insaneEnemySpeedMultiplier;
                break;
            case EGameDifficulty.Hard:
                multiplier *= hardEnemySpeedMultiplier;
                break;
            case EGameDifficulty.Normal:
            default:
                multiplier *= normalEnemySpeedMultiplier;
                break;
        }
        return multiplier;
    }

    /// <summary>
    /// Score depends on rank only, with no difficulty factor. Normal, and any unknown rank, gives
    /// 1.
    /// </summary>
    public float GetEnemyScoreRankMultiplier(EEnemyRank enemyRank)
    {
        switch (enemyRank)
        {
            case EEnemyRank.Hero:
                return enemyRankInfo.heroScoreMultiplier;
            case EEnemyRank.Elite:
                return enemyRankInfo.eliteScoreMultiplier;
            case EEnemyRank.Veteran:
                return enemyRankInfo.veteranScoreMultiplier;
            case EEnemyRank.Normal:
            default:
                return 1.0f;
        }
    }
    #endregion multipliers

    #region structs and enums

    /// <summary>
    /// Serializable so the values appear and can be edited in the inspector. Each rank's spawn
    /// chance is base + per-round value * round index, compared against a roll from 1 to 100, so
    /// values of 100 or more mean a certain spawn.
    /// </summary>
    [System.Serializable]
    public class EnemyRankInfo
    {
        public float veteranHealthMaxMultiplier = 1.5f;
        public float veteranSpeedMultiplier = 1.2f;
        public float veteranScoreMultiplier = 1.5f;
        public int veteranBaseSpawnPercentage = 6;
        public int veteranSpawnPercentagePerRound = 50;

        public float eliteHealthMaxMultiplier = 2.0f;
        public float eliteSpeedMultiplier = 1.4f;
        public float eliteScoreMultiplier = 2.0f;
        public int eliteBaseSpawnPercentage = 3;
        public int eliteSpawnPercentagePerRound = 25;

        public float heroHealthMaxMultiplier = 2.5f;
        public float heroSpeedMultiplier = 1.6f;
        public float heroScoreMultiplier = 2.5f;
        public int heroBaseSpawnPercentage = 1;
        public int heroSpawnPercentagePerRound = 10;

        public float bossHealthMaxMultiplier = 0.5f;
    }

    /// <summary>
    /// State for one boss special type: a holder count, a repeat countdown, the interval and the
    /// effect strength. One instance per type is kept in bossSpecials.
    /// </summary>
    public class BossSpecial
    {
        public EBossSpecial bossSpecialType;
        public int active;                      // active remains >= 0, as it is a counter to how many boss units are still alive
        public float nextTimer;                 // dt timer
        public float time;                      // time for running effect (basically timerMax)
        public float value;                     // value to give for this effect

        public BossSpecial(EBossSpecial bossSpecialType)
        {
            this.bossSpecialType = bossSpecialType;
            this.active = 0;
            this.nextTimer = 0.0f;
            this.time = 0.0f;
            this.value = 0.0f;
        }
    }

    /// <summary>
    /// Numbered in ascending order of strength.
    /// </summary>
    public enum EEnemyRank
    {
        Normal = 0,
        Veteran = 1,
        Elite = 2,
        Hero = 3
    }

    public enum EEnemyOrientation
    {
        North,
        East,
        South,
        West,
    }
    #endregion structs and enums
}
