/*
 * Adds nothing to PositionObject; it gives weapon positions their own component type.
 */
using UnityEngine;

public class WeaponPositionObject : PositionObject {
}
