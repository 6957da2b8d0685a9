/*
 * Registers or unregisters a tile object's behaviour with the module, according to which
 * tile-object notification arrives, and ignores any other type. Any failure, such as the
 * ArgumentNullException the module raises for a null item or behaviour, is rethrown as a
 * BehaviourModuleException whose message ends with the inner one.
 */
namespace Life.Controller.Commands
{
	using System;
	using Common.Mvc;
	using Life.Controller;
	using Life.Controller.Module;
	using Life.Model;

	/// <summary>
	/// 桔諒器登記命令。
	/// </summary>
	internal sealed class BehaviourRegisterTileObjectCommand : SimpleCommand
	{
		/// <summary>
		/// 桔諒械。
		/// </summary>
		private readonly BehaviourModule module;

		/// <summary>
		/// 初始化一個桔諒器登記命令。
		/// </summary>
		/// <param name="b">桔諒械和。</param>
		public BehaviourRegisterTileObjectCommand(BehaviourModule b)
		{
			this.module = b;
		}

		/// <summary>
		/// 念旋。
		/// </summary>
		/// <param name="b">斌知。</param>
		public override void Execute(IControllerNotification b)
		{
			try
			{
				BehaviourRegisterTileObjectNotification item = b as BehaviourRegisterTileObjectNotification;
				if (null != item)
				{
					// A second registration for the same tile object returns early in the module
					// and keeps the first behaviour.
					this.module.RegisterBehaviourComponent(item.TileObjectItem, item.Behaviour);
					return;
				}

				BehaviourUnregisterTileObjectNotification item1 = b as BehaviourUnregisterTileObjectNotification;
				if (null != item1)
				{
					this.module.UnregisterBehaviourComponent(item1.TileObjectItem);
					return;
				}
			}
			catch (Exception ex)
			{
				throw new BehaviourModuleException(za.bhw.vK() + ex.Message, ex);
			}
		}
	}
}
