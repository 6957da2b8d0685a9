/*
 * Untyped list marker, and an enumerator whose Current is retyped to double.
 */
using System.Collections;

namespace Common.Math {
	public interface IDoubleList : IList {
	}
	public interface IDoubleEnumerator : IEnumerator {
		new double Current { get; }
	}
}
