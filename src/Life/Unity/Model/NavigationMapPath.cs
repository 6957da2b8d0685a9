/*
 * Stores a route as an ordered array of street nodes and measures it in Manhattan distance,
 * keeping each segment's length and their total. A time between 0 and 1 is mapped onto that total
 * to find the node the route has reached. IsRemainingPathInAreas uses that same index to check
 * whether every later node lies on one of the given cells.
 */
namespace Life.Unity.Model
{
	using System;
	using System.Diagnostics;
	
	public class NavigationMapPath
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private NavigationMapStreet.Node[] _nodes;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _distance;
		
		private int[] distances;
		
		public NavigationMapPath(NavigationMapStreet.Node[] n)
		{
			SetNodes(n);
			
			// There is one length per consecutive pair of nodes, so an empty node array makes this
			// size negative and throws.
			distances = new int[n.Length - 1];
			
			for (int i = 0; i < n.Length - 1; i++)
			{
				int _distance = Math.Abs(n[i].GetX() - n[i + 1].GetX()) + Math.Abs(n[i].GetZ() - n[i + 1].GetZ());
				
				SetDistance(GetDistance() + _distance);
				
				distances[i] = _distance;
			}
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		public NavigationMapStreet.Node[] GetNodes()
		{
			return _nodes;
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		private void SetNodes(NavigationMapStreet.Node[] value)
		{
			_nodes = value;
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		public int GetDistance()
		{
			return _distance;
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		private void SetDistance(int value)
		{
			_distance = value;
		}
		
		public NavigationMapStreet.Node GetNode(float time)
		{
			return GetNodes()[GetIndex(time)];
		}
		
		private int GetIndex(float time)
		{
			// Time is clamped first. With segments [3,5] and time 0.5, the range is 4, which is
			// not below 3 but is below 3+5, so index 1 is returned: the start node of the segment
			// being travelled. Time 1 gives 8, which matches no segment, so the last node is
			// returned.
			float _time = Math.Min(Math.Max(time, 0f), 1f);
			float _range = _time * GetDistance();
			
			int _distance = 0;
			
			for (int i = 0; i < distances.Length; i++)
			{
				if (_range < _distance + distances[i])
				{
					return i;
				}
				
				_distance += distances[i];
			}
			
			return GetNodes().Length - 1;
		}
		
		public bool IsRemainingPathInAreas(float time, NavigationMapStreet.Node[] areas)
		{
			int _remaining = GetIndex(time);
			
			// Nodes are matched against areas by X and Z coordinates, not by reference or id.
			for (int i = _remaining; i < GetNodes().Length; i++)
			{
				NavigationMapStreet.Node _node = GetNodes()[i];
				
				Func<NavigationMapStreet.Node, bool> _predicate = (area) => 
				{
					return area.GetX() == _node.GetX() && area.GetZ() == _node.GetZ();
				};
				
				if (!global::Common.Linq.Enumerable.Any<NavigationMapStreet.Node>(areas, _predicate))
				{
					return false;
				}
			}
			
			return true;
		}
	}
}
