/*
 * Loads the back and front background objects when it is constructed. Once the load completes, it
 * scales, tiles and positions them at the two ends of the depth range and then reports itself to
 * the parent mediator as loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Math;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;

namespace CastleLife.View
{
	public sealed class UnityBackgroundViewComponent : IUnityViewComponent
	{
		private readonly IUnityModuleMediator parentMediator;

		/// <summary>
		/// Max places the back layer and Min places the front layer.
		/// </summary>
		private readonly FloatRange depthRange;

		public UnityBackgroundViewComponent (IUnityModuleMediator parentMediator, FloatRange depthRange)
		{
			this.parentMediator = parentMediator;
			this.depthRange = depthRange;
						
			// The load starts in the constructor, so OnComplete is the only place where the
			// objects can be set up.
			this.parentMediator.Facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject> (new[]{ "Background/BG_BACK", "Background/BG_FRONT" },
			                                                  this.OnComplete, null, true);
		}
		
		void OnComplete(Dictionary<string, GameObject> result, object[] customParameters)
		{
			foreach (var gameObject in result) {
				if (gameObject.Key.Contains ("BG_BACK")) {
					// X scale and texture scale are both 10, so the texture repeats ten times
					// across the wider plane and does not stretch.
					gameObject.Value.transform.localScale = new Vector3 (10, 1, 1);
					gameObject.Value.GetComponent<Renderer> ().material.mainTextureScale = new Vector2 (10, 1);
					gameObject.Value.transform.localPosition = new Vector3 (0, 0, this.depthRange.Max);
				} else if (gameObject.Key.Contains ("BG_FRONT")) {
					gameObject.Value.transform.localScale = new Vector3 (10, 6, 1);
					gameObject.Value.GetComponent<Renderer> ().material.mainTextureScale = new Vector2 (10, 6);
					// The front layer is shifted down on Y and placed at the near end of the depth
					// range.
					gameObject.Value.transform.localPosition = new Vector3 (0, -95.94f, this.depthRange.Min);
				}

				// Set once for each loaded entry.
				Camera.main.farClipPlane = 3700f;
			}

			// Called once after all entries are handled, even when the result is empty.
			this.parentMediator.OnComponentLoaded (this);
		}
	}
}
