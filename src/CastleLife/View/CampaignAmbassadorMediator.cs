/*
 * Shows a clickable ambassador object in the scene for each active campaign that has a matching
 * configuration, and asks for the campaign window when one is clicked. Campaign active and
 * inactive notifications create and tear down one CampaignEntry per CampaignItem in
 * campaignEntries. Creating an entry starts an asset bundle load, and the load callback fills in
 * the display object, places it at the configured position and adds it to the scene. On each input
 * update, a world click is raycast, and a hit on a loaded entry's transform sends a
 * CampaignOpenNotification carrying the campaign and its UI asset.
 */
using System.Collections.Generic;
using Common.Linq;
using Common.Math;
using Common.Mvc;
using Common.Resource;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Controller;
using Life.Unity.Model;
using Life.Unity.Common.Collision;
using UnityEngine;

namespace CastleLife.View
{
	internal sealed class CampaignAmbassadorMediator : UnityMediator<CampaignAmbassadorMediator>
	{
		#region Entry
		/// <summary>
		/// Per-campaign state: LoadJob is set while the asset is loading and is cleared by the load
		/// callback, which then sets DisplayObject.
		/// </summary>
		private class CampaignEntry
		{
			public CampaignItem CampaignItem;
			public CampaignConfiguration CampaignConfiguration;
			
			public IResourceLoaderJob LoadJob;
			public IDisplayObject DisplayObject;
		}
		#endregion
		#region Parameter
		/// <summary>
		/// Links a campaign definition id to an ambassador asset, a world position and a UI asset.
		/// When several configurations share an id, the first in the list is used.
		/// </summary>
		public struct CampaignConfiguration
		{
			public uint CampaignDefinitionId;
			public string AmbassadorAsset;
			public Vector3F AmbassadorPosition;
			public string UIAsset;
		}
		#endregion
		#region Variables
		private readonly IUnityScene						scene;
		private readonly IList<CampaignConfiguration>		configurations;
		/// <summary>
		/// Keyed by CampaignItem, so a campaign that is reported active twice still gets only one
		/// ambassador.
		/// </summary>
		private readonly Dictionary<CampaignItem, CampaignEntry> campaignEntries = new Dictionary<CampaignItem, CampaignEntry>();
		#endregion
		#region Constructor
		/// <summary>
		/// The update callback is added at construction, so clicks are checked against whatever
		/// entries exist at the time of each update.
		/// </summary>
		public CampaignAmbassadorMediator(IUnityScene scene, UnityInputHandler inputHandler, IList<CampaignConfiguration> configurations)
		{
			this.scene = scene;
			this.configurations = configurations;
			
			// add callback to raycast on right click
			inputHandler.AddOnUpdateCallback(OnMouseRightDown);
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
			// The cast result is used directly, so a notification with this ID must be of the
			// matching type.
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
			base.OnRemove();
		}
		#endregion
		#region Campaign changed
		private void OnCampaignBecomeActive(CampaignItem campaignItem)
		{
			// check if campaign ambassador is there
			if (!configurations.Any(config => config.CampaignDefinitionId == campaignItem.Definition.Id))
			{
				return;
			}
			
			// campaign was already created
			if (campaignEntries.ContainsKey(campaignItem))
			{
				return;
			}
			
			// The Any check above ensures that First finds a match here.
			CampaignConfiguration configuration = configurations.First(config => config.CampaignDefinitionId == campaignItem.Definition.Id);
			
			// create entry
			CampaignEntry newEntry = new CampaignEntry() { CampaignItem = campaignItem, CampaignConfiguration = configuration };
			// The entry is added before loading starts, so an inactive notification that arrives
			// during the load can still cancel the job.
			campaignEntries.Add(campaignItem, newEntry);
			
			// load it
			LoadCampaignAmbassador(newEntry);
		}
		private void OnCampaignBecomeInactive(CampaignItem campaign)
		{
			if (!campaignEntries.ContainsKey(campaign))
			{
				return;
			}
			
			CampaignEntry entry = campaignEntries[campaign];
			// Cancelling a pending load and destroying a loaded object covers both stages.
			// Removing the entry afterwards lets a later activation start a fresh load.
			if (null != entry.LoadJob)
			{
				entry.LoadJob.Cancel(true);
			}
			if (null != entry.DisplayObject)
			{
				entry.DisplayObject.Destroy();
			}
			
			campaignEntries.Remove(campaign);
		}
		#endregion
		#region Load
		private void LoadCampaignAmbassador(CampaignEntry campaignEntry)
		{
			// The callback takes the first loaded object and expects it to carry an IDisplayObject
			// component.
			campaignEntry.LoadJob = Facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(campaignEntry.CampaignConfiguration.AmbassadorAsset,
				delegate(Dictionary<string, GameObject> loadedObjects, object[] parameters)
				{
					// Clearing LoadJob marks the entry as loaded, so an inactive notification then
					// destroys the object instead of cancelling the job.
					campaignEntry.LoadJob = null;
					campaignEntry.DisplayObject = loadedObjects.First().Value.GetComponent(typeof(IDisplayObject)) as IDisplayObject;
					
					// set position and scene
					campaignEntry.DisplayObject.SetPosition(campaignEntry.CampaignConfiguration.AmbassadorPosition);
					campaignEntry.DisplayObject.SetScene(scene);
				}, true);
		}
		#endregion
		#region Raycast
		private void OnMouseRightDown(UnityInputHandler inputHandler, float delta)
		{
			// Only clicks on the world are raycast; clicks with any other target are ignored.
			if (UnityInputHandler.EventTarget.World == inputHandler.ClickTarget)
			{
				Ray ray = Facade.GetCamera().ScreenPointToRay(inputHandler.ClickPosition);
				UnityRaycastHit hit;
				// The hit must match the Transform of a loaded entry's display object. Entries
				// that are still loading have a null DisplayObject and are skipped.
				if (UnityCollision.Raycast(ray, out hit, Facade.GetCamera().CullingMask) &&
				    campaignEntries.Any(entry => null != entry.Value.DisplayObject && entry.Value.DisplayObject.Transform == hit.Transform))
				{
					// find entry
					KeyValuePair<CampaignItem, CampaignEntry> clickedEntry = campaignEntries.First(entry => null != entry.Value.DisplayObject && entry.Value.DisplayObject.Transform == hit.Transform);
					
					// open window
					IView view = GetView();
					// The configured UI asset is passed as CustomAsset alongside the campaign.
					CampaignOpenNotification campaignOpenNotif = new CampaignOpenNotification() { Campaign = clickedEntry.Key, CustomAsset = clickedEntry.Value.CampaignConfiguration.UIAsset };
					view.NotifyObservers(campaignOpenNotif);
				}
			}
		}
		#endregion
	}
}
