/*
 * Loads a HUD widget for one campaign and wires it up once the asset has loaded. Its open buttons
 * receive the campaign as their parameter, and a widget without an anchor is placed into the
 * campaign grid. A remaining-time placeholder is registered, and then the dialogue content is
 * loaded. Compatible-manager selection stays off until that content reports completion. Dispose
 * repositions the grid the widget joined.
 */
using System;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using UnityEngine;
using static LifeViewMonoBehaviour;
using Common.Linq;

namespace CastleLife.View
{
	public sealed class CampaignHudViewComponent : UnityUIViewComponentBase
	{
		#region Variables
		private LifeViewMonoBehaviour.DialogueBase dialogue;
		
		private CampaignItem campaignItem;
		private UIRepositionGrid parentView;
		#endregion
		#region Constructor
		public CampaignHudViewComponent(UnityViewProxy proxy, string filename, CampaignItem campaignItem) : base(proxy)
		{
			this.campaignItem = campaignItem;
			
			// Loading starts in the constructor, after campaignItem is set, so OnLoadComplete can
			// use it.
			LoadAsset(filename);
		}
		#endregion
		#region Life time management
		public override void Dispose()
		{
			campaignItem = null;
			
			base.Dispose();
			
			// Repositioning after base.Dispose lets the grid lay out its remaining entries.
			// parentView is set only when the widget joined the grid.
			if (null != parentView)
			{
				parentView.Reposition();
			}
			parentView = null;
		}
		#endregion
		#region Life cycle
		protected override void OnLoadComplete()
		{
			// Turned off here and back on in the private OnLoadComplete once the content has
			// loaded.
			DisplayElement.SelectCompatibleManager(false);
			DisplayElement.SetActiveInSelf(true);
			dialogue = DisplayElement.Content as LifeViewMonoBehaviour.DialogueBase;
			
			ButtonCustomEventBase[] guiButtons = UnityComponentHelper.FindComponentsRecursively<ButtonCustomEventBase>(dialogue, true);
			// Only buttons whose click event is Open carry the campaign, which CampaignHudMediator
			// reads back from ObjectParameter.
			foreach (var guiButton in guiButtons.Where(button => ViewEventAction.Open == button.OnClickEvent))
			{
				guiButton.ObjectParameter = campaignItem;
			}
			
			UIAdvancedAnchor anchor = UnityComponentHelper.FindComponentRecursively<UIAdvancedAnchor>(dialogue, true);
			// Unity's bool conversion makes !anchor true when no anchor is found. Dialogues with
			// an anchor stay where they are; others move into the grid, but only if the container
			// and its UIRepositionGrid are both found.
			if (!anchor)
			{
				GameObject campaignGridGameObject = GameObject.Find("GUI/GUI HUD/Container (Campaign)");
				if (null != campaignGridGameObject)
				{
					parentView = campaignGridGameObject.FindComponent<UIRepositionGrid>(true);
					if (null != parentView)
					{
						// The name includes the definition id; for example, id 42 gives
						// "CampaignHud42".
						dialogue.name = string.Format("CampaignHud{0}", campaignItem.Definition.Id);
						dialogue.transform.parent = campaignGridGameObject.transform;
						parentView.Reposition();
					}
				}
			}
			
			// Evaluated each time the placeholder is read. It takes ExpiredTime minus the current
			// ticks from Facade.D().a(), clamps the result at 0, and truncates it to whole
			// seconds. For example, 25,000,000 ticks left is 2.5 s, which gives 2.
			dialogue.Placeholders.Set("vars.campaignRemaining", dialogue.ToI18nPlaceholder((System.Func<object, object>)delegate(object i) {
				long currentTicks = Facade.D().a();
				return (long)TimeSpan.FromTicks(Math.Max(0, campaignItem.ExpiredTime - currentTicks)).TotalSeconds;
			}));
			
			// The handler unsubscribes itself on its first call, so the compatible manager is
			// turned back on only once.
			DisplayElement.Content.OnLoadComplete += this.OnLoadComplete;
			DisplayElement.Content.Load(Facade);
			
			base.OnLoadComplete();
		}
		private void OnLoadComplete(object sender, System.EventArgs args)
		{
			DisplayElement.Content.OnLoadComplete -= this.OnLoadComplete;
			DisplayElement.SelectCompatibleManager(true);
		}
		protected override bool OnBack()
		{
			return false;
		}
		#endregion
	}
}
