/*
 * Unity asset holding one achievement's settings: its ID, its nameID, the kind of count it tracks
 * and the goal that count must reach.
 */
using UnityEngine;

namespace GameData {
    
    public class AchievementData : ScriptableObject {

        public int achievementID;
        public string nameID;
        public EAchievementType achievementType;
        public int goal;

        public enum EAchievementType {
            Shots
        }

        public enum EAchievementOverride {
            Progress
        }
    }
}
