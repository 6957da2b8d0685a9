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
			var iso = new IsometricTransformation(2, 1);

			Assert.Equal(new Vector3F(16f, 2f, 0f), iso.Transform(new Vector3F(3f, 0f, 5f)));
			// Height lifts the point on the screen only.
			Assert.Equal(new Vector3F(16f, 4.5f, 0f), iso.Transform(new Vector3F(3f, 2.5f, 5f)));

			foreach (var cell in new[] { new Vector3F(0f, 0f, 0f), new Vector3F(3f, 0f, 5f), new Vector3F(-7f, 0f, 12f), new Vector3F(40f, 0f, -1f) })
			{
				Assert.Equal(cell, iso.BackwardTransform(iso.Transform(cell)));
			}
		}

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

			Assert.Equal("18", formula.Evaluate("fee_amount * amount * weight"));
			Assert.Equal("33", formula.Evaluate("amount > 10 ? ceil(fee_amount * amount * 0.9) : fee_amount * amount"));
			Assert.Equal("36", formula.Evaluate("amount < 10 ? 0 : fee_amount * amount"));
			Assert.Equal("-6", formula.Evaluate("-(fee_amount + 3) * max(1, weight)"));
			Assert.Equal("512", formula.Evaluate("2 ^ 3 ^ 2"));
			Assert.Equal("255", formula.Evaluate("0xFF"));
			// A lone name comes back as its text, as the texts' placeholders need.
			Assert.Equal("player", formula.Evaluate("player"));
			Assert.Throws<ApplicationException>(() => formula.Evaluate("(amount + 1"));
			Assert.Throws<ApplicationException>(() => formula.Evaluate("amount : 1"));
		}

		[Fact]
		public void ArrayLists_InsertRemoveAndRangeRules()
		{
			var vectors = new Vector3FArrayList(new[] { new Vector3F(1f, 0f, 0f), new Vector3F(2f, 0f, 0f) });
			vectors.Insert(2, new Vector3F(3f, 0f, 0f));
			vectors.Insert(0, Vector3F.Zero);
			Assert.Equal(4, vectors.Count);
			Assert.Equal(new Vector3F(3f, 0f, 0f), vectors[3]);
			Assert.Throws<ArgumentOutOfRangeException>(() => vectors.Insert(5, Vector3F.One));
			Assert.Throws<ArgumentOutOfRangeException>(() => vectors.Insert(-1, Vector3F.One));

			vectors.Remove(Vector3F.One);
			Assert.Equal(4, vectors.Count);
			vectors.Remove(new Vector3F(1f, 0f, 0f));
			Assert.Equal(new[] { Vector3F.Zero, new Vector3F(2f, 0f, 0f), new Vector3F(3f, 0f, 0f) }, vectors.ToArray());
			Assert.Throws<ArgumentOutOfRangeException>(() => vectors.RemoveAt(3));

			var numbers = new DoubleArrayList(new[] { 0.0, 1.0, 2.0, 3.0, 4.0 });
			Assert.Throws<ArgumentException>(() => numbers.RemoveRange(3, 3));
			Assert.Throws<ArgumentOutOfRangeException>(() => numbers.RemoveRange(1, -1));
			numbers.RemoveRange(1, 2);
			Assert.Equal(new[] { 0.0, 3.0, 4.0 }, numbers.ToArray());
			numbers.RemoveRange(3, 0);
			Assert.Equal(3, numbers.Count);

			// A changed list ends a running enumeration.
			var enumerator = numbers.GetEnumerator();
			Assert.True(enumerator.MoveNext());
			numbers.Insert(1, 9.0);
			Assert.Throws<InvalidOperationException>(() => enumerator.MoveNext());
		}
	}
}
