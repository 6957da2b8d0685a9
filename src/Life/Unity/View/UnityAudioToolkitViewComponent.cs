using System.Collections.Generic;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	/// <summary>
	/// Puts the audio configuration prefab into the scene, which brings the AudioController that
	/// UnityAudioToolkitManager plays through.
	/// </summary>
	public sealed class UnityAudioToolkitViewComponent : IUnityViewComponent
	{
		private readonly IUnityModuleMediator mediator;
		private readonly string asset;

		public UnityAudioToolkitViewComponent(IUnityModuleMediator mediator, string asset)
		{
			this.mediator = mediator;
			this.asset = asset;
		}

		public void Load()
		{
			this.mediator.Facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(this.asset, this.OnLoaded);
		}

		private void OnLoaded(Dictionary<string, GameObject> items, object[] args)
		{
			foreach (GameObject prefab in items.Values)
			{
				Object.Instantiate(prefab);
			}
			this.mediator.OnComponentLoaded(this);
		}
	}
}
