/*
 * Turns a formula into typed RpnToken objects and later evaluates the reverse Polish list built
 * from them. Tokenise sets each token's Type, precedence and association in one left-to-right
 * pass, and Get wraps operator tokens as RpnOperator. Evaluate runs an RpnElement list on a stack
 * holding raw strings for literals and looked-up names, and doubles for computed values; text
 * becomes a number only when something needs it. The shared Instance keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Common.Math.RpnParser
{
	/// <summary>
	/// Tokeniser and evaluator for arithmetic formulas: numbers (also 0x hex), names, the
	/// operators + - * / % ^ &lt; &gt; &lt;= &gt;= == != &amp;&amp; || ! and unary minus, brackets,
	/// c ? a : b, and the functions min, max, abs, floor, ceil and round. Truth is a non-zero
	/// number; comparisons give 1 or 0.
	/// </summary>
	public class MathParser : ITokeniser
	{
		private const string Negate = "neg";
		private static readonly MathParser instance = new MathParser();

		public static MathParser Instance()
		{
			return instance;
		}

		public List<RpnToken> Tokenise(string exp)
		{
			List<RpnToken> tokens = new List<RpnToken>();
			// True where an operand may start, so '-' and '!' there are unary.
			bool operand = true;
			int i = 0;
			while (i < exp.Length)
			{
				char c = exp[i];
				int start = i;
				RpnToken tok = new RpnToken();
				if (char.IsWhiteSpace(c))
				{
					++i;
					continue;
				}
				// A leading '.' counts only when a digit follows, so ".5" is a number while a lone
				// '.' is an unknown operator.
				if (char.IsDigit(c) || (c == '.' && i + 1 < exp.Length && char.IsDigit(exp[i + 1])))
				{
					// "0x1F" becomes one HexLiteral token "0x1F"; Evaluate later strips the
					// prefix.
					if (c == '0' && i + 1 < exp.Length && (exp[i + 1] == 'x' || exp[i + 1] == 'X'))
					{
						i += 2;
						while (i < exp.Length && Uri.IsHexDigit(exp[i])) ++i;
						tok.Type = ElementType.HexLiteral;
					}
					else
					{
						while (i < exp.Length && (char.IsDigit(exp[i]) || exp[i] == '.')) ++i;
						// An exponent and its sign stay inside the number, so "2e-3" is one
						// Literal and its '-' is not an operator.
						if (i < exp.Length && (exp[i] == 'e' || exp[i] == 'E'))
						{
							++i;
							if (i < exp.Length && (exp[i] == '+' || exp[i] == '-')) ++i;
							while (i < exp.Length && char.IsDigit(exp[i])) ++i;
						}
						tok.Type = ElementType.Literal;
					}
					tok.Token = exp.Substring(start, i - start);
					operand = false;
				}
				else if (char.IsLetter(c) || c == '_')
				{
					while (i < exp.Length && (char.IsLetterOrDigit(exp[i]) || exp[i] == '_' || exp[i] == '.')) ++i;
					tok.Token = exp.Substring(start, i - start);
					int next = i;
					while (next < exp.Length && char.IsWhiteSpace(exp[next])) ++next;
					// A name right before '(' is a call; the token takes the bracket with it.
					if (next < exp.Length && exp[next] == '(')
					{
						tok.Type = ElementType.Function;
						// The bracket is consumed but kept out of the token text; operand stays
						// true, so in "min(-1, 2)" the '-' is unary.
						i = next + 1;
						operand = true;
					}
					else
					{
						tok.Type = ElementType.Identifier;
						operand = false;
					}
				}
				else
				{
					// Two-character operators are tried first, so "<=" is one token rather than
					// '<' followed by '='.
					string two = i + 1 < exp.Length ? exp.Substring(i, 2) : null;
					if (two == "&&" || two == "||" || two == "==" || two == "!=" || two == "<=" || two == ">=")
					{
						tok.Token = two;
						i += 2;
					}
					else
					{
						tok.Token = c.ToString();
						++i;
					}
					// Unary is decided by what came before; after any symbol except ')', an
					// operand is expected again.
					bool unary = operand;
					operand = true;
					switch (tok.Token)
					{
						case "(":
							tok.Type = ElementType.GroupStart;
							break;
						case ")":
							tok.Type = ElementType.GroupEnd;
							operand = false;
							break;
						// A comma leaves operand true, so in "max(1,-2)" the minus is unary.
						case ",":
							tok.Type = ElementType.Argument;
							break;
						case "?":
							tok.Type = ElementType.CondTrue;
							tok.precedence = 1;
							break;
						case ":":
							tok.Type = ElementType.CondFalse;
							tok.precedence = 1;
							break;
						default:
							tok.Type = ElementType.Operator;
							tok.precedence = Precedence(tok.Token, unary);
							if (tok.precedence == 0)
							{
								// Any other symbol, such as '$' or a lone '&', stops tokenising
								// with an ApplicationException.
								throw new ApplicationException(BuiltIn.UNRECOGNISED_TOKEN + tok.Token);
							}
							if (tok.precedence == 9)
							{
								// A unary plus changes nothing and is left out.
								if (tok.Token == "+")
								{
									// operand stays true, so in "+-3" the minus is still unary and
									// only neg and 3 remain.
									continue;
								}
								if (tok.Token == "-")
								{
									// Unary minus is renamed so Evaluate can tell it from
									// subtraction; unary '!' keeps its text.
									tok.Token = Negate;
								}
								tok.association = Association.Right;
							}
							else if (tok.Token == "^")
							{
								// Powers group from the right, so "2^3^2" is marked to mean
								// 2^(3^2), which is 512.
								tok.association = Association.Right;
							}
							break;
					}
				}
				tokens.Add(tok);
			}
			return tokens;
		}

		/// <summary>
		/// Binding strength, higher binds tighter; 0 for no operator. Where an operand was expected,
		/// '-', '+' and '!' are unary (9).
		/// </summary>
		private static int Precedence(string op, bool unary)
		{
			if (unary && (op == "-" || op == "+" || op == "!"))
			{
				// Unary operators rank above every binary one, including ^ at 8.
				return 9;
			}
			switch (op)
			{
				// Example: in "a || b && c", && at 3 outranks || at 2.
				case "||": return 2;
				case "&&": return 3;
				case "==":
				case "!=": return 4;
				case "<":
				case ">":
				case "<=":
				case ">=": return 5;
				case "+":
				case "-": return 6;
				case "*":
				case "/":
				case "%": return 7;
				case "^": return 8;
				default: return 0;
			}
		}

		public RpnOperator Get(RpnToken tok)
		{
			// Only operators and the two conditional parts become RpnOperator; names, literals,
			// brackets and commas throw.
			if (tok.Type != ElementType.Operator && tok.Type != ElementType.CondTrue && tok.Type != ElementType.CondFalse)
			{
				throw new ApplicationException(BuiltIn.UNRECOGNISED_TOKEN + tok.Token);
			}
			return new RpnOperator(tok);
		}

		/// <summary>
		/// Runs the output of Parser.ToRPN. Names are looked up through operand. A single name or
		/// literal comes back as written; a computed result as a number in the invariant culture.
		/// </summary>
		public string Evaluate(List<RpnElement> rpn, Func<string, string> operand)
		{
			// Each entry is either a double or a string: literal text, or a value from operand,
			// which may be null.
			Stack<object> values = new Stack<object>();
			int i = 0;
			while (i < rpn.Count)
			{
				RpnElement element = rpn[i];
				RpnOperator op = element as RpnOperator;
				RpnFunction func = element as RpnFunction;
				if (op != null && op.Type == ElementType.CondTrue)
				{
					// The condition is popped; non-zero goes on to the next element, the true
					// branch, and zero jumps to rightArgIndex.
					i = ToNumber(values.Pop()) != 0 ? i + 1 : op.rightArgIndex;
					continue;
				}
				if (op != null && op.Type == ElementType.CondFalse)
				{
					// The true branch is done; its false branch is skipped.
					i = op.rightArgIndex;
					continue;
				}
				if (op != null)
				{
					// Right is popped first because the stack reverses order: for "5 - 2", right
					// is 2 and left is 5, giving 3.
					double right = ToNumber(values.Pop());
					if (op.Token == Negate)
					{
						values.Push(-right);
					}
					else if (op.Token == "!")
					{
						// Logical not: 0 gives 1 and any other value gives 0.
						values.Push(right == 0 ? 1.0 : 0.0);
					}
					else
					{
						values.Push(Apply(op.Token, ToNumber(values.Pop()), right));
					}
				}
				else if (func != null)
				{
					// Arguments come off the stack last first, so filling from the end leaves
					// args[0] as the first one: "max(3, 7)" gives [3, 7].
					double[] args = new double[func.argumentCount];
					for (int a = args.Length - 1; a >= 0; --a)
					{
						args[a] = ToNumber(values.Pop());
					}
					values.Push(Call(func.Token, args));
				}
				else if (element.Type == ElementType.Identifier)
				{
					// The callback's string is stored unconverted, so a formula that is only a
					// name returns that string as is.
					values.Push(operand(element.Token));
				}
				else if (element.Type == ElementType.HexLiteral)
				{
					// The "0x" prefix is dropped and the rest is read in base 16 as Int64, so
					// "0x1F" becomes 31.0.
					values.Push((double)Convert.ToInt64(element.Token.Substring(2), 16));
				}
				else
				{
					values.Push(element.Token);
				}
				++i;
			}
			object result = values.Pop();
			// Computed doubles use the invariant culture, so 0.5 prints as "0.5" everywhere; a
			// null from operand comes back as null.
			return result is double ? ((double)result).ToString(CultureInfo.InvariantCulture) : (string)result;
		}

		/// <summary>
		/// The Float style with the invariant culture accepts "1e3" and " -2.5 " but not "1,000",
		/// which throws FormatException.
		/// </summary>
		private static double ToNumber(object value)
		{
			if (value is double)
			{
				return (double)value;
			}
			// An empty argument counts as 0.
			return value == null ? 0.0 : double.Parse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private static double Apply(string op, double left, double right)
		{
			switch (op)
			{
				case "+": return left + right;
				case "-": return left - right;
				case "*": return left * right;
				// Division and remainder by zero give Infinity or NaN rather than an exception, as
				// double arithmetic does.
				case "/": return left / right;
				// % keeps the sign of left, so -7 % 3 is -1.
				case "%": return left % right;
				case "^": return System.Math.Pow(left, right);
				case "<": return left < right ? 1.0 : 0.0;
				case ">": return left > right ? 1.0 : 0.0;
				case "<=": return left <= right ? 1.0 : 0.0;
				case ">=": return left >= right ? 1.0 : 0.0;
				case "==": return left == right ? 1.0 : 0.0;
				case "!=": return left != right ? 1.0 : 0.0;
				// Both sides were already evaluated, so && and || do not short-circuit.
				case "&&": return left != 0 && right != 0 ? 1.0 : 0.0;
				case "||": return left != 0 || right != 0 ? 1.0 : 0.0;
				default: throw new ApplicationException(BuiltIn.UNRECOGNISED_TOKEN + op);
			}
		}

		private static double Call(string name, double[] args)
		{
			// Names must match exactly, so "Max" throws ApplicationException.
			switch (name)
			{
				case "min": return System.Math.Min(args[0], args[1]);
				case "max": return System.Math.Max(args[0], args[1]);
				case "abs": return System.Math.Abs(args[0]);
				case "floor": return System.Math.Floor(args[0]);
				case "ceil": return System.Math.Ceiling(args[0]);
				// Halves round away from zero: 2.5 gives 3 and -2.5 gives -3, unlike the default,
				// which rounds to even.
				case "round": return System.Math.Round(args[0], MidpointRounding.AwayFromZero);
				default: throw new ApplicationException(BuiltIn.UNRECOGNISED_TOKEN + name);
			}
		}
	}
}
