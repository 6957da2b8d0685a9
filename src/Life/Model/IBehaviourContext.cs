/*
 * Behaviour contexts are identified by a 64-bit Id.
 */
using System;
namespace Life.Model
{
	public interface IBehaviourContext
	{
		Int64 Id { get; }
	}
}
