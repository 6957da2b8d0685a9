namespace Common.Math.RpnParser
{
	/// <summary>
	/// A formula whose names are supplied by the subclass through OnGetOperand.
	/// </summary>
	public abstract class RpnExpressionBase
	{
		protected string Parse(MathParser parser, string expression)
		{
			return parser.Evaluate(Parser.ToRPN(parser, expression), OnGetOperand);
		}

		protected abstract string OnGetOperand(string operand);
	}
}
