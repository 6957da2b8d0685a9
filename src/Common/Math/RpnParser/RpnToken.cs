using System;
using System.Collections.Generic;

namespace Common.Math.RpnParser
{
	/// <summary>
	/// One token as the tokeniser reads it. A default token has Type Null and stands for an empty
	/// function argument.
	/// </summary>
	public class RpnToken
	{
		public String Token;
		public ElementType Type;
		public int precedence;
		public Association association;
		public bool TokNegatory;
		public bool TokQualification;
		/// <summary>
		/// Position of this token's entry in the output, set by the parser for '?' and ':'.
		/// </summary>
		public int index;

		public override string ToString()
		{
			return Token;
		}

		public static implicit operator RpnElement(RpnToken tok)
		{
			return new RpnElement(tok);
		}
	}

	public class RpnOperator : RpnElement
	{
		public RpnOperator(RpnToken tok) : base(tok)
		{
		}

		/// <summary>
		/// For '?' the start of the false branch, for ':' the end of it.
		/// </summary>
		public int rightArgIndex;
	}

	public class RpnFunction : RpnElement
	{
		public RpnFunction(RpnToken tok) : base(tok)
		{
		}

		public int argumentCount;
	}

	public interface ITokeniser
	{
		List<RpnToken> Tokenise(string exp);
		RpnOperator Get(RpnToken tok);
	}

	public static class BuiltIn
	{
		public const string OPEN_BRACKET = "(";
		public const string MISSING_OPBRACKET = "MISSING_OPBRACKET";
		public const string INVALID_HERE = "INVALID_HERE";
		public const string MISPLACED_COMMA = "MISPLACED_COMMA";
		public const string CONDITIONAL_SEQUENCE = "CONDITIONAL_SEQUENCE";
		public const string UNTERMINATED_CONDITIONAL = "UNTERMINATED_CONDITIONAL";
		public const string UNRECOGNISED_TOKEN = "UNRECOGNISED_TOKEN";
		public const string UNMATCHED_QUESTION = "UNMATCHED_QUESTION";
	}
}
