using UnityEngine;

public class EnemyData : ScriptableObject {

    public GameUtils.UnitType enemyType;
    public GameUtils.EMovementType movementType;
    public GameUtils.ETargetBaseType targetBaseType;
    public EnemyAttributes attributes;
}
