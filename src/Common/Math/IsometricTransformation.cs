namespace Common.Math {
	/// <summary>
	/// Maps the playfield (X and Z on the ground, Y up) onto the screen plane (X right, Y up): one
	/// step along X moves (width, -height) on screen, one step along Z moves (width, height), and
	/// Y lifts by its own amount. The screen Z is 0.
	/// </summary>
	public class IsometricTransformation {
		private readonly float width;
		private readonly float height;

		public IsometricTransformation(float width, float height) {
			this.width = width;
			this.height = height;
		}
		public Vector3F Transform(Vector3F position) {
			return new Vector3F((position.X + position.Z) * width, (position.Z - position.X) * height + position.Y, 0f);
		}
		/// <summary>
		/// The inverse of Transform for points on the ground: the screen Z is ignored and Y comes back 0.
		/// </summary>
		public Vector3F BackwardTransform(Vector3F screen) {
			float sum = screen.X / width;
			float difference = screen.Y / height;
			return new Vector3F((sum - difference) * 0.5f, 0f, (sum + difference) * 0.5f);
		}
	}
}
