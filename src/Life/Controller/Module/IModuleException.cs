namespace Life.Controller.Module
{
	/// <summary>
	/// Marks the exceptions that a module's commands throw for the module's own failures.
	/// </summary>
	public interface IModuleException
	{
	}
}
