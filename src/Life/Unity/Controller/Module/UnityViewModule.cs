/*
 * Wires the Unity view layer into the MVC framework. The constructor builds a UnityViewProxy from
 * the given managers and context, registers it as a model proxy, subscribes to updates and maps
 * the startup-finish and shutdown-invoke notifications to commands. Dispose removes those
 * registrations and drops the shutdown handlers. Shutdown reaches subscribers only through
 * InvokeShutdown, which the shutdown command calls.
 */
using Common.Mvc;
using Life.Controller;
using Life.Controller.Module;
using Life.Model;
using Life.Unity.Controller.Commands;
using Life.Unity.Model;
using System;

namespace Life.Unity.Controller.Module
{
	public sealed class UnityViewModule : IModule, IDisposable
    {
		internal readonly UnityViewProxy ViewProxy;



		/// <summary>
		/// Backing delegate for OnShutdown; it is private so that only InvokeShutdown can raise it.
		/// </summary>
		private   Action                      Shutdown;


		private readonly IMvcHandler          mvc;

		private readonly UpdateHandler        updateHandler;




		public UnityViewModule (IMvcHandler mvcHandler, IApplicationContext context, UpdateHandler update, UnityResourceManager unityResource, DefinitionManager definitionManager, ItemManager itemManager, I18nManager i18nManager, UnityRepresentationManager unityRepresentation, UnityWindowManager unityWindow, UnityCameraManager unityCamera, SettingManager settingManager, IUnityAudioManager audioManager)
		{
			this.mvc                = mvcHandler;


			this.updateHandler       = update;


			ViewProxy                = new UnityViewProxy ();

			ViewProxy.ResourceManager = unityResource;


			ViewProxy.A (definitionManager);

			ViewProxy.A (itemManager);

			ViewProxy.A (i18nManager);

			ViewProxy.RepresentationManager = unityRepresentation;

			ViewProxy.WindowManager = unityWindow;

			ViewProxy.CameraManager = unityCamera;

			ViewProxy.SettingManager = settingManager;

			ViewProxy.AudioManager = audioManager;


			ViewProxy.A (context);


			this.mvc.ModelHandler.RegisterModelProxy (this.ViewProxy);


			// From here on, each update passes its delta time to the proxy through UpdateAction.
			this.updateHandler.Register (UpdateAction);


			// Commands receive this module so they can reach the proxy and the shutdown event.
			this.mvc.GetController().RegisterCommand (CustomNotificationBase<UnityViewStartupFinishNotification>.ID, new UnityViewStartupFinishCommand (this));

			this.mvc.GetController().RegisterCommand (CustomNotificationBase<UnityViewShutdownInvokeNotification>.ID, new UnityViewShutdownInvokeCommand (this));
		}



		public event Action OnShutdown
		{
			add
			{
				this.Shutdown += value;
			}

			remove
			{
				this.Shutdown -= value;
			}
		}



		public void UpdateAction (float deltaTime)
		{
			this.ViewProxy.HandleTimeUpdate (deltaTime);
		}

		public void Dispose ()
		{
			this.mvc.GetController().RemoveCommand (CustomNotificationBase<UnityViewStartupFinishNotification>.ID, 
											   CustomNotificationBase<UnityViewShutdownInvokeNotification>.ID);


			this.updateHandler.Unregister (UpdateAction);


			this.mvc.ModelHandler.RemoveModelProxy<UnityViewProxy> ();
			
			// With the subscribers cleared, a later InvokeShutdown does nothing.
			this.Shutdown = null;
		}


        internal void InvokeShutdown ()
        {
			if (this.Shutdown != null) this.Shutdown ();
        }
	}
}
