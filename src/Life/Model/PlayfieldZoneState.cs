/*
 * Holds one member, Undefined, which is 0 and so is the default value.
 */
using System;
namespace Life.Model
{
	[Serializable]
	public enum PlayfieldZoneState
	{
		Undefined
	}
}
