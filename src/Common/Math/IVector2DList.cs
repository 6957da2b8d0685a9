/*
 * Collection and list markers, with the list extending both, and an enumerator whose Current is
 * Vector2D.
 */
using System.Collections;

namespace Common.Math {
	public interface IVector2DCollection : ICollection {
	}
	public interface IVector2DList : IVector2DCollection, IList {
	}
	public interface IVector2DEnumerator : IEnumerator {
		new Vector2D Current { get; }
	}
}
