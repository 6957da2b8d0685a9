/*
 * A notification whose DefinitionId FortuneWheelCommands passes on to FortuneWheelModule.StartUp.
 */
using Common.Mvc;
using Life.Model;
using Common.Tree;
using Life.Model.Data;

namespace CastleLife.Controller
{
    public sealed class FortuneWheelStartUpNotification : CustomControllerNotification<FortuneWheelStartUpNotification> 
	{
		public uint DefinitionId;
	}
}
