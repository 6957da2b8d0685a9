/*
 * A notification with no fields; its type alone is the whole message.
 */
using Common.Mvc;
using Life.Model;
using Common.Tree;
using Life.Model.Data;

namespace CastleLife.Controller
{
	public sealed class FortuneWheelExecuteNotification : CustomControllerNotification<FortuneWheelExecuteNotification> 
	{

	}
}
