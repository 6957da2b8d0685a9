/*
 * Registers or unregisters a playfield zone's behaviour with the module. After registering a zone
 * whose definition id is one of the two listed values, it walks the group returned by Manager.c(),
 * keeps static quest buildings, and sends a view-state notification for each building that
 * tileObject.A accepts for this zone, with the state taken from C(). Unregistering only drops the
 * zone's job. Failures are wrapped in a BehaviourModuleException.
 */
namespace Life.Controller.Commands
{
	using System;
	using Common.Linq;
	using Common.Mvc;
	using Life.Controller;
	using Life.Controller.Module;
	using Life.Model;
	using Life.Model.Data;

	/// <summary>
	/// 桔諒器登記命令。
	/// </summary>
	internal sealed class BehaviourRegisterPlayfieldZoneCommand : SimpleCommand
	{
		/// <summary>
		/// 桔諒械。
		/// </summary>
		private readonly BehaviourModule module;

		/// <summary>
		/// 初始化一個桔諒器登記命令。
		/// </summary>
		/// <param name="b">桔諒械和。</param>
		public BehaviourRegisterPlayfieldZoneCommand(BehaviourModule b)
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
				BehaviourRegisterPlayfieldZoneNotification item = b as BehaviourRegisterPlayfieldZoneNotification;
				if (null != item)
				{
					// Registration comes before the null check below, so a null zone makes the
					// module throw and the building pass never runs.
					this.module.RegisterBehaviourComponent(item.PlayfieldZoneItem, item.Behaviour);

					if (null != item.PlayfieldZoneItem)
					{
						EntityDefinitionBase pza = item.PlayfieldZoneItem.Definition;
						if (pza.Id == 3426u
							||
							pza.Id == 3436u)
						{
							IdleBuildingItemGroup group = item.PlayfieldZoneItem.Manager.c();
							// Only buildings whose definition family is
							// IdleBuildingQuestBuildingStatic reach the loop body.
							foreach (IdleBuildingItem tileObject in group.Where<IdleBuildingItem>((value) =>
							{
								return value.Definition.Family == Family.IdleBuildingQuestBuildingStatic;
							}))
							{
								// A view-state notification is sent only for buildings inside the
								// zone, so buildings elsewhere are not redrawn.
								if (tileObject.A(item.PlayfieldZoneItem))
								{
									IController c = this.Controller;
									PlayfieldTileObjectSetViewStateNotification n = new PlayfieldTileObjectSetViewStateNotification();
									n.TileObjectItem = tileObject;
									n.ViewState = tileObject.C();
									c.SendNotification(n);
								}
							}
						}
					}
					return;
				}

				BehaviourUnregisterPlayfieldZoneNotification item1 = b as BehaviourUnregisterPlayfieldZoneNotification;
				if (null != item1)
				{
					this.module.UnregisterBehaviourComponent(item1.PlayfieldZoneItem);
					return;
				}
			}
			catch (Exception ex)
			{
				throw new BehaviourModuleException(za.bhw.vJ() + ex.Message, ex);
			}
		}
	}
}
