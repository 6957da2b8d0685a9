using System.Collections.Generic;

namespace Life.Unity.Model
{
	/// <summary>
	/// Holds the camera of the game world.
	/// </summary>
	public sealed class UnityCameraManager
	{
		private readonly UnityCamera camera;

		public readonly Dictionary<string, object> Attributes = new Dictionary<string, object>();

		public UnityCameraManager(UnityCamera camera)
		{
			this.camera = camera;
		}

		public UnityCamera GetCamera()
		{
			return camera;
		}
	}
}
