/*
 * Passes a cancel notification's demand item to DemandProxy.B and ignores notifications of any
 * other type. A failure in that call is rethrown as a DemandModuleException with the inner message
 * appended. The type check sits outside the try, so a notification of the wrong type never reaches
 * the catch.
 */
namespace Life.Controller.Commands
{
	using System;
	using Common.Mvc;
	using Life.Controller;
	using Life.Controller.Module;

	/// <summary>
	/// 擦嘔取消命令。
	/// </summary>
	internal sealed class DemandCancelCommand : SimpleCommand
	{
		/// <summary>
		/// 和持叔鎗械。
		/// </summary>
		private readonly DemandModule module;

		/// <summary>
		/// 初始化一個隠豚們域兜聞。
		/// </summary>
		/// <param name="b">和持叔鎗械。</param>
		public DemandCancelCommand(DemandModule b)
		{
			this.module = b;
		}

		/// <summary>
		/// 念旋。
		/// </summary>
		/// <param name="b">斌知。</param>
		public override void Execute(IControllerNotification b)
		{
			DemandCancelNotification item = b as DemandCancelNotification;
			if (null != item)
			{
				try
				{
					this.module.DemandProxy.B(item.DemandItem);
				}
				catch (Exception ex)
				{
					throw new DemandModuleException(za.bhw.vL() + ex.Message, ex);
				}
			}
		}
	}
}
