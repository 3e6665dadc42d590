/*
 * Finds routes over the scene's PathNode graph. FindNodes runs once, on first use: it collects the
 * start and end nodes and makes every connection two-way, so FindPath can follow links in either
 * direction. FindPath is Dijkstra's algorithm, using the straight-line distance between node
 * positions as each edge's cost.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFindingController : UnitySingleton<PathFindingController> {
	
	private List<PathNode> startNodes;
	private List<PathNode> endNodes;
	
	public List<PathNode> StartNodes {
		get {
			FindNodes();
			return this.startNodes;
		}
	}
	
	public List<PathNode> EndNodes {
		get {
			FindNodes();
			return this.endNodes;
		}
	}
	
	private void FindNodes() {
		// The node lists are built once and kept, so nodes added to the scene later are not picked
		// up.
		if (this.startNodes != null) {
			return;
		}
		this.startNodes = new List<PathNode>();
		this.endNodes = new List<PathNode>();
		foreach (PathNode node in FindObjectsOfType<PathNode>()) {
			// a connection goes either way
			foreach (PathNode other in node.ConnectedNodes) {
				if (!other.ConnectedNodes.Contains(node)) {
					other.ConnectedNodes.Add(node);
				}
			}
			if (node.NodeType == PathNode.PathNodeType.START) {
				this.startNodes.Add(node);
			} else if (node.NodeType == PathNode.PathNodeType.END) {
				this.endNodes.Add(node);
			}
		}
	}
	
	/// <summary>
	/// A base is gone: enemies no longer head for its node.
	/// </summary>
	public void RemoveEndNode(PathNode node) {
		EndNodes.Remove(node);
	}
	
	/// <summary>
	/// The shortest path from start to end over the nodes' connections (either way), both included; null when there is none.
	/// </summary>
	public List<PathNode> FindPath(PathNode start, PathNode end) {
		FindNodes();
		Dictionary<PathNode, float> distances = new Dictionary<PathNode, float>();
		Dictionary<PathNode, PathNode> previous = new Dictionary<PathNode, PathNode>();
		List<PathNode> open = new List<PathNode>();
		distances[start] = 0.0f;
		open.Add(start);
		
		while (open.Count > 0) {
			// A linear scan picks the open node with the smallest distance. With non-negative
			// costs, that distance is final.
			PathNode current = open[0];
			foreach (PathNode node in open) {
				if (distances[node] < distances[current]) {
					current = node;
				}
			}
			open.Remove(current);
			if (current == end) {
				break;
			}
			
			foreach (PathNode neighbour in current.ConnectedNodes) {
				// Skips connections to destroyed nodes, which Unity compares equal to null.
				if (!neighbour) {
					continue;
				}
				// Take A at distance 0, B 3 units away and C 4 units away: B gets 3 and C gets 4.
				// If B and C are 2 apart, C through B would be 5, so C keeps 4.
				float distance = distances[current] + Vector3.Distance(current.transform.position, neighbour.transform.position);
				if (!distances.ContainsKey(neighbour) || distance < distances[neighbour]) {
					distances[neighbour] = distance;
					previous[neighbour] = current;
					if (!open.Contains(neighbour)) {
						open.Add(neighbour);
					}
				}
			}
		}
		
		if (!distances.ContainsKey(end)) {
			return null;
		}
		List<PathNode> path = new List<PathNode>();
		// Walks the previous links back from end. When start equals end, the loop never runs and
		// the path is just [start].
		for (PathNode node = end; node != start; node = previous[node]) {
			path.Insert(0, node);
		}
		path.Insert(0, start);
		return path;
	}
}
