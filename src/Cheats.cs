using Common.Mvc;
using Life.Unity.Application;

// ReSharper disable once CheckNamespace

/// <summary>
/// Loader brick for developer/debug tooling. It keeps references to the
/// loader and its MVC handler once the loader has been initialized.
/// </summary>
sealed class Cheats : UnityLoaderBrickBase
{
	internal static bool Crash;
	internal static IMvcHandler Mvc;
	internal UnityLoader UnityLoader;

	public Cheats()
	{
	}

	public override void OnActiveUpdate(float deltaTime)
	{
	}

	public override void Init(UnityLoader unityLoader)
	{
		// Mvc is static, so the last initialized instance sets it for all.
		Cheats.Mvc = unityLoader.Mvc;
		this.UnityLoader = unityLoader;
	}

	public override bool OnLoaded(string key)
	{
		// Reports loaded only for the mediator group; any other key returns false.
		if (key != Initializer.MediatorGroupName)
		{
			return false;
		}
		return true;
	}

	public override void OnLoad()
	{
	}
}
