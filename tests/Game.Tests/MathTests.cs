/*
 * Tests three parts of the math library: the isometric screen transformation and its inverse, the
 * RPN formula parser, and the unique lists. FeeFormula feeds the parser fixed operand values. The
 * unique-list test checks that a rejected range leaves the list empty.
 */
using System;
using System.Globalization;
using Common.Math;
using Common.Math.RpnParser;
using Xunit;

namespace Game.Tests
{
	public class MathTests
	{
		/// <summary>
		/// The game's grid (UnityConfig.IsometricTransform) is a 2:1 transformation.
		/// </summary>
		[Fact]
		public void IsometricTransformation_TakesACellToTheScreenAndBack()
		{
			// The expected values below fit x' = 2(x + z) and y' = (z − x) + y: (3, 0, 5) gives 16
			// and 2, and height 2.5 raises y to 4.5.
			var iso = new IsometricTransformation(2, 1);

			Assert.Equal(new Vector3F(16f, 2f, 0f), iso.Transform(new Vector3F(3f, 0f, 5f)));
			// Height lifts the point on the screen only.
			Assert.Equal(new Vector3F(16f, 4.5f, 0f), iso.Transform(new Vector3F(3f, 2.5f, 5f)));

			// Every round-trip cell has height 0, since the screen result keeps z at 0 and the
			// height cannot be read back.
			foreach (var cell in new[] { new Vector3F(0f, 0f, 0f), new Vector3F(3f, 0f, 5f), new Vector3F(-7f, 0f, 12f), new Vector3F(40f, 0f, -1f) })
			{
				Assert.Equal(cell, iso.BackwardTransform(iso.Transform(cell)));
			}
		}

		/// <summary>
		/// Supplies fixed values for three names; any other operand, such as a number or a bare
		/// word, comes back as its own text.
		/// </summary>
		private sealed class FeeFormula : RpnExpressionBase
		{
			public string Evaluate(string expression)
			{
				return Parse(MathParser.Instance(), expression);
			}

			protected override string OnGetOperand(string operand)
			{
				switch (operand)
				{
					case "amount": return "12";
					// Invariant culture keeps the text "0.5" under cultures that write a decimal
					// comma.
					case "weight": return (0.5f).ToString(CultureInfo.InvariantCulture);
					case "fee_amount": return "3";
					default: return operand;
				}
			}
		}

		[Fact]
		public void RpnParser_EvaluatesTheGamesFormulas()
		{
			var formula = new FeeFormula();

			// 3 * 12 * 0.5 = 18.
			Assert.Equal("18", formula.Evaluate("fee_amount * amount * weight"));
			// amount 12 > 10 takes the first branch: ceil(3 * 12 * 0.9) = ceil(32.4) = 33.
			Assert.Equal("33", formula.Evaluate("amount > 10 ? ceil(fee_amount * amount * 0.9) : fee_amount * amount"));
			Assert.Equal("36", formula.Evaluate("amount < 10 ? 0 : fee_amount * amount"));
			// -(3 + 3) * max(1, 0.5) = -6 * 1 = -6.
			Assert.Equal("-6", formula.Evaluate("-(fee_amount + 3) * max(1, weight)"));
			// 512 = 2^(3^2) shows that ^ groups to the right; left grouping would give 64.
			Assert.Equal("512", formula.Evaluate("2 ^ 3 ^ 2"));
			Assert.Equal("255", formula.Evaluate("0xFF"));
			// A lone name comes back as its text, as the texts' placeholders need.
			Assert.Equal("player", formula.Evaluate("player"));
			// An unclosed parenthesis and a ':' with no '?' both fail with ApplicationException.
			Assert.Throws<ApplicationException>(() => formula.Evaluate("(amount + 1"));
			Assert.Throws<ApplicationException>(() => formula.Evaluate("amount : 1"));
		}

		[Fact]
		public void UniqueLists_RejectARangeThatRepeatsANewValue()
		{
			// Each block tries a duplicated range twice, as an array and as a list of the same
			// type. The list stays empty after both tries, so the whole range is refused before
			// any value is added.
			var doubles = DoubleArrayList.GetUnique(new DoubleArrayList());
			Assert.Throws<NotSupportedException>(() => doubles.AddRange(new[] { 1.0, 1.0 }));
			Assert.Throws<NotSupportedException>(() => doubles.AddRange(new DoubleArrayList(new[] { 1.0, 1.0 })));
			Assert.Empty(doubles);

			var complex = ComplexDArrayList.Unique(new ComplexDArrayList());
			Assert.Throws<NotSupportedException>(() => complex.AddRange(new[] { new ComplexD(1, 2), new ComplexD(1, 2) }));
			Assert.Throws<NotSupportedException>(() => complex.AddRange(new ComplexDArrayList(new[] { new ComplexD(1, 2), new ComplexD(1, 2) })));
			Assert.Empty(complex);

			var points = Vector2DArrayList.Unique(new Vector2DArrayList());
			Assert.Throws<NotSupportedException>(() => points.AddRange(new[] { new Vector2D(1, 2), new Vector2D(1, 2) }));
			Assert.Throws<NotSupportedException>(() => points.AddRange(new Vector2DArrayList(new[] { new Vector2D(1, 2), new Vector2D(1, 2) })));
			Assert.Empty(points);

			var pointsF = Vector2FArrayList.Unique(new Vector2FArrayList());
			Assert.Throws<NotSupportedException>(() => pointsF.AddRange(new[] { new Vector2F(1, 2), new Vector2F(1, 2) }));
			Assert.Throws<NotSupportedException>(() => pointsF.AddRange(new Vector2FArrayList(new[] { new Vector2F(1, 2), new Vector2F(1, 2) })));
			Assert.Empty(pointsF);

			var vectors = Vector3DArrayList.Unique(new Vector3DArrayList());
			Assert.Throws<NotSupportedException>(() => vectors.AddRange(new[] { new Vector3D(1, 2, 3), new Vector3D(1, 2, 3) }));
			Assert.Throws<NotSupportedException>(() => vectors.AddRange(new Vector3DArrayList(new[] { new Vector3D(1, 2, 3), new Vector3D(1, 2, 3) })));
			Assert.Empty(vectors);

			var vectorsF = Vector3FArrayList.Unique(new Vector3FArrayList());
			Assert.Throws<NotSupportedException>(() => vectorsF.AddRange(new[] { new Vector3F(1f, 2f, 3f), new Vector3F(1f, 2f, 3f) }));
			Assert.Throws<NotSupportedException>(() => vectorsF.AddRange(new Vector3FArrayList(new[] { new Vector3F(1f, 2f, 3f), new Vector3F(1f, 2f, 3f) })));
			Assert.Empty(vectorsF);

			// A range of distinct new values still goes in whole.
			vectorsF.AddRange(new[] { new Vector3F(1f, 2f, 3f), new Vector3F(4f, 5f, 6f) });
			// Both distinct values are added, giving a count of 2.
			Assert.Equal(2, vectorsF.Count);
		}
	}
}
