using System;
using Common.Mvc;
using Life.Unity.Common.Mvc;

namespace Life.Unity.View
{
	/// <summary>
	/// Creates the camera focus view component when registered and hands it each focus request.
	/// </summary>
	public sealed class UnityCameraFocusMediator : UnityMediator<UnityCameraFocusMediator>
	{
		private readonly Func<IUnityModuleMediator, UnityCameraFocusViewComponent> viewComponentDelegate;

		private UnityCameraFocusViewComponent cameraFocusViewComponent;

		public UnityCameraFocusMediator(Func<IUnityModuleMediator, UnityCameraFocusViewComponent> viewComponentDelegate)
		{
			this.viewComponentDelegate = viewComponentDelegate;
		}

		public override void RegisterNotificationInterests()
		{
			GetView().RegisterMediator(this, new[] { UnityCameraFocusTileObjectNotification.ID });
		}

		public override void OnRegister()
		{
			this.cameraFocusViewComponent = this.viewComponentDelegate(this);
			base.OnRegister();
		}

		public override void HandleNotification(IViewNotification notification)
		{
			var focusNotification = notification as UnityCameraFocusTileObjectNotification;
			// The requests carry no zoom, so the camera keeps its zoom while it moves.
			this.cameraFocusViewComponent.Focus(focusNotification.TileObjectItem, focusNotification.Offset, focusNotification.Duration, 1f, false);
		}
	}
}
