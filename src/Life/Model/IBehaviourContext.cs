using System;
namespace Life.Model
{
	public interface IBehaviourContext
	{
	}
}
