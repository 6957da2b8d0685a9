/*
 * Untyped list marker, and an enumerator whose Current is retyped to Vector2F.
 */
using System.Collections;

namespace Common.Math {
	public interface IVector2FList : IList {
	}
	public interface IVector2FEnumerator : IEnumerator {
		new Vector2F Current { get; }
	}
}
