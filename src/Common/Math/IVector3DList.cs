/*
 * Untyped list marker, and an enumerator whose Current is retyped to Vector3D.
 */
using System.Collections;

namespace Common.Math {
	public interface IVector3DList : IList {
	}
	public interface IVector3DEnumerator : IEnumerator {
		new Vector3D Current { get; }
	}
}
