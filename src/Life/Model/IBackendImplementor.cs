/*
 * An empty marker interface; implementing it adds no members.
 */
namespace Life.Model
{
	public interface IBackendImplementor
	{
	}
}
