/*
 * Shows a thumbnail of a tile object's definition on this object's UIAdvancedTexture. Load starts
 * an asynchronous thumbnail job, and OnSuccessLoad puts the first returned texture in place; Clear
 * cancels a job that is still pending. Buttons and animations are refreshed only after the texture
 * is set, or straight away when there is no texture component.
 */
using System;
using System.Collections.Generic;
using CastleLife.View;
using Common.Linq;
using Life.Model;
using Life.Unity.Common.Resource;
using Life.Unity.Model;
using Life.Unity.View;
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
	public abstract class DialogueTileObjectIconContainerBase : LifeViewMonoBehaviour.DialogueBase, IUnityTileObjectItemsProcessor
	{
		public bool DisplayUpgradeFromItem;

		private TileObjectItem tileObjectItem;

		private IViewLoadJob loadJob;

		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);
			if (null == GetComponent<UIAdvancedTexture>(true))
			{
				RefreshButtons();
				RefreshAnimations();
				return;
			}
			TileObjectDefinition tileObjectDefinition = tileObjectItem.Definition;
			// With DisplayUpgradeFromItem set and T() not empty, the definition of the last
			// element of T() is shown instead of the item's own.
			if (DisplayUpgradeFromItem && 0 < tileObjectItem.T().Count)
			{
				tileObjectDefinition = tileObjectItem.T().Last().Definition;
			}
			loadJob = UnityTileObjectRepresentationFactory.CreateThumbnails(new TileObjectDefinition[1] { tileObjectDefinition }, OnSuccessLoad, null, viewProxy.ResourceManager);
		}

		public override void Clear()
		{
			if (loadJob != null)
			{
				loadJob.Cancel();
				loadJob = null;
			}
			base.Clear();
		}

		public void SetTileObjectItemModels(IEnumerable<TileObjectItem> tileObjectItems)
		{
			// Only the first item of the sequence is kept.
			tileObjectItem = tileObjectItems.First();
		}

		private void OnSuccessLoad(Dictionary<string, Texture2D> result, object[] parameters)
		{
			// The job has finished, so the reference is dropped to keep Clear from cancelling it.
			loadJob = null;
			if (0 < result.Count)
			{
				KeyValuePair<string, Texture2D> keyValuePair = result.First();
				GetComponent<UIAdvancedTexture>().mainTexture = keyValuePair.Value;
				UnityUIHelper.MakePixelPerfect(base.transform);
			}
			RefreshButtons();
			RefreshAnimations();
		}
	}
}
