/*
 * Holds one element of a parsed expression, its text, its ElementType and negation and
 * qualification flags, either set from a plain string or copied from a token.
 */
using System;
using UnityEngine;

namespace Common.Math.RpnParser
{
	public class RpnElement
	{
		/// <summary>
		/// Type keeps the ElementType default, and both flags start false.
		/// </summary>
		public RpnElement(String o)
		{
			strValue = o;
			negate = false;
			isQualified = false;
		}
		public RpnElement (RpnToken tok)
		{
			strValue = tok.Token;
			type = tok.Type;
			negate = tok.TokNegatory;
			isQualified = tok.TokQualification;
		}


		
		public String Token
		{
			get
			{
				return strValue;
			}
			set
			{
				strValue = value;
			}
		}
		
		public ElementType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		/// <summary>
		/// Read-only; only the token constructor sets it, from TokNegatory.
		/// </summary>
		public bool NegateEvaluation
		{
			get { return negate; }
		}

		public override string ToString()
		{
			return strValue;
		}
		
		public bool IsNull
		{
			get
			{
				return Type == ElementType.Null;
			}
		}

		public bool TokQualification
		{
			get { return isQualified;  }
			set { isQualified = value; }
		}

		string strValue;
		ElementType type;
		bool negate;
		bool isQualified;
	}
}
