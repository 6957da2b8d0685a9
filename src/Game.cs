/*
 * Sets up the game loader with the application factory, the soft upgrade value, a list of platform
 * names and four loader bricks. All loader errors go through one handler, which acts only on the
 * first error and tells the controller to shut progress down. It then either shuts down at once or
 * shows a native alert whose button either opens the market or closes the game.
 */
using Life.Controller;
using Life.Model;
using Life.Model.Progress;
using Life.Unity.Application;
using Life.Unity.Model;
using Life.Unity.View;
using System;
using UnityEngine;
using Common.Mvc;

[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
public sealed class Game : UnityLoader
{
	private const int SoftUpgrade = 48;

	public Game(MonoBehaviour behaviour) : base(UnityApplicationFactory.Create(), behaviour, SoftUpgrade,
        new String[] { "ios", "android", "kakao_ios", "kakao_android", "kakaotalk" },
        new UnityLoaderBrickBase[] { new LoadingScreen(), new Tracker(), new Initializer(), new Cheats() }
	)
	{
	}

	protected override void OnError(ErrorSource source, Exception error)
	{
		this.HandleError(source, error);
	}
	internal void HandleError(ErrorSource source, Exception error)
	{
		// Once state is Hold, every later error is ignored, so at most one dialog or shutdown
		// comes from this handler.
		if (State.Hold != this.state)
		{
			this.state = State.Hold;

            Mvc.GetController().SendNotification(new ProgressShutdownNotification());

            // Awake errors get no localized dialog, only a console log and an immediate shutdown.
            if (ErrorSource.Awake == source)
            {
                Debug.LogError(error);
                this.ShutDown();
                return;
            }
            // A version mismatch anywhere among the inner exceptions gets the update dialog
            // instead of the generic error dialog.
            if (Common.Utility.ExceptionHelper.InnerException<InvalidVersionException>(error))
			{
				String title = I18nManager.GetValue("i2_communicateHostError");
				String description = I18nManager.GetValue("i2_invalidVersion");
				String buttonText = I18nManager.GetValue("i2_update");
				Action buttonTouch = new Action(this.OnUpdateButton);
				new UnityNativeDialogAlert(title, description, buttonText, buttonTouch).Show();
			}
			else
			{
                // ViewLoaded failures are logged at Severe level and all other sources at Error
                // level.
                if (source != ErrorSource.ViewLoaded)
                {
                    Log.Error("Initial Of " + source + " Error", error.ToString());
                }
                else
                {
                    Log.Severe("Initial Of " + source + " Error", error.ToString());
                }
				String title = I18nManager.GetValue("i2_errorInitProgram");
				String description = I18nManager.GetValue("i2_restartGame_errorInitProgram");
				if (Common.Utility.ExceptionHelper.InnerException<ProgressModuleException>(error))
				{
					description = I18nManager.GetValue("i2_restartGame_revert");
				}
				String buttonText = I18nManager.GetValue("i2_close");
				Action buttonTouch = new Action(this.ShutDown);
				new UnityNativeDialogAlert(title, description, buttonText, buttonTouch).Show();
			}
		}
	}

	/// <summary>
	/// Opens the market with an empty argument and then shuts down.
	/// </summary>
	private void OnUpdateButton()
	{
		ApplicationContext.OpenMarket(String.Empty);
		ShutDown();
	}

	protected override void OnUpdate()
	{
	}
}
