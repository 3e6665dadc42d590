/*
 * Unity asset holding a weapon's settings: its baseID, name, unlock level and price, the sprites
 * and textures for its whole and destroyed states, its fire and empty sounds, and its combat
 * numbers. Several stats sit next to a matching field named PerUpgradeLvl, such as maxHealth with
 * healthPerUpgradeLvl, radius with explosionRadiusPerUpgradeLvl and sightRadius with
 * sightRadiusPerUpgradeLvl.
 */
using UnityEngine;

namespace GameData {
    
    public class WeaponData : ScriptableObject {

        public GameUtils.BaseID baseID;
        public string baseNameID;
        public int unlockLvl;
        public int unlockPrice;

        public Sprite baseImage;
        public Sprite weapon3DImage;
        public Sprite weaponImageTop;
        public Sprite weaponImageBottom;
        public Texture2D weaponTopDestroyedTexture;
        public Texture2D weaponBottomDestroyedTexture;
        public AudioClip fireSound;
        public AudioClip emptySound;

        public float maxHealth;
        public float healthPerUpgradeLvl;
        public float speed;
        public float projectileSpeedPerUpgradeLvl;
        public float groundPower;
        public float airPower;
        public float damageMultiplier;
        public float radius;
        public float explosionRadiusPerUpgradeLvl;
        public float regeneration;
        public float regenSpeedPerUpgradeLvl;
        public int startingAmmo;
        public float startingAmmoPerUpgradeLvl;
        public float sightRadius;
        public float sightRadiusPerUpgradeLvl;
        public float cooldown;
    }
}
