using System;

namespace Common.Math
{
	public class Optimize
	{
		/// <summary>
		/// 按照 result = a * c >> d 公式来分析精度换得乘算优化
		/// 在小于1000000 的区间内精度安全
		/// 	System.Int64 a
		/// 	System.Int64 b
		/// 
		/// 	System.Int64 c = -1
		/// 	System.Int32 d = -1
		/// </summary>
		public static bool TryDivison( long a, long b, out long c, out int d )
		{
			// Signs are dropped, so c and d describe |a| / |b|.
			a = System.Math.Abs (a);
			b = System.Math.Abs (b);
			var safe = false;
			var intMax = 63;

			// 排除错误
			c = -1;
			d = -1;
			// 除数为0 不能计算。
			if( b == 0 )
				return false;

			// 除数大于被除数为0
			if( a < b )
			{
				// Every quotient below b is 0, shown by c = 0 and d = 0.
				c = 0;
				d = 0;
				return true;
			}
			
			// Powers of two divide by a plain shift, e.g. b = 8 gives c = 1, d = 3.
			for( int i = 0; i <= intMax; i++ )
			{
				long hit = 1L << i;
				if( b == hit )
				{
					c = 1;
					d = i;
					return true;
				}
			}

			for( d = 1; d <= intMax - 1; d++ )
			{
				long hit = 1L << d;
				if( hit <= b )
					continue;

				// 优化公式整形
				c = ( ( 1L << d ) ) / b + 1;
				safe = true;

				// 精度保存法：分界点求值，大于100万进行中间点计算。
				if( a < 1000000 )
				{
					// 1000000:100w 完全求证精确计算
					for( long i = a; i >= 1; i-- )
					{
						// For a under 1000000 every value from a down to 1 is checked exactly.
						if( 
							// 不相等，不安全
							i / b != i * c >> d )
						{
							safe = false;
							break;
						}
					}
				}
				else
				{
					// w域 切り出す
					var somewhere = ( a / b + 1 ) * b;

					// 考虑区间精度问题，进行分界点检查
					if( 
						// 不相等，不安全
						( somewhere - 1 ) / b != ( somewhere - 1 ) * c >> d ||
						// 不相等，不安全
						somewhere / b != ( somewhere ) * c >> d ||
						// 目标本value检查
						a / b != ( a ) * c >> d )
						safe = false;
				}


				// 计算结果检查完毕
				if( safe )
					break;
			}

			// False means no d up to 62 passed the checks; c and d then hold the last try.
			return safe;
		}
	}
}
