/*
 * Unity asset describing a pack: the currency and price, the kind of pack, an image, the prize
 * amount, a weaponID (NONE by default) and a booster type.
 */
using UnityEngine;

namespace GameData {
    
    public class PackData : ScriptableObject {

        public GameUtils.ECurrencyType currencyType;
        public float packPrice;
        public EPackType packType;
        public GameUtils.BaseID weaponID = GameUtils.BaseID.NONE;
        public Sprite packImage;
        public int prizeAmount;
        public BoosterController.EBoosterPackType boosterType;

        public enum EPackType {
            WeaponUpgrade,
            Support,
            Booster
        }
    }
}
