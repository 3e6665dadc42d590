/*
 * Marks a placement for a building, whose type is set in the Inspector and read through
 * BuildingType.
 */
using UnityEngine;

public class BuildingPositionObject : PositionObject
{
    [SerializeField]
    private GameUtils.BaseID buildingType;

    public GameUtils.BaseID BuildingType { get { return this.buildingType; } }
}
