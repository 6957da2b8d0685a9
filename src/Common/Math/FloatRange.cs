namespace Common.Math
{
	using System;

	/// <summary>
	/// 表示一个float类型区间
	/// </summary>
	public struct FloatRange
{
		/// <summary>
	/// The Minimum valie of the range.
		/// </summary>
	public float Min;
		/// <summary>
	/// The Maximum valie of the range.
		/// </summary>
	public float Max;

	public FloatRange( float a, float b )
	{
		this.Min = a;
		this.Max = b;
	}

	public float Range
	{
		get
		{
			// Width regardless of order, e.g. (5, 2) gives 3.
			return Math.Abs( this.Min - this.Max );
		}
	}

	public float Calculate( float percent ) { return this.Min + ( this.Max - this.Min ) * percent; }

	public float GetPercent( float value )
		{
		// Min and Max are passed as stored, not sorted.
		return MathFunctions.FuncRange( this.Min, this.Max, value );
		}
	}
}
