/*
 * Unity asset holding a building's settings: its baseID, name, images, health and sight radius,
 * and the consumable it produces with that consumable's lifetime and production time.
 */
using UnityEngine;

public class BuildingData : ScriptableObject {

    public GameUtils.BaseID baseID;
    public string baseNameID;
    public Sprite baseImage;
    public Texture2D buildingDestroyedTexture;
    public float maxHealth;
    public float sightRadius;

    public GameUtils.EConsumable consumableProduction = GameUtils.EConsumable.Count;
    public Sprite consumableImage;
    public float consumableLifeTime;
    public float consumableTimeProduction;
}
