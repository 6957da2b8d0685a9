/*
 * Converts an infix expression string into a reverse Polish list with a shunting-yard pass over
 * the tokeniser's tokens. Operands go straight to the output list. Operators, brackets, function
 * calls and '?' wait on an operator stack that RpnCtrl drains by precedence and association. Calls
 * and brackets save the argument-counting state as CurrFunc values and restore it on the matching
 * close. The '?' and ':' operators are written into the output in place, and open ':' tokens wait
 * on condStack until their false branch gets a rightArgIndex end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common.Math.RpnParser
{
	public class Parser
	{
		/// <summary>
		/// Throws ApplicationException with a BuiltIn message on misplaced commas, unbalanced
		/// brackets or conditionals and unrecognised tokens. For a ? b : c the output is a, ?, b,
		/// :, c, with the ? pointing at index 4 and the : at index 5.
		/// </summary>
		public static List<RpnElement> ToRPN(ITokeniser tokeniser, string exp)
		{
			Stack<RpnToken> opcStack = new Stack<RpnToken>();        // needed to do RPN
			Stack<RpnToken> condStack = new Stack<RpnToken>();       // needed for ? and : 
			Stack<CurrFunc> currFuncStack = new Stack<CurrFunc>();     // needed for nested functions
			CurrFunc cf = new CurrFunc();
			List<RpnElement> rpnExpression = new List<RpnElement>();     // holds output reverse polish expression

			RpnCtrl rpnCtrl = new RpnCtrl(opcStack, tokeniser, rpnExpression);

			// At top level there is no function, so operands are only counted inside calls.
			cf.elemCnt = cf.condCnt = 0;
			cf.func = null;

			List<RpnToken> tokens = tokeniser.Tokenise(exp);

			for (int i = 0; i < tokens.Count; ++i)
			{
				RpnToken tok = tokens[i];

				switch (tok.Type)
				{
					case ElementType.Literal:
					case ElementType.HexLiteral:
					case ElementType.UCLiteral:
					case ElementType.Constant:
						rpnExpression.Add(tok);
						// Counting inside a call lets a comma or closing bracket tell whether the
						// current argument had any operand.
						if (cf.func != null)
						{
							++cf.elemCnt;
						}
						break;
					case ElementType.Identifier:
						rpnExpression.Add(tok);
						if (cf.func != null)
						{
							++cf.elemCnt;
						}
						break;

					// The call counts as one operand of any enclosing call, and the outer state,
					// with its condStack depth, is saved for the matching close.
					case ElementType.Function:
						if (cf.func != null)
						{
							++cf.elemCnt;
						}
						cf.condCnt = condStack.Count;
						// CurrFunc is a struct, so the push stores a copy and the resets below
						// only touch the new call's state.
						currFuncStack.Push(cf);
						cf.elemCnt = 0;
						cf.func = new RpnFunction(tok);
						cf.argCondCnt = condStack.Count;
						opcStack.Push(tok);         // (*) Add function to opcstack
						break;
					case ElementType.Argument:
						// A comma ends one argument: count it, flush operators back to the
						// function token, and fail if anything else is on top.
						if (cf.func == null)
						{
							throw new ApplicationException(BuiltIn.INVALID_HERE);
						}
						++cf.func.argumentCount;
						// With no operand since the last comma, a default token keeps the empty
						// argument in its own output position, as in f(,x).
						if (cf.elemCnt == 0)
						{
							rpnExpression.Add(new RpnToken());
						}
						cf.elemCnt = 0;
						rpnCtrl.PutInOpcStack(true);
						if ((opcStack.Peek()).Type != ElementType.Function)
						{
							throw new ApplicationException(BuiltIn.MISPLACED_COMMA);
						}
						// A comma ends every false branch opened inside this call at the current
						// output position.
						while (condStack.Count > cf.argCondCnt)
						{
							tok = condStack.Pop();
							int p = tok.index;
							RpnOperator op = (RpnOperator)(object)rpnExpression[p];
							op.rightArgIndex = rpnExpression.Count;
						}
						break;
					case ElementType.Assignment:
						opcStack.Push(tok);
						break;
					case ElementType.CondTrue:
						// The ? is stacked like an operator, and its output operator is placed
						// now; tok.index links the stacked ? to that output slot.
						rpnCtrl.PutInOpcStack(tok);
						rpnCtrl.FlushOpcStack();
						RpnOperator op2 = tokeniser.Get(tok);       // handles the ?
						tok.index = rpnExpression.Count;
						rpnExpression.Add(op2);
						break;
					case ElementType.CondFalse:
						// This flush stops at the pending ?, so only the true branch's operators
						// are emitted before the :.
						rpnCtrl.PutInOpcStack(false);
						op2 = tokeniser.Get(tok);             // handles the :
						tok.index = rpnExpression.Count;
						rpnExpression.Add(op2);
						condStack.Push(tok);
						// The pending ? is popped here; anything else means a : without its ?.
						ElementType t = ElementType.Null;
						if (opcStack.Count > 0)
						{
							tok = opcStack.Pop();
							t = tok.Type;
						}
						if (t != ElementType.CondTrue)
						{
							throw new ApplicationException(BuiltIn.CONDITIONAL_SEQUENCE);
						}
						{
							// The ? jumps to just past the :, the start of the false branch.
							int q = tok.index;   // index of previous token
							RpnOperator prevOp = (RpnOperator)(object)rpnExpression[q];
							prevOp.rightArgIndex = rpnExpression.Count;
						}
						break;
					case ElementType.GroupStart:
						// A plain group keeps cf unreset, so its operands keep counting toward the
						// enclosing call's argument.
						opcStack.Push(tok);
						cf.condCnt = condStack.Count;
						currFuncStack.Push(cf);
						break;
					case ElementType.GroupEnd:
						// Closing a call counts the last argument only if it had operands, so f()
						// has zero arguments and f(a,b) two.
						rpnCtrl.PutInOpcStack(true);
						t = ElementType.Null;
						if (opcStack.Count > 0)
						{
							tok = opcStack.Pop();
							t = tok.Type;
						}
						if (t != ElementType.GroupStart)
						{
							if (t == ElementType.Function)
							{
								if (cf.elemCnt > 0)
								{
									++cf.func.argumentCount;
								}
								rpnExpression.Add(cf.func);
							}
							else
							{
								if (t == ElementType.CondTrue)
								{
									throw new ApplicationException(BuiltIn.UNTERMINATED_CONDITIONAL);
								}
								else
								{
									throw new ApplicationException(BuiltIn.MISSING_OPBRACKET + exp);
								}
							}
						}
						// For a group, elemCnt already includes the enclosing count plus the
						// group's operands and is carried back into the restored state.
						int groupElemCnt = cf.elemCnt;
						cf = currFuncStack.Pop();    // check any functions or condCnts terminated
						if (t == ElementType.GroupStart)
						{
							cf.elemCnt = groupElemCnt;
						}
						// False branches opened inside the closed call or group end here; after a
						// call they end just before the function element.
						while (condStack.Count > cf.condCnt)
						{
							tok = condStack.Pop();
							int p = tok.index;
							RpnOperator op = (RpnOperator)(object)rpnExpression[p];
							if (t == ElementType.Function)
							{
								op.rightArgIndex = rpnExpression.Count - 1;
							}
							else
							{
								op.rightArgIndex = rpnExpression.Count;
							}
						}
						break;
					case ElementType.Operator:
						rpnCtrl.PutInOpcStack(tok);
						break;
					default:
						throw new ApplicationException(BuiltIn.UNRECOGNISED_TOKEN + tok.ToString());
				}
			}

			// empty opcode stack
			rpnCtrl.PutInOpcStack(false);

			// Any : still open runs to the end of the output.
			while (condStack.Count > 0)
			{
				RpnToken tok = condStack.Pop();
				int p = tok.index;
				RpnOperator op2 = (RpnOperator)(object)rpnExpression[p];
				op2.rightArgIndex = rpnExpression.Count;
			}

			// Leftover brackets or ? were never closed.
			while (opcStack.Count != 0)
			{
				RpnToken tok = opcStack.Pop();

				if (tok.Token ==  BuiltIn.OPEN_BRACKET)
				{
					throw new ApplicationException(BuiltIn.MISSING_OPBRACKET + exp);
				}
				if (tok.Type == ElementType.CondTrue)
				{
					throw new ApplicationException(BuiltIn.UNMATCHED_QUESTION);
				}

				RpnOperator op = tokeniser.Get(tok);
				rpnExpression.Add(op);
			}

			return rpnExpression;
		}

		private class RpnCtrl
		{
			private Stack<RpnToken> opcStack;
			private List<RpnElement> rpnExpr;
			private ITokeniser tokeniser;
			/// <summary>
			/// Stack depth just below the first pending ?, or -1 when none; it limits
			/// non-conditional flushes.
			/// </summary>
			private int condEnd;

			internal RpnCtrl(Stack<RpnToken> s, ITokeniser t, List<RpnElement> p)
			{
				opcStack = s;
				tokeniser = t;
				rpnExpr = p;
				condEnd = -1;
			}

			/// <summary>
			/// Only the first ? since the last reset is recorded, so a nested ? keeps the outer
			/// limit.
			/// </summary>
			internal void FlushOpcStack()
			{
				if (condEnd < 0)
				{
					condEnd = opcStack.Count - 1;
				}
			}

			/// <summary>
			/// Pops and emits operators binding at least as tightly as tok, then pushes tok.
			/// Brackets, functions, assignments, a ? facing another ?, or equal precedence for a
			/// right-associative tok stop the pop.
			/// </summary>
			internal void PutInOpcStack (RpnToken tok)
			{
				while (opcStack.Count != 0)
				{
					RpnToken top = opcStack.Peek();

					ElementType opTyp = top.Type;
					if (tok.precedence > top.precedence)    // put in stack
					{
						break;
					}
					if (opTyp == ElementType.GroupStart ||
						opTyp == ElementType.Function ||
						opTyp == ElementType.Assignment ||
						(opTyp == ElementType.CondTrue && tok.Type == ElementType.CondTrue) )
					{
						break;
					}
					if (tok.association == Association.Right &&
						tok.precedence == top.precedence)
					{
						break;		//break for right to left association
					}
					top = opcStack.Pop();
					RpnOperator op = tokeniser.Get(top);
					rpnExpr.Add(op);
				}
				opcStack.Push(tok);     // add new operator
			}
			/// <summary>
			/// Drains to the nearest bracket or function; with condFlush false it also stops at a
			/// conditional marker or the condEnd depth, and reaching a barrier at that depth clears
			/// condEnd.
			/// </summary>
			internal void PutInOpcStack (bool condFlush)
			{
				while (opcStack.Count > 0)
				{
					var itTyp = (opcStack.Peek()).Type;

					if (!condFlush)
					{
						if (opcStack.Count == condEnd ||
							itTyp == ElementType.CondTrue ||
							itTyp == ElementType.CondFalse)
						{
							break;
						}
					}
					if (itTyp == ElementType.GroupStart || itTyp == ElementType.Function)
					{
						if (opcStack.Count == condEnd)
						{
							condEnd = -1;
						}
						break;
					}
					RpnOperator op = tokeniser.Get(opcStack.Pop());
					rpnExpr.Add(op);
				}
			}
		}

		/// <summary>
		/// elemCnt counts operands since the last comma. condCnt is the condStack depth when the
		/// call or group opened; argCondCnt the depth when this call opened, which nested brackets
		/// leave unchanged.
		/// </summary>
		private struct CurrFunc
		{
			internal int elemCnt;
			internal int condCnt;
			internal int argCondCnt;
			internal RpnFunction func;
		}
	}
}
