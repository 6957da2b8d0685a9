/*
 * Holds two values fixed at construction; only the second can be read back, through GetSecond.
 */
namespace Common.Collection
{
	public class Pair<TFirst, TSecond>
	{
		private readonly TFirst first;
		private readonly TSecond second;

		public Pair(TFirst first, TSecond second)
		{
			this.first = first;
			this.second = second;
		}

		public TSecond GetSecond()
			{ return this.second; }
	}
}
