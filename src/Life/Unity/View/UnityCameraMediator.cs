/*
 * Builds the camera view component on registration, passing itself as the module mediator, and
 * turns its input control on; removal turns control off and relies on registration having created
 * the component.
 */
using System;
using Common.Mvc;
using Life.Unity.Common.Mvc;

namespace Life.Unity.View
{
	public sealed class UnityCameraMediator : UnityMediator<UnityCameraMediator>
	{
		private readonly Func<IUnityModuleMediator, UnityCameraViewComponent> viewComponentDelegate;
		
		
		
		private UnityCameraViewComponent cameraViewComponent;
		
		
		
		public UnityCameraMediator(Func<IUnityModuleMediator, UnityCameraViewComponent> viewComponentDelegate)
		{
			this.viewComponentDelegate = viewComponentDelegate;
		}



		public override void OnRegister()
		{
			this.cameraViewComponent = this.viewComponentDelegate(this);
			this.cameraViewComponent.SetControlEnabled(true);
			
			base.OnRegister();
		}



		public override void OnRemove()
		{
			this.cameraViewComponent.SetControlEnabled(false);
		}	
	}
}
