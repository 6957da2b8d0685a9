/*
 * Keeps one HUD view component for each active campaign whose definition names an asset, building
 * the filename from a pattern. Inactive notifications and OnRemove dispose the components and drop
 * them. Open events from any component are turned into a CampaignOpenNotification for the campaign
 * carried in the event's parameter.
 */
using System.Collections.Generic;
using UnityEngine;
using Common.Linq;
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;

namespace CastleLife.View
{
	internal sealed class CampaignHudMediator : UnityMediator<CampaignHudMediator>
	{
		#region Variables
		/// <summary>
		/// {0} is replaced with the definition's Asset; for example, Asset "Sand" gives
		/// "UI/GUIHUD/widgets/GUI_Hud_Sand".
		/// </summary>
		private readonly string										formatFilenameUIHud = "UI/GUIHUD/widgets/GUI_Hud_{0}";
		private Dictionary<CampaignItem, CampaignHudViewComponent>	viewComponentsByCampaign = new Dictionary<CampaignItem, CampaignHudViewComponent>();
		#endregion
		#region Constructor
		public CampaignHudMediator()
		{
		}
		#endregion
		#region Life time management
		public override void RegisterNotificationInterests()
		{
			GetView().RegisterMediator(this, new[] {
				CampaignBecameActiveNotification.ID,
				CampaignBecameInactiveNotification.ID
			});
		}
		public override void HandleNotification(IViewNotification notification)
		{
			if (CampaignBecameActiveNotification.ID == notification.GetID())
			{
				CampaignBecameActiveNotification notif = notification as CampaignBecameActiveNotification;
				OnCampaignBecomeActive(notif.Campaign);
			}
			else if (CampaignBecameInactiveNotification.ID == notification.GetID())
			{
				CampaignBecameInactiveNotification notif = notification as CampaignBecameInactiveNotification;
				OnCampaignBecomeInactive(notif.Campaign);
			}
		}
		public override void OnRegister()
		{
			base.OnRegister();
		}
		public override void OnRemove()
		{
			// The keys are copied to a list first, because OnCampaignBecomeInactive removes
			// entries from the dictionary and would break enumeration of Keys.
			viewComponentsByCampaign.Keys.ToList().ForEach(campaign => OnCampaignBecomeInactive(campaign));
			base.OnRemove();
		}
		#endregion
		#region Campaign changed
		private void OnCampaignBecomeActive(CampaignItem campaignItem)
		{
			// check if campaign is have a ui string for the hud
			if (string.IsNullOrEmpty(campaignItem.Definition.Asset))
			{
				return;
			}
			
			// check if view component exists
			if (viewComponentsByCampaign.ContainsKey(campaignItem))
			{
				return;
			}
			
			// create view component
			CampaignHudViewComponent campaignHudViewComponent = new CampaignHudViewComponent(Facade, string.Format(formatFilenameUIHud, campaignItem.Definition.Asset), campaignItem);
			// Every component reports through this one callback. The campaign comes back through
			// the event's ObjectParameter.
			campaignHudViewComponent.OnEvent += OnEventCallback;
			viewComponentsByCampaign.Add(campaignItem, campaignHudViewComponent);
		}
		private void OnCampaignBecomeInactive(CampaignItem campaign)
		{
			// check if view component exists
			if (!viewComponentsByCampaign.ContainsKey(campaign))
			{
				return;
			}
			
			// remove view component
			viewComponentsByCampaign[campaign].Dispose();
			viewComponentsByCampaign.Remove(campaign);
		}
		#endregion
		#region Event callbacks
		private void OnEventCallback(object sender, ViewEventArguments args)
		{
			// Only Open is handled; other actions are ignored.
			switch (args.Action)
			{
				case ViewEventAction.Open:
					{
						CampaignItem campaignItem = args.ObjectParameter as CampaignItem;
						
					IView view = GetView();
					// Unlike the ambassador click, no CustomAsset is set here.
					CampaignOpenNotification campaignOpenNotif = new CampaignOpenNotification() { Campaign = campaignItem };
					view.NotifyObservers(campaignOpenNotif);
					}
					break;
			}
		}
		#endregion
	}
}
