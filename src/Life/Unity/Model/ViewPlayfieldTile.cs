namespace Life.Unity.Model
{
	/// <summary>
	/// A tile position on the playfield.
	/// </summary>
	public sealed class ViewPlayfieldTile
	{
		public int X;
		public int Y;
		public int Z;

		public ViewPlayfieldTile()
		{
		}

		public ViewPlayfieldTile(int x, int y, int z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}
}
