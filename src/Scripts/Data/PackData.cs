using UnityEngine;

namespace GameData {
    
    public class PackData : ScriptableObject {

        public GameUtils.ECurrencyType currencyType;
        public float packPrice;
    }
}
