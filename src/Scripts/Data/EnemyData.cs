using UnityEngine;

public class EnemyData : ScriptableObject {

    public GameUtils.UnitType enemyType;
    public GameUtils.EMovementType movementType;
    public GameUtils.ETargetBaseType targetBaseType;
    public EnemyAttributes attributes;
    public Sprite sprite;
    public bool isAirUnit;

    // what a boss unit does while it lives (see GameUtils.IsBossUnit)
    public GameUtils.EBossSpecial bossSpecial;
    public float specialTime;
    public float specialValue;
}
