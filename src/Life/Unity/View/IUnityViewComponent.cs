namespace Life.Unity.View
{
	/// <summary>
	/// A view component of a Unity mediator.
	/// </summary>
	public interface IUnityViewComponent
	{
	}
}
