/*
 * Runs a pooled, clickable loot pickup. Init sets its type, icon, ring color and lifetime,
 * optionally registers it with EnemyController and records a lootSpawned event through DDNA;
 * Update counts the lifetime down and clears the object when it runs out. Clicking collects it: a
 * lootCollected event is recorded, the reward for the type is granted through the matching
 * controller, a sound plays and the object is cleared. ClearObject is the shared exit for both
 * paths, unregistering the loot, pooling it and asking WaveController whether the waves are
 * cleared.
 */
using DeltaDNA;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class LootObject : MonoBehaviour
{
    private Button lootButton;
    private ELootType lootType;
    /// <summary>
    /// Seconds left before the loot disappears uncollected.
    /// </summary>
    private float lifeTimer;

    private void Awake()
    {
        this.lootButton = GetComponentInChildren<Button>();

        // Awake runs once per instance, so pooled reuse does not stack listeners.
        this.lootButton.onClick.AddListener(() => this.LootButtonClicked());
    }

    public void Init(ELootType lootType, float lifeTime, bool registerLoot)
    {
        // Loot produced by buildings passes false, as in BuildingObject.SpawnConsumable.
        if (registerLoot)
        {
            UnitySingleton<EnemyController>.Instance.RegisterLoot(this.gameObject);
        }

        this.lootType = lootType;
        GameUtils.GetChildGameObject(this.gameObject, "LootImage", false).GetComponent<Image>().sprite = GetLootIcon(lootType);

        GameObject targetOut = GameUtils.GetChildGameObject(this.gameObject, "targetOut", false);
        // Every Image under targetOut, at any depth, gets the type's color.
        foreach (Image image in targetOut.GetComponentsInChildren<Image>())
        {
            image.color = GetLootColor(lootType);
        }

        this.lifeTimer = lifeTime;

        // Recorded on each Init, so a reused pooled instance logs a new spawn every time.
        GameEvent lootSpawnedEvent = new GameEvent("lootSpawned")
            .AddParam("lootType", lootType.ToString())
            .AddParam("sceneName", SceneManager.GetActiveScene().name)
            .AddParam("waveNumber", UnitySingleton<WaveController>.Instance.CurrentWaveIndex);
        DDNA.Instance.RecordEvent(lootSpawnedEvent);
    }

    private void Update()
    {
        // A lifetime of 0 or less clears the loot on its first Update.
        this.lifeTimer -= Time.deltaTime;

        if (this.lifeTimer <= 0)
        {
            ClearObject();
        }
    }

    #region Private methods

    //Buttons event handles
    private void LootButtonClicked()
    {
        CollectLoot();
    }

    private void CollectLoot()
    {
        GameEvent lootCollectedEvent = new GameEvent("lootCollected")
            .AddParam("lootType", this.lootType.ToString())
            .AddParam("sceneName", SceneManager.GetActiveScene().name)
            .AddParam("waveNumber", UnitySingleton<WaveController>.Instance.CurrentWaveIndex);
        DDNA.Instance.RecordEvent(lootCollectedEvent);

        int lootValue;

        switch (this.lootType)
        {
            case ELootType.Credits:
                // The amount is rolled for the current challenge difficulty.
                lootValue = UnitySingleton<LootController>.Instance.creditLootValues.RollLootValue(UnitySingleton<ChallengeController>.Instance.GetCurrentChallengeDifficulty());
                UnitySingleton<WaveController>.Instance.RecordCredits(lootValue, GameUtils.CreditsSource.LootReward);
                if (UnitySingleton<BoosterController>.Instance.BoosterTypeActive(BoosterController.EBoosterPackType.Credits))
                {
                    // The booster adds the rounded-up difference: 10 credits with lootCredits 1.5
                    // gives ceil(15) - 10 = 5 extra, recorded under its own source, and then 15 is
                    // added in total.
                    int boosterLootCredits = Mathf.CeilToInt(lootValue * UnitySingleton<BoosterController>.Instance.lootCredits) - lootValue;
                    UnitySingleton<WaveController>.Instance.RecordCredits(boosterLootCredits, GameUtils.CreditsSource.BoosterLootReward);
                    lootValue += boosterLootCredits;
                }
                // The credits flying text rises from the loot's position.
                UnitySingleton<WaveController>.Instance.AddCredits(lootValue, transform.position, GameUtils.CreditsSource.LootReward, FlyingTextObject.EFlyingTextDirection.Up);
                break;

            case ELootType.Gold:
                lootValue = UnitySingleton<LootController>.Instance.goldLootValues.RollLootValue(UnitySingleton<ChallengeController>.Instance.GetCurrentChallengeDifficulty());
                UnitySingleton<WaveController>.Instance.AddGold(lootValue, transform.position, GameUtils.GoldSource.LootReward, FlyingTextObject.EFlyingTextDirection.Up);
                break;

            case ELootType.MatchBoost:
                UnitySingleton<BoosterController>.Instance.AwardBattleBoost(transform.position);
                break;

            case ELootType.Drone:
                UnitySingleton<ConsumableController>.Instance.ActivateDroneConsumable(transform.position);
                break;

            // The support types activate their consumable with true and tell BuildingController
            // which type was consumed; Credits, Gold, MatchBoost and Drone do not.
            case ELootType.OhShit:
                UnitySingleton<ConsumableController>.Instance.ActivateOhShitConsumable(true);
                UnitySingleton<BuildingController>.Instance.ConsumableConsumed(lootType);
                break;

            case ELootType.Pulse:
                UnitySingleton<ConsumableController>.Instance.ActivatePulseConsumable(true);
                UnitySingleton<BuildingController>.Instance.ConsumableConsumed(lootType);
                break;

            case ELootType.Reload:
                UnitySingleton<ConsumableController>.Instance.ActivateReloadConsumable(true);
                UnitySingleton<BuildingController>.Instance.ConsumableConsumed(lootType);
                break;

            case ELootType.Repair:
                UnitySingleton<ConsumableController>.Instance.ActivateRepairConsumable(true);
                UnitySingleton<BuildingController>.Instance.ConsumableConsumed(lootType);
                break;

            case ELootType.Slower:
                UnitySingleton<ConsumableController>.Instance.ActivateSlowerConsumable(true);
                UnitySingleton<BuildingController>.Instance.ConsumableConsumed(lootType);
                break;
        }

        UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.LootCollect);

        // Cleared on every collect, whatever the type.
        ClearObject();
    }

    private Sprite GetLootIcon(ELootType lootType)
    {
        // Any unlisted type leaves the icon null.
        Sprite ret = null;

        switch(lootType)
        {
            case ELootType.Credits:
                ret = (Sprite)Resources.Load("Images/LootCreditsIcon", typeof(Sprite));
                break;
            case ELootType.Gold:
                ret = (Sprite)Resources.Load("Images/LootGoldIcon", typeof(Sprite));
                break;
            case ELootType.MatchBoost:
                ret = (Sprite)Resources.Load("Images/LootMatchBoostIcon", typeof(Sprite));
                break;
            case ELootType.Drone:
                ret = (Sprite)Resources.Load("Images/LootDroneIcon", typeof(Sprite));
                break;
            case ELootType.OhShit:
                ret = (Sprite)Resources.Load("Images/LootMissileIcon", typeof(Sprite));
                break;
            case ELootType.Pulse:
                ret = (Sprite)Resources.Load("Images/LootPulseIcon", typeof(Sprite));
                break;
            case ELootType.Reload:
                ret = (Sprite)Resources.Load("Images/LootAmmoIcon", typeof(Sprite));
                break;
            case ELootType.Repair:
                ret = (Sprite)Resources.Load("Images/LootRepairIcon", typeof(Sprite));
                break;
            case ELootType.Slower:
                ret = (Sprite)Resources.Load("Images/LootSlowIcon", typeof(Sprite));
                break;
        }

        return ret;
    }

    private Color GetLootColor(ELootType lootType)
    {
        // Unlisted types stay white; Drone shares the support color with the consumable types.
        Color ret = Color.white;

        switch (lootType)
        {
            case ELootType.Credits:
                ret = GameUtils.COLOR_CYAN_CREDITS;
                break;
            case ELootType.Gold:
                ret = GameUtils.COLOR_YELLOW_GOLD;
                break;
            case ELootType.MatchBoost:
                ret = GameUtils.COLOR_GREEN_BOOST;
                break;
            case ELootType.Drone:
                ret = GameUtils.COLOR_RED_SUPPORT;
                break;
            case ELootType.Pulse:
            case ELootType.Reload:
            case ELootType.Repair:
            case ELootType.Slower:
            case ELootType.OhShit:
                ret = GameUtils.COLOR_RED_SUPPORT;
                break;
        }

        return ret;
    }

    #endregion

    #region Public Methods

    public void ClearObject()
    {
        // Unregisters the loot even when it was created with registerLoot false.
        UnitySingleton<EnemyController>.Instance.UnregisterLoot(this.gameObject);
        UnitySingleton<LootController>.Instance.PutLootInPool(this.gameObject);
        // The wave check runs on every removal, whether the loot expired or was collected.
        UnitySingleton<WaveController>.Instance.CheckIfClearedWaves();
    }

    #endregion

    #region HELPERS

    /// <summary>
    /// Explicit values fix the integer behind each type.
    /// </summary>
    public enum ELootType
    {
        Credits = 0,
        Gold = 1,
        MatchBoost = 2,
        Drone = 3,
        Pulse = 4,
        Reload = 5,
        Repair = 6,
        Slower = 7,
        OhShit = 8,
    }

    #endregion

}
