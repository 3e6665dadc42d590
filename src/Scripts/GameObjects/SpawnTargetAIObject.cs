using UnityEngine;

/// <summary>
/// Adds nothing to SpawnObject. Only its distinct type sets it apart.
/// </summary>
public class SpawnTargetAIObject : SpawnObject {
    // only for AI aiming behavior
}
