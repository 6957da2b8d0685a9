namespace Life.Unity.View
{
	/// <summary>
	/// A view component that shows a window.
	/// </summary>
	public interface IUnityUIViewComponent
	{
	}
}
