/*
 * Untyped list marker, and an enumerator whose Current is retyped to ComplexD.
 */
using System.Collections;

namespace Common.Math {
	public interface IComplexDList : IList {
	}
	public interface IComplexDEnumerator : IEnumerator {
		new ComplexD Current { get; }
	}
}
