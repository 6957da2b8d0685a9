/*
 * Wraps the poll dialog prefab. The constructor starts loading the asset. When loading completes,
 * OnLoadComplete activates the element, finds the dialog component and hands the shared PollData
 * to the dialog's bridge component. OpenView and CloseView do nothing until that load has
 * finished.
 */
using Common.Mvc;

using Life.Unity.View;
using Life.Unity.Utility;
using Life.Unity.Model;

using UnityEngine;

namespace CastleLife.View
{
	public sealed class PollViewComponent : UnityUIViewComponentBase
	{
		
		private PollData data;
		

		private ApplicationViewMonoBehaviour.DialoguePollBase dialogue;

		private ApplicationViewMonoBehaviour.BridgePollDataBase pollBridge;
		
		public PollViewComponent (UnityViewProxy module,PollData data,string assetName):base(module)
		{
			this.data = data;
			
			LoadAsset(assetName);
		}
		
		
		/// <summary>
		/// Disposes the PollData it received even though the mediator created it, so that object is
		/// finished once the view is gone.
		/// </summary>
		public override void Dispose ()
		{
			dialogue = null;
			
			data.Dispose();
			data = null;

			base.Dispose ();
		}
		
		
		protected override void OnLoadComplete ()
		{
			base.DisplayElement.Content.Load (Facade);
			base.DisplayElement.SelectCompatibleManager (true);
			base.DisplayElement.SetActiveInSelf(true);


			// The bridge is searched for from the dialog object, so a prefab without the dialog
			// component fails here rather than later.
			dialogue = base.DisplayElement.GetComponentInWindowGameObject<ApplicationViewMonoBehaviour.DialoguePollBase>(false) as ApplicationViewMonoBehaviour.DialoguePollBase;
			pollBridge = UnityComponentHelper.FindComponent<ApplicationViewMonoBehaviour.BridgePollDataBase>( dialogue, true );
			pollBridge.SetData( data );
			dialogue.c();
		}
		
		
		public void CloseView ()
		{
			if (null != dialogue) {
				dialogue.c();
			}
		}
		
		public void OpenView()
		{
			if (null != dialogue) {
				dialogue.D();
			}
		}
		
		/// <summary>
		/// Returns true on every call, whatever the dialog's state.
		/// </summary>
		protected override bool OnBack ()
		{
			return true; 
		}
	}
}
