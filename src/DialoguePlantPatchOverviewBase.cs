/*
 * Lists the custom offers of a tile object as cloned offer tiles. SetCustomOfferItemModels records
 * the offers as map keys that have no tile yet. Load caches the tile parent and scroll views,
 * hides the three templates and calls RefreshContent, which clones one template per offer
 * according to its state and stores each clone against its offer. Clear destroys those clones and
 * empties the map, so the offers must be set again before the next Load.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.Linq;
using CastleLife.View;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Resource;
using Life.Unity.Model;
using Life.Unity.View;
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
	public abstract class DialoguePlantPatchOverviewBase : DialogueTileObjectBase, IUnityCustomOfferItemsProcessor
	{
		public DialogueShopOfferTileObjectBase OfferPrefab;

		public DialogueShopOfferTileObjectBase OfferNoRequirementPrefab;

		public DialogueShopOfferTileObjectBase OfferLimitExceededPrefab;

		private Dictionary<OfferItem, DialogueShopOfferTileObjectBase> objectByItem = new Dictionary<OfferItem, DialogueShopOfferTileObjectBase>();

		/// <summary>
		/// Holds the handlers combined and removed through the TriggerOfferUpdate event accessors
		/// below.
		/// </summary>
		private Action<OfferItem, float> triggerOfferUpdate;

		/// <summary>
		/// Parent of the OfferPrefab template, taken once on the first Load; every clone is created
		/// under it.
		/// </summary>
		private GameObject parentObject;

		/// <summary>
		/// Scroll views found under this dialog on the first Load and reset on every Clear.
		/// </summary>
		private IEnumerable<UnityUIHelper.ResetScrollViewHelper> resetScrollViewHelpers;

		[ObfuscationAttribute(Exclude = true)]
		public event Action<OfferItem, float> TriggerOfferUpdate
		{
			add
			{
				triggerOfferUpdate = (Action<OfferItem, float>)Delegate.Combine(triggerOfferUpdate, value);
			}
			remove
			{
				triggerOfferUpdate = (Action<OfferItem, float>)Delegate.Remove(triggerOfferUpdate, value);
			}
		}

		/// <summary>
		/// Hides the base class's TileObjectItem with a property that only this class can set.
		/// </summary>
		public new TileObjectItem TileObjectItem { get; private set; }

		public override void Load(UnityViewProxy viewProxy)
		{
			if (null == parentObject)
			{
				parentObject = OfferPrefab.transform.parent.gameObject;
			}
			UnityUIHelper.HidePrefabs(OfferPrefab.gameObject);
			UnityUIHelper.HidePrefabs(OfferNoRequirementPrefab.gameObject);
			UnityUIHelper.HidePrefabs(OfferLimitExceededPrefab.gameObject);
			if (null == resetScrollViewHelpers)
			{
				resetScrollViewHelpers = UnityUIHelper.ResetScrollViewHelper.CollectScrollViews(base.gameObject);
			}
			base.Load(viewProxy);
			// Runs after base.Load and before buttons and animations are refreshed, so those
			// refreshes see the new offer tiles.
			RefreshContent();
			base.RefreshButtons();
			base.RefreshAnimations();
		}

		/// <summary>
		/// Clones are destroyed and the map cleared, so SetCustomOfferItemModels can run again before
		/// the next Initialize.
		/// </summary>
		public override void Clear()
		{
			foreach (DialogueShopOfferTileObjectBase value in objectByItem.Values)
			{
				UnityEngine.Object.Destroy(value.gameObject);
			}
			objectByItem.Clear();
			UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers(resetScrollViewHelpers);
			base.Clear();
		}

		private void RefreshContent()
		{
			// Offers are taken in ascending order of their definition's Entry and numbered from 0,
			// so the third clone gets a name ending in -02. The keys are copied to an array first
			// because each pass writes its clone back into objectByItem.
			int offerIndex = 0;
			OfferItem[] offerKeys = objectByItem.Keys.ToArray();
			foreach (OfferItem offerItem in offerKeys.OrderBy(delegate(OfferItem item)
			{
				return ((EntityDefinitionBase)item.OfferDefinition).Entry;
			}))
			{
				DialogueShopOfferTileObjectBase dialogueShopOfferTileObjectBase;
				// NoOfferedRequirements and LimitExceeded offers each get their own template; any
				// other state uses OfferPrefab.
				if (offerItem.State == OfferState.NoOfferedRequirements)
				{
					dialogueShopOfferTileObjectBase = UnityGameObjectHelper.FindComponent<DialogueShopOfferTileObjectBase>(UnityUIHelper.CreateChild(parentObject, OfferNoRequirementPrefab.gameObject), true);
				}
				else if (offerItem.State == OfferState.LimitExceeded)
				{
					dialogueShopOfferTileObjectBase = UnityGameObjectHelper.FindComponent<DialogueShopOfferTileObjectBase>(UnityUIHelper.CreateChild(parentObject, OfferLimitExceededPrefab.gameObject), true);
				}
				else
				{
					dialogueShopOfferTileObjectBase = UnityGameObjectHelper.FindComponent<DialogueShopOfferTileObjectBase>(UnityUIHelper.CreateChild(parentObject, OfferPrefab.gameObject), true);
				}
				// When the tile has a custom event button, the offer becomes that button's object
				// parameter.
				if (null != UnityComponentHelper.FindComponent<LifeViewMonoBehaviour.ButtonCustomEventBase>(dialogueShopOfferTileObjectBase, true))
				{
					UnityComponentHelper.FindComponent<LifeViewMonoBehaviour.ButtonCustomEventBase>(dialogueShopOfferTileObjectBase, true).ObjectParameter = offerItem;
				}
				dialogueShopOfferTileObjectBase.name = string.Format(GetType().Name + "-{0:00}", offerIndex++);
				dialogueShopOfferTileObjectBase.Bind(offerItem, null);
				dialogueShopOfferTileObjectBase.gameObject.SetActive(true);
				objectByItem[offerItem] = dialogueShopOfferTileObjectBase;
				PendingLoadContent.Add(dialogueShopOfferTileObjectBase);
			}
		}

		/// <summary>
		/// Dictionary.Add throws on an offer already present, so this must follow a Clear if the
		/// dialog was loaded before.
		/// </summary>
		public void SetCustomOfferItemModels(IEnumerable<OfferItem> offerItems)
		{
			foreach (OfferItem offerItem in offerItems)
			{
				objectByItem.Add(offerItem, null);
			}
		}
	}
}
