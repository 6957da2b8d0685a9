using Common.Math;
using Life.Model;

namespace Life.Unity.Model
{
	/// <summary>
	/// What a citizen's view needs: its item, display object, controller and the path it walks.
	/// Delta is the position along Points, from 0 to 1.
	/// </summary>
	public sealed class ViewCitizenData
	{
		public CharacterItem ParentItem { get; set; }

		public IDisplayObject DisplayObject { get; set; }

		public LifeViewMonoBehaviour.CharacterControllerDefaultBase CharacterController { get; set; }

		public Vector3FList Points { get; set; }

		public NavigationMapPath NavigationPath { get; set; }

		public float Delta { get; set; }

		public bool IsValid()
		{
			return null != ParentItem && null != DisplayObject && null != CharacterController && null != Points && null != NavigationPath;
		}
	}
}
