using System;
using System.Collections.Generic;
using Common.Math;
using Life.Unity.View;

namespace Life.Unity.Model
{
	/// <summary>
	/// Named values handed from behaviours and mediators to a view. A name that was never set reads
	/// as null.
	/// </summary>
	public class ViewCustomDataSet : System.Collections.IEnumerable
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public object this[string key]
		{
			get
			{
				object value;
				return values.TryGetValue(key, out value) ? value : null;
			}
			set { values[key] = value; }
		}

		public bool Contains(string key)
		{
			return values.ContainsKey(key);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return values.GetEnumerator(); }

		public void Add(string key, object value)
		{
			values.Add(key, value);
		}

		public void SetWalkControllerMoveHandler(Action<Vector3F> moveHandler)
		{
			this[CachedStrings.ON_MOVE] = moveHandler;
		}
	}
}
