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
	/// <summary>
	/// A HUD badge showing the remaining campaign time. It is placed in the shared campaign grid
	/// unless its dialogue brings its own anchor.
	/// </summary>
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
			
			LoadUIMovie(filename);
		}
		#endregion
		#region Life time management
		public override void Dispose()
		{
			campaignItem = null;
			
			// base.Dispose runs first so the grid repositions without this badge; parentView is
			// null if the badge was never added to the grid.
			base.Dispose();
			
			if (null != parentView)
			{
				parentView.Reposition();
			}
			parentView = null;
		}
		#endregion
		#region Life cycle
		protected override void OnAutomationComplete()
		{
			// Kept hidden until the popup reports load complete, to avoid showing a half-loaded
			// badge.
			WindowElement.SetVisible(false);
			WindowElement.Center(true);
			dialogue = WindowElement.PopupHandle as LifeViewMonoBehaviour.DialogueBase;
			
			ButtonCustomEventBase[] guiButtons = UnityComponentHelper.FindComponentsRecursively<ButtonCustomEventBase>(dialogue, true);
			// Open buttons carry the campaign item, which HudMediator reads from args.Parameter.
			foreach (var guiButton in guiButtons.Where(button => ViewEventAction.Open == button.OnClickEvent))
			{
				guiButton.ObjectParameter = campaignItem;
			}
			
			UIAdvancedAnchor anchor = UnityComponentHelper.FindComponentRecursively<UIAdvancedAnchor>(dialogue, true);
			// Anchored badges position themselves; the others are moved into the campaign grid and
			// named by definition Id.
			if (!anchor)
			{
				GameObject campaignGridGameObject = GameObject.Find("GUI/GUI HUD/Container (Campaign)");
				if (null != campaignGridGameObject)
				{
					parentView = campaignGridGameObject.FindComponent<UIRepositionGrid>(true);
					if (null != parentView)
					{
						WindowElement.PopupHandle.name = string.Format("CampaignHud{0}", campaignItem.Definition.Id);
						WindowElement.PopupHandle.transform.parent = campaignGridGameObject.transform;
						parentView.Reposition();
					}
				}
			}
			
			// Evaluated on each read: remaining seconds from model ticks, clamped at 0. For
			// example, 50,000,000 ticks left gives 5.
			dialogue.Variables.SetContent("vars.campaignRemaining", dialogue.ToPlaceholder((System.Func<object, object>)delegate(object i) {
				long currentTicks = ((ViewProxy)Facade).Model.Ticks;
				return (long)TimeSpan.FromTicks(Math.Max(0, campaignItem.ExpireTime - currentTicks)).TotalSeconds;
			}));
			
			WindowElement.PopupHandle.OnLoadComplete += this.OnLoadComplete;
			WindowElement.PopupHandle.AddToContainer(Facade);
			
			base.OnAutomationComplete();
		}
		private void OnLoadComplete(object sender, System.EventArgs args)
		{
			// Unsubscribes right away so the badge is made visible only once.
			WindowElement.PopupHandle.OnLoadComplete -= this.OnLoadComplete;
			WindowElement.SetVisible(true);
		}
		protected override bool BlockInput()
		{
			// The badge lets input pass through to the world and HUD.
			return false;
		}
		#endregion
	}
}
