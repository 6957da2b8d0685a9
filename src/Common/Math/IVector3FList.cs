/*
 * Untyped list marker, and an enumerator whose Current is retyped to Vector3F.
 */
using System.Collections;

namespace Common.Math {
	public interface IVector3FList : IList {
	}
	public interface IVector3FEnumerator : IEnumerator {
		new Vector3F Current { get; }
	}
}
