/*
 * A scene object that marks a point in a graph of nodes: each node has a type (normal, start or
 * end) and a list of linked nodes that callers can edit.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathNode : MonoBehaviour {

    [SerializeField] private PathNodeType nodeType = PathNodeType.NORMAL;
    [SerializeField] private List<PathNode> connectedNodes = new List<PathNode>();

    public PathNodeType NodeType {
        get { return this.nodeType; }
        set { this.nodeType = value; }
    }

    public List<PathNode> ConnectedNodes {
        get { return this.connectedNodes; }
    }

    public enum PathNodeType {
        NORMAL,
        START,
        END
    }
}
