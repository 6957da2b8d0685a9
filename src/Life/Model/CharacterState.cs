/*
 * Serializable character state with Unknown as the zero default, then OK and NoRequirements.
 */
namespace Life.Model
{
	using System;

	[Serializable]
	public enum CharacterState
	{
		Unknown=0,
		OK=1,
		NoRequirements = 2,
	}
}
