/*
 * Drives a building base. InitBuildingData copies stats, sprites and consumable settings from a
 * BuildingData and sets up the production panel. After that, each successful Update counts a
 * production timer down, and when it runs out a loot item of the building's consumable type is
 * spawned at the building's position. The period is the base production time scaled by the current
 * challenge difficulty, and production only advances once WeaponController reports that weapons
 * are placed. A ready counter shared by SpawnConsumable and ManageConsumableProductionUIVisibility
 * hides the production panel while any produced consumable is outstanding.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class BuildingObject : BaseObject
{
    /// <summary>
    /// Applied to every RawImage of the canvas created in BaseDestroyed.
    /// </summary>
    private Texture2D buildingDestroyedTexture;

    /// <summary>
    /// EConsumable.Count means the building produces nothing; see InitConsumableProduction.
    /// </summary>
    private GameUtils.EConsumable consumableProduction;
    private float consumableLifeTime;
    private float consumableTimeProduction;
    /// <summary>
    /// Seconds left until the next spawn; it counts down from the difficulty-scaled period and
    /// keeps any overshoot when it wraps.
    /// </summary>
    private float consumableProductionTimer;
    private Image consumableProductionRadialBar;
    private GameObject consumableProductionPanel;

    /// <summary>
    /// Number of produced consumables still outstanding; the production panel is visible only while
    /// this is exactly zero.
    /// </summary>
    private int consumableReadyAmount;


    public GameUtils.EConsumable ConsumableProduction { get { return this.consumableProduction; } }


    public override bool Update()
    {
        // When the base update fails, production does not advance this frame.
        if (!base.Update())
        {
            return false;
        }

        UpdateTimeProduction();

        return true;
    }

    protected override bool InitBase()
    {
        // Returns false without running the base initialization until both controllers report
        // ready.
        if (!UnitySingleton<BaseController>.Instance.Initialized ||
            !UnitySingleton<BuildingController>.Instance.Initialized)
        {
            return false;
        }

        base.InitBase();

        return true;
    }

    public void InitBuildingData(BuildingData buildingData)
    {
        GameUtils.GetChildGameObject(this.gameObject, "BuildingIcon", false).GetComponent<SpriteRenderer>().sprite = buildingData.baseImage;
        this.buildingDestroyedTexture = buildingData.buildingDestroyedTexture;
        this.baseID = buildingData.baseID;
        // Health starts full at the configured maximum.
        this.MaxHealth = this.health = buildingData.maxHealth;
        this.SightRadius = buildingData.sightRadius;

        this.consumableLifeTime = buildingData.consumableLifeTime;
        this.consumableProduction = buildingData.consumableProduction;
        this.consumableTimeProduction = buildingData.consumableTimeProduction;
        // The same sprite goes on the static icon and on ConsumableRegen, which
        // InitConsumableProduction then uses as the radial countdown bar.
        GameUtils.GetChildGameObject(this.gameObject, "ConsumableImage", false).GetComponent<Image>().sprite = buildingData.consumableImage;
        GameUtils.GetChildGameObject(this.gameObject, "ConsumableRegen", false).GetComponent<Image>().sprite = buildingData.consumableImage;

        this.baseName = GameUtils.GetChildGameObject(this.gameObject, "BaseName", false).GetComponent<Text>();
        this.baseName.text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString(buildingData.baseNameID);

        // Runs last because it reads consumableProduction and consumableTimeProduction, which are
        // set above.
        InitConsumableProduction();
    }

    private void InitConsumableProduction()
    {
        this.consumableProductionPanel = GameUtils.GetChildGameObject(this.gameObject, "ConsumablePanel", false);

        // Count is used as the no-production value: the panel is hidden and the timer is not armed
        // here.
        if (this.consumableProduction == GameUtils.EConsumable.Count)
        {
            this.consumableProductionPanel.SetActive(false);
        }
        else
        {
            this.consumableProductionPanel.SetActive(true);
            this.consumableProductionRadialBar = GameUtils.GetChildGameObject(this.consumableProductionPanel, "ConsumableRegen", false).GetComponent<Image>();
            // A full bar matches a full timer; UpdateProductionRadialBar drains it toward zero.
            this.consumableProductionRadialBar.fillAmount = 1;
            this.consumableProductionTimer = GetConsumableTimeProductionWithDifficulty();
        }

        this.consumableReadyAmount = 0;
    }

    private void UpdateTimeProduction()
    {
        // Nothing is produced before weapons are placed, so the timer and the bar stay frozen.
        if(!UnitySingleton<WeaponController>.Instance.WeaponsPlaced())
        {
            return;
        }

        // A timer at or below zero is never restarted here, so a building whose timer was not
        // armed never produces.
        if (this.consumableProductionTimer > 0)
        {
            this.consumableProductionTimer -= Time.deltaTime;

            if (this.consumableProductionTimer <= 0)
            {
                SpawnConsumable();

                // Adding the period instead of assigning it keeps the overshoot: with a 10 s
                // period and 0.05 s left, a 0.1 s frame leaves -0.05, which becomes 9.95.
                this.consumableProductionTimer += GetConsumableTimeProductionWithDifficulty();
            }

            UpdateProductionRadialBar();
        }
    }

    private void UpdateProductionRadialBar()
    {
        // Fill runs from 1 down to 0 over each period; for example, 2.5 s left of a 10 s period
        // gives 0.25. The divisor is recomputed on every call, so a difficulty change rescales the
        // bar.
        this.consumableProductionRadialBar.fillAmount = this.consumableProductionTimer / GetConsumableTimeProductionWithDifficulty();
    }

    public void SpawnConsumable()
    {
        GameObject lootClone = UnitySingleton<LootController>.Instance.GetLootFromPool();
        // The pooled loot appears on the building itself.
        lootClone.transform.position = transform.position;

        //Initialize loot values
        lootClone.GetComponent<LootObject>().Init(ConvertConsumableToLootType(this.consumableProduction), this.consumableLifeTime, false);

        UnitySingleton<AudioManager>.Instance.PlaySound(AudioManager.ESoundType.ConsumableProduced);

        // Counting this item as outstanding hides the production panel.
        ManageConsumableProductionUIVisibility(1);
    }

    public void ManageConsumableProductionUIVisibility(int consumableReadyToAdd)
    {
        // Positive values add outstanding items and negative values remove them; the panel shows
        // again only when the total returns to exactly zero.
        this.consumableReadyAmount += consumableReadyToAdd;

        this.consumableProductionPanel.SetActive(this.consumableReadyAmount == 0);
    }

    private LootObject.ELootType ConvertConsumableToLootType(GameUtils.EConsumable consumableType)
    {
        // Repair and any value not listed, including Count, map to the Repair loot type.
        switch(consumableType)
        {
            case GameUtils.EConsumable.OhShit:
                return LootObject.ELootType.OhShit;

            case GameUtils.EConsumable.Pulse:
                return LootObject.ELootType.Pulse;

            case GameUtils.EConsumable.Reload:
                return LootObject.ELootType.Reload;

            case GameUtils.EConsumable.Slower:
                return LootObject.ELootType.Slower;

            case GameUtils.EConsumable.Repair:
            default:
                return LootObject.ELootType.Repair;
        }
    }

    private float GetConsumableTimeProductionWithDifficulty()
    {
        // The multiplier depends on the current challenge difficulty; for example, a 20 s base
        // with a multiplier of 0.5 gives a 10 s period.
        return this.consumableTimeProduction * GameUtils.GetConsumableProductionTimeMultiplier(UnitySingleton<ChallengeController>.Instance.GetCurrentChallengeDifficulty());
    }

    #region Base methods

    /// <summary>
    /// Spawns the BaseDestroyedCanvas resource at the building's position, parented to the scene
    /// object named Bases.
    /// </summary>
    protected override void BaseDestroyed(float value)
    {
        // The base handling runs first, then the destroyed canvas is added.
        base.BaseDestroyed(value);

        //BaseDestroyed Canvas
        GameObject baseDestCanvasClone = (GameObject)Instantiate(Resources.Load("BaseDestroyedCanvas"), transform.position, Quaternion.identity, GameObject.Find("Bases").transform);
        // Every RawImage in the spawned canvas, at any depth, shows the building's destroyed
        // texture.
        RawImage[] rawImageCloneArray = baseDestCanvasClone.GetComponentsInChildren<RawImage>();
        foreach (RawImage rawImageClone in rawImageCloneArray)
        {
            rawImageClone.texture = this.buildingDestroyedTexture;
        }
    }

    #endregion
}
