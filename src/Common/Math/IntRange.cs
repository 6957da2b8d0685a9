namespace Common.Math
{
	using System;

	/// <summary>
	/// 表示一个Int类型区间
	/// </summary>
	public struct IntRange
	{
		/// <summary>
		/// The min value of the range.
		/// </summary>
		public int Min;

		/// <summary>
		/// The max value of the range.
		/// </summary>
		public int Max;

		public IntRange( int a, int b )
		{
			this.Min = a;
			this.Max = b;
		}

		public int Range
		{
			get
			{
				// Width regardless of order, e.g. (-3, 4) gives 7.
				return Math.Abs( this.Min - this.Max );
			}
		}
	}
}
