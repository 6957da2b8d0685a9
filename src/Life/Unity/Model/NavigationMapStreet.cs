/*
 * Builds a grid navigation graph from street items and serves node lookups for pathfinding. Build
 * takes the bounding box of the item coordinates, gives each occupied cell a row-major id and
 * merges items on the same cell into one node. It then flood-fills connected groups, linking each
 * node along each axis to the next cell that ends a run or meets a crossing street. Only the
 * largest group is kept, both in the id-keyed dictionary and in the public Nodes array. Node
 * supplies the A* hooks, using Manhattan distance for cost and estimate.
 */
namespace Life.Unity.Model
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using global::Common.Math;
	using global::Common.Navigation;
	using Life.Model;
	
	public class NavigationMapStreet : INavigationMap
	{
		/// <summary>
		/// Holds the same nodes as the private dictionary, and stays null when the build found no
		/// items.
		/// </summary>
		public global::Life.Unity.Model.NavigationMapStreet.Node[] Nodes;
		
		private ItemManager itemManager;
		
		private Dictionary<int, NavigationMapStreet.Node> nodes;
		
		private IntRange rangeX;
		
		private IntRange rangeZ;
		
		public class Node : AStarNode
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private int _x;
			
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private int _z;
			
			public Node(int id, int x, int z) : base(id)
			{
				SetX(x);
				SetZ(z);
			}
			
			[global::System.Runtime.CompilerServices.SpecialName]
			public int GetX()
			{
				return _x;
			}
			
			[global::System.Runtime.CompilerServices.SpecialName]
			private void SetX(int value)
			{
				_x = value;
			}
			
			[global::System.Runtime.CompilerServices.SpecialName]
			public int GetZ()
			{
				return _z;
			}
			
			[global::System.Runtime.CompilerServices.SpecialName]
			private void SetZ(int value)
			{
				_z = value;
			}
			
			/// <summary>
			/// Sets the estimate to the Manhattan distance to the node passed in. A node that is
			/// not a NavigationMapStreet.Node makes the cast yield null, and the call then throws.
			/// </summary>
			public override void Initialize(AStarNode parent)
			{
				NavigationMapStreet.Node _node = parent as NavigationMapStreet.Node;
				
				Estimation = Math.Abs(GetX() - _node.GetX()) + Math.Abs(GetZ() - _node.GetZ());
			}
			
			/// <summary>
			/// Returns, without storing it, the cost this node would have if reached from parent,
			/// which is the same sum that ProcessNode stores.
			/// </summary>
			public override int EstimateCostToDestination(AStarNode parent)
			{
				NavigationMapStreet.Node node = parent as NavigationMapStreet.Node;
				
				return parent.Cost + Math.Abs(GetX() - node.GetX()) + Math.Abs(GetZ() - node.GetZ());
			}
			
			/// <summary>
			/// For example, a parent with cost 5 at (2,0) and this node at (2,4) give a cost of 9.
			/// </summary>
			public override void ProcessNode(AStarNode parent)
			{
				NavigationMapStreet.Node node = parent as NavigationMapStreet.Node;
				
				Parent = parent;
				
				Cost = parent.Cost + Math.Abs(GetX() - node.GetX()) + Math.Abs(GetZ() - node.GetZ());
			}
		}
		
		public NavigationMapStreet(ItemManager iM)
		{
			itemManager = iM;
			
			this.Build();
		}
		
		public NavigationMapStreet.Node GetNode(int id)
		{
			return nodes[id];
		}
		
		/// <summary>
		/// Looks up by coordinates rather than by reference, so an equal-position node from
		/// elsewhere maps to this map's instance.
		/// </summary>
		public NavigationMapStreet.Node GetNode(NavigationMapStreet.Node node)
		{
			return nodes[this.GetNodeId(node.GetX(), node.GetZ(), rangeX, rangeZ)];
		}
		
		public NavigationMapStreet.Node GetClosestNode(Vector3F position)
		{
			float _distance = float.MaxValue;
			NavigationMapStreet.Node _closestNode = null;
			
			if (Nodes == null)
			{
				return null;
			}
			
			foreach (NavigationMapStreet.Node node in Nodes)
			{
				// Nodes sit at height 0, so the Y of position adds the same term to every squared
				// distance and cannot change the winner. On a tie, the earlier node is kept.
				float _measurement = (position - new Vector3F(node.GetX(), 0.0f, node.GetZ())).Magnitude;
				
				if (_measurement < _distance)
				{
					_distance = _measurement;
					_closestNode = node;
				}
			}
			
			return _closestNode;
		}
		
		private void Build()
		{
			int _minX = int.MaxValue;
			int _maxX = int.MinValue;
			int _minZ = int.MaxValue;
			int _maxZ = int.MinValue;
			
			// The values of h() and i() are used as the X and Z cell coordinates.
			ICollection<Life.Model.StreetItem> _items = itemManager.F().GetIndexedValidItems();
			
			foreach (Life.Model.StreetItem item in _items)
			{
				_minX = Math.Min(_minX, item.h());
				_maxX = Math.Max(_maxX, item.h());
				_minZ = Math.Min(_minZ, item.i());
				_maxZ = Math.Max(_maxZ, item.i());
			}
			
			rangeX = new IntRange(_minX, _maxX);
			rangeZ = new IntRange(_minZ, _maxZ);
			
			Dictionary<int, NavigationMapStreet.Node> _nodes = new Dictionary<int, NavigationMapStreet.Node>();
			
			foreach (Life.Model.StreetItem item in _items)
			{
				int _nodeId = GetNodeId(item.h(), item.i(), rangeX, rangeZ);
				
				if (!_nodes.ContainsKey(_nodeId))
				{
					NavigationMapStreet.Node _node = new NavigationMapStreet.Node(_nodeId, item.h(), item.i());
					
					_nodes.Add(_nodeId, _node);
				}
			}
			
			// With no items, nodes and Nodes stay null, so GetNode throws and GetClosestNode
			// returns null.
			if (_nodes.Count == 0)
			{
				return;
			}
			
			// The bound checks stop ids from wrapping across rows. With Min 0 and a row width of
			// 10, cell (-1,3) would get id 29, which is the id of (9,2).
			Func<NavigationMapStreet.Node, bool> _hasLeft = (node) =>
			{
				if (node.GetX() - 1 < rangeX.Min)
				{
					return false;
				}
				
				return _nodes.ContainsKey(GetNodeId(node.GetX() - 1, node.GetZ(), rangeX, rangeZ));
			};
			
			Func<NavigationMapStreet.Node, bool> _hasRight = (node) =>
			{
				if (node.GetX() + 1 > rangeX.Max)
				{
					return false;
				}
				
				return _nodes.ContainsKey(GetNodeId(node.GetX() + 1, node.GetZ(), rangeX, rangeZ));
			};
			
			Func<NavigationMapStreet.Node, bool> _hasUp = (node) =>
			{
				if (node.GetZ() + 1 > rangeZ.Max)
				{
					return false;
				}
				
				return _nodes.ContainsKey(GetNodeId(node.GetX(), node.GetZ() + 1, rangeX, rangeZ));
			};
			
			Func<NavigationMapStreet.Node, bool> _hasDown = (node) =>
			{
				if (node.GetZ() - 1 < rangeZ.Min)
				{
					return false;
				}
				
				return _nodes.ContainsKey(GetNodeId(node.GetX(), node.GetZ() - 1, rangeX, rangeZ));
			};
			
			Action<Dictionary<int, NavigationMapStreet.Node>, NavigationMapStreet.Node> _collectNeighbors = null;
			
			// Recursive depth-first fill of one connected group. A node already in the island
			// returns at once, which stops cycles.
			_collectNeighbors = (island, node) =>
			{
				int _id = GetNodeId(node.GetX(), node.GetZ(), rangeX, rangeZ);
				
				if (island.ContainsKey(_id))
				{
					return;
				}
				
				island.Add(_id, node);
				
				List<int> _neighbors = new List<int>();
				
				int _x = node.GetX() - 1;
				int _z = node.GetZ();
				
				// Each direction walk skips cells that just continue the straight run and links
				// the first cell that ends the run or has a perpendicular neighbour. For example,
				// from (0,0) with a row of cells up to (5,0) and a crossing street at (5,0), the
				// rightward walk skips (1..4,0) and links (5,0). A gap ends the walk with no link.
				for (; _x >= rangeX.Min; _x--)
				{
					int _neighborId = GetNodeId(_x, _z, rangeX, rangeZ);
					
					if (!_nodes.ContainsKey(_neighborId))
					{
						break;
					}
					
					NavigationMapStreet.Node _neighbor = _nodes[_neighborId];
					
					if (!_hasLeft(_neighbor) || _hasUp(_neighbor) || _hasDown(_neighbor))
					{
						_neighbors.Add(_neighbor.Id);
						_collectNeighbors(island, _neighbor);
						break;
					}
				}
				
				_x = node.GetX() + 1;
				_z = node.GetZ();
				
				for (; _x <= rangeX.Max; _x++)
				{
					int _neighborId = GetNodeId(_x, _z, rangeX, rangeZ);
					
					if (!_nodes.ContainsKey(_neighborId))
					{
						break;
					}
					
					NavigationMapStreet.Node _neighbor = _nodes[_neighborId];
					
					if (!_hasRight(_neighbor) || _hasUp(_neighbor) || _hasDown(_neighbor))
					{
						_neighbors.Add(_neighbor.Id);
						_collectNeighbors(island, _neighbor);
						break;
					}
				}
				
				_x = node.GetX();
				_z = node.GetZ() - 1;
				
				for (; _z >= rangeZ.Min; _z--)
				{
					int _neighborId = GetNodeId(_x, _z, rangeX, rangeZ);
					
					if (!_nodes.ContainsKey(_neighborId))
					{
						break;
					}
					
					NavigationMapStreet.Node _neighbor = _nodes[_neighborId];
					
					if (!_hasDown(_neighbor) || _hasLeft(_neighbor) || _hasRight(_neighbor))
					{
						_neighbors.Add(_neighbor.Id);
						_collectNeighbors(island, _neighbor);
						break;
					}
				}
				
				_x = node.GetX();
				_z = node.GetZ() + 1;
				
				for (; _z <= rangeZ.Max; _z++)
				{
					int _neighborId = GetNodeId(_x, _z, rangeX, rangeZ);
					
					if (!_nodes.ContainsKey(_neighborId))
					{
						break;
					}
					
					NavigationMapStreet.Node _neighbor = _nodes[_neighborId];
					
					if (!_hasUp(_neighbor) || _hasLeft(_neighbor) || _hasRight(_neighbor))
					{
						_neighbors.Add(_neighbor.Id);
						_collectNeighbors(island, _neighbor);
						break;
					}
				}
				
				// This is assigned after the recursive calls and holds the Ids of up to four
				// linked cells, one per direction.
				node.Connections = _neighbors.ToArray();
			};
			
			var _nodeCollection = new List<Dictionary<int, NavigationMapStreet.Node>>();
			
			// Each pass starts a fill from whichever entry the dictionary enumerates first, then
			// removes everything the fill reached, until no cells remain.
			while (0 < _nodes.Count)
			{
				Dictionary<int, NavigationMapStreet.Node> _island = new Dictionary<int, NavigationMapStreet.Node>();
				
				_collectNeighbors.Invoke(_island, global::Common.Linq.Enumerable.First<KeyValuePair<int, NavigationMapStreet.Node>>(_nodes).Value);
				
				foreach (KeyValuePair<int, NavigationMapStreet.Node> _node in _island)
				{
					_nodes.Remove(_node.Key);
				}
				
				_nodeCollection.Add(_island);
			}
			
			// Sorts ascending by size, so Last picks the largest group. Among groups of equal size
			// the choice is not defined, because List.Sort is not stable.
			_nodeCollection.Sort(CompareByCount);
			
			nodes = global::Common.Linq.Enumerable.Last<Dictionary<int, NavigationMapStreet.Node>>(_nodeCollection);
			
			Nodes = global::Common.Linq.Enumerable.ToArray<NavigationMapStreet.Node>(nodes.Values);
		}
		
		/// <summary>
		/// Row-major cell id using the Range of the X range plus one as the row width. For example, if
		/// Min is 0 on both axes and Range is 9, cell (2,3) gets 3*10+2 = 32.
		/// </summary>
		private int GetNodeId(int x, int z, IntRange xRange, IntRange zRange)
		{
			return (z - zRange.Min) * (xRange.Range + 1) + (x - xRange.Min);
		}
		
		private static int CompareByCount(Dictionary<int, NavigationMapStreet.Node> first, Dictionary<int, NavigationMapStreet.Node> second)
		{
			if (first.Count < second.Count)
			{
				return -1;
			}
			if (first.Count > second.Count)
			{
				return 1;
			}
			return 0;
		}
	}
}
