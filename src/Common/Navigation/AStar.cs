/*
 * Runs a best-first search over nodes that refer to their neighbours by integer Id. AStarPath
 * indexes the nodes by Id and hands the end node to each node's Initialize. Process then keeps
 * expanding the open node with the lowest Score, moving it from the open list to the closed list,
 * until it has expanded the end node itself. Subclasses do the cost work in ProcessNode and
 * EstimateCostToDestination and set Parent, and the route is read back through Parent links from
 * the end node.
 */
using System;
using System.Collections.Generic;
using Common.Linq;

namespace Common.Navigation {
    /// <summary>
    /// Base class for nodes used during pathfinding
    /// </summary>
    public abstract class AStarNode : IEquatable<AStarNode>, IComparable<AStarNode> {
        /// <summary>
        /// Each setter of Cost and Estimation recomputes Score, so Score always equals their sum;
        /// Cost 7 and Estimation 5 give Score 12.
        /// </summary>
        private int cost;
        private int estimation;

        public AStarNode(int uniqueId) {
            this.Id = uniqueId;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        /// <summary>
        /// The node's unique identifier
        /// </summary>
        public int Id { get; private set; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        /// <summary>
        /// The connected nodes
        /// </summary>
        public int[] Connections { get; set; }

        /// <summary>
        /// Set only by subclasses; Path follows these links back from the end node, so each node on
        /// the route needs it set once Process returns.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        /// <summary>
        /// The parent node this one was pulled from during pathfinding
        /// </summary>
        public AStarNode Parent { get; protected set; }

        /// <summary>
        /// Known cost (distance) to this node from the start
        /// </summary>
        public int Cost {
            get { return cost; }
            protected set {
                cost = value;
                Score = Cost + Estimation;
            }
        }

        /// <summary>
        /// Estimated cost (distance) to the end node
        /// </summary>
        public int Estimation {
            get { return estimation; }
            protected set {
                estimation = value;
                Score = Cost + Estimation;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        /// <summary>
        /// Total cost (Cost + Estimation)
        /// </summary>
        public int Score { get; private set; }

        /// <summary>
        /// Receive the target node as an argument before processing
        /// </summary>
        public abstract void Initialize(AStarNode targetNode);

        /// <summary>
        /// Estimate the travel time from this node to the target
        /// </summary>
        public abstract int EstimateCostToDestination(AStarNode targetNode);

        /// <summary>
        /// Create estimate to target and do work for adding cost
        /// </summary>
        public abstract void ProcessNode(AStarNode targetNode);

        /// <summary>
        /// Equality and hashing go by Id alone, and List.Contains in AStarPath uses this equality
        /// to find nodes.
        /// </summary>
        public override bool Equals(object obj) {
            if(!(obj is AStarNode)) return false;
            return Id.Equals((obj as AStarNode).Id);
        }

        public bool Equals(AStarNode other) {
            if(other == null) return false;
            return Id.Equals(other.Id);
        }

        public override int GetHashCode() {
            return Id;
        }

        /// <summary>
        /// Orders by Score only, so Enumerable.Min in Process picks the lowest-Score open node; a
        /// null other compares as 0.
        /// </summary>
        public int CompareTo(AStarNode other) {
            return other != null ? Score.CompareTo(other.Score) : 0;
        }
    }
    
    /// <summary>
    /// Not Used?
    /// </summary>
    [Obsolete("Not used?")]
    public class AStarPath {
        public AStarNode[] Nodes;

        private Dictionary<int, AStarNode> nodes;
        private List<AStarNode> openList;
        private List<AStarNode> closedList;

        /// <summary>
        /// Dictionary.Add throws when two nodes share an Id.
        /// </summary>
        public AStarPath(AStarNode[] nodeList) {
            Nodes = nodeList;
            nodes = new Dictionary<int, AStarNode>(nodeList.Length);
            foreach(var nodeFromNodeList in nodeList) nodes.Add(nodeFromNodeList.Id, nodeFromNodeList);
        }

        public IEnumerable<AStarNode> Path(AStarNode start, AStarNode end) {
            if(!nodes.ContainsKey(start.Id)) throw new Exception("Start node not found!");
            if(!nodes.ContainsKey(end.Id)) throw new Exception("End node not found!");

            // Equal Ids return a two-element array without searching.
            if(start.Id == end.Id) return new[] { start, end };

            var nodesEnumerator = nodes.GetEnumerator();

            while(nodesEnumerator.MoveNext()) {
                var current = nodesEnumerator.Current;
                current.Value.Initialize(end);
            }

            openList = new List<AStarNode>();
            closedList = new List<AStarNode>();
            openList.Add(start);

            Process(start, end);

            var result = new List<AStarNode>();
            result.Add(end);
            var temp = end;

            // Adds each Parent after end until it adds the very instance passed as start (a
            // reference comparison, not by Id), then reverses; for start, A, end the list is built
            // as end, A, start.
            do {
                result.Add(temp.Parent);
                temp = temp.Parent;
            } while(temp != start);

            result.Reverse();

            return result;
        }

        /// <summary>
        /// For each neighbour not yet closed, child.ProcessNode(parent) runs. A neighbour that was
        /// already open stops there, while a newly opened one also gets parent.ProcessNode(child)
        /// when parent.Cost exceeds parent.EstimateCostToDestination(child).
        /// </summary>
        private void Process(AStarNode parent, AStarNode destination) {
            foreach(int childId in parent.Connections) {
                // An Id in Connections that is not in the node set throws KeyNotFoundException.
                var child = nodes[childId];

                if(closedList.Contains(child)) continue;

                child.ProcessNode(parent);

                if(openList.Contains(child)) continue;

                openList.Add(child);

                if(parent.Cost <= parent.EstimateCostToDestination(child)) continue;

                parent.ProcessNode(child);
            }

            // Removing the node before taking Min keeps it from being chosen again; each expansion
            // adds one recursive call, so stack depth grows with the number of nodes expanded.
            openList.Remove(parent);
            closedList.Add(parent);

            if(parent == destination) return;
            if(openList.Count == 0) throw new Exception("No more connected nodes to travel to!");

            var nextToProcess = System.Linq.Enumerable.Min(openList);
            Process(nextToProcess, destination);
        }
    }
}
