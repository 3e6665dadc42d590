/*
 * Unity asset describing one challenge: its type, its difficulty, a weapon level limit (-1 by
 * default) and the waves fought in order. WaveController wins a battle after the last entry of
 * waves, except in a last stand, where the final entry is played again for every further round.
 */
using UnityEngine;

namespace GameData {
    
    public class ChallengeData : ScriptableObject {

        public int challengeID;
        public string nameID;
        public EChallengeType challengeType;
        public GameUtils.EGameDifficulty difficulty;
        public int weaponLvlLimit = -1;
        public WaveData2[] waves;

        public EChallengeType GetChallengeType() {
            return this.challengeType;
        }

        public enum EChallengeType {
            Mission,
            Operation,
            LastStand,
            Event,
            Daily
        }

        [System.Serializable]
        public class EnemyInfo {
            public GameUtils.UnitType type;
            public int amount;
            public int spawnPercentage;
        }

        [System.Serializable]
        public class WaveData2 {
            public EnemyInfo[] enemyInfo;
            /// <summary>
            /// In a last stand, WaveController counts a round as cleared once no enemy is alive and
            /// at least this many wave enemies have been cleared.
            /// </summary>
            public int enemyAmount;
            public bool EnemyOrientationNorth;
            public bool EnemyOrientationEast;
            public bool EnemyOrientationSouth;
            public bool EnemyOrientationWest;
        }
    }
}
