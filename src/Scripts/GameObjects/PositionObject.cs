/*
 * A scene object that exposes the path node assigned to it in the inspector.
 */
using UnityEngine;

public class PositionObject : MonoBehaviour {

    [SerializeField] private PathNode node;

    public PathNode Node {
        get { return this.node; }
    }
}
