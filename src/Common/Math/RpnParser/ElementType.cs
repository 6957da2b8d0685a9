/*
 * Token kinds that MathParser assigns and reads, plus left or right operator association.
 */
namespace Common.Math.RpnParser
{
	public enum ElementType
	{
		Null,
		Literal,
		HexLiteral,
		UCLiteral,
		Constant,
		Identifier,
		Function,
		Argument,
		Assignment,
		CondTrue,
		CondFalse,
		GroupStart,
		GroupEnd,
		Operator
	}

	public enum Association
	{
		Left,
		Right
	}
}
