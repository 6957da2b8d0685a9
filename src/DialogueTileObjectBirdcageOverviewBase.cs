/*
 * Shows a birdcage tile object. The widgets placed in it fill a fixed row of slots, and its
 * general offers, other than widget offers, are listed as cloned containers under the parent of
 * OfferPrefab. A shop panel opens and closes on request. SetGeneralOfferItemModels records the
 * offers. Load caches the parent and scroll views, hides the templates, runs the base load, then
 * RefreshWidgets and RefreshContent, and closes the shop. GetDialogueKeys decides which offers get
 * containers, and Clear releases exactly those. Slots and containers are attached to ContentParent
 * when one is set, otherwise they go to PendingLoadContent.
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
	public abstract class DialogueTileObjectBirdcageOverviewBase : DialogueTileObjectBase, IUnityCustomOfferItemsProcessor, IUnityGeneralOfferItemsProcessor
	{
		public DialogueAdvancedOfferItemContainerBase OfferPrefab;

		public DialogueAdvancedOfferItemContainerBase OfferNoRequirementPrefab;

		public DialogueAdvancedOfferItemContainerBase OfferLimitExceededPrefab;

		public DialogueWidgetItemContainerBase[] WidgetItemContainers;

		public GameObject ShopGameObject;

		/// <summary>
		/// Keyed by offer. Widget offers keep a null value, because only the offers returned by
		/// GetDialogueKeys receive a container.
		/// </summary>
		private Dictionary<OfferItem, DialogueAdvancedOfferItemContainerBase> objectByItem = new Dictionary<OfferItem, DialogueAdvancedOfferItemContainerBase>();

		/// <summary>
		/// Parent of the OfferPrefab template, taken once on the first Load; every container is
		/// created under it.
		/// </summary>
		private Transform offerPrefabParentTransform;

		/// <summary>
		/// Scroll views found under this dialog on the first Load and reset on every Clear.
		/// </summary>
		private IEnumerable<UnityUIHelper.ResetScrollViewHelper> resetScrollViewHelpers;

		public override void Load(UnityViewProxy viewProxy)
		{
			if (null == offerPrefabParentTransform)
			{
				offerPrefabParentTransform = OfferPrefab.transform.parent;
			}
			UnityUIHelper.HidePrefabs(OfferPrefab.gameObject);
			UnityUIHelper.HidePrefabs(OfferNoRequirementPrefab.gameObject);
			UnityUIHelper.HidePrefabs(OfferLimitExceededPrefab.gameObject);
			if (null == resetScrollViewHelpers)
			{
				resetScrollViewHelpers = UnityUIHelper.ResetScrollViewHelper.CollectScrollViews(base.gameObject);
			}
			base.Load(viewProxy);
			RefreshWidgets();
			RefreshContent();
			// The shop panel always starts closed after a load.
			CloseShop();
			base.RefreshButtons();
			base.RefreshAnimations();
		}

		public override void Clear()
		{
			// Iterates only the offers that RefreshContent filled, so the null values of widget
			// offers are never touched. Each container is cleared before its object is destroyed.
			foreach (OfferItem item in GetDialogueKeys())
			{
				objectByItem[item].Clear();
				UnityEngine.Object.Destroy(objectByItem[item].gameObject);
			}
			objectByItem.Clear();
			UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers(resetScrollViewHelpers);
			base.Clear();
		}

		public override void RefreshOffer(OfferItem offerItem, RootItem sourceItem, object sourceParameter)
		{
			// Refreshes the slots and closes the shop before the base class handles the updated
			// offer.
			RefreshWidgets();
			CloseShop();
			base.RefreshOffer(offerItem, sourceItem, sourceParameter);
		}

		[ObfuscationAttribute(Exclude = true)]
		public void OpenShop()
		{
			ShopGameObject.SetActive(true);
		}

		[ObfuscationAttribute(Exclude = true)]
		public void CloseShop()
		{
			ShopGameObject.SetActive(false);
		}

		[ObfuscationAttribute(Exclude = true)]
		public void HighlightWidget()
		{
			// Highlights the slot whose button hierarchy contains UIButton.current, the button
			// whose event is being handled. Every other slot returns to Normal or Empty, depending
			// on whether it holds a widget.
			DialogueWidgetItemContainerBase[] widgetItemContainers = WidgetItemContainers;
			foreach (DialogueWidgetItemContainerBase dialogueWidgetItemContainerBase in widgetItemContainers)
			{
				UIButton[] componentsRecursively = UnityComponentHelper.FindComponentsRecursively<UIButton>(dialogueWidgetItemContainerBase.transform, true);
				if (componentsRecursively.Any((UIButton b) => b == UIButton.current))
				{
					dialogueWidgetItemContainerBase.SetState(DialogueWidgetItemContainerBase.State.Highlight);
				}
				else if (null != dialogueWidgetItemContainerBase.WidgetItem)
				{
					dialogueWidgetItemContainerBase.SetState(DialogueWidgetItemContainerBase.State.Normal);
				}
				else
				{
					dialogueWidgetItemContainerBase.SetState(DialogueWidgetItemContainerBase.State.Empty);
				}
			}
		}

		private void RefreshWidgets()
		{
			// Fills slots in order with the contents placed at GenericContent. For example, with 4
			// slots and 2 such widgets, slots 0 and 1 get widgets and slots 2 and 3 are emptied.
			// With 6 widgets, only the first 4 are shown.
			int filledCount = 0;
			foreach (WidgetItem item in from w in TileObjectItem.Contents
				where w.PlacedAt == TileObjectItem.GenericContent
				select w)
			{
				if (filledCount >= WidgetItemContainers.Length)
				{
					break;
				}
				DialogueWidgetItemContainerBase dialogueWidgetItemContainerBase = WidgetItemContainers[filledCount];
				dialogueWidgetItemContainerBase.SetWidget(item, DialogueWidgetItemContainerBase.State.Normal);
				// With a content parent, slots are attached to it rather than added to this
				// dialog's PendingLoadContent.
				if (base.ContentParent != null)
				{
					dialogueWidgetItemContainerBase.SetContentParent(base.ContentParent);
				}
				else
				{
					PendingLoadContent.Add(dialogueWidgetItemContainerBase);
				}
				filledCount++;
			}
			// Slots left over after the placed widgets are emptied, so no widget from an earlier
			// load stays visible.
			for (int i = filledCount; i < WidgetItemContainers.Length; i++)
			{
				DialogueWidgetItemContainerBase dialogueWidgetItemContainerBase2 = WidgetItemContainers[i];
				dialogueWidgetItemContainerBase2.SetWidget(null, DialogueWidgetItemContainerBase.State.Empty);
				if (base.ContentParent != null)
				{
					dialogueWidgetItemContainerBase2.SetContentParent(base.ContentParent);
				}
				else
				{
					PendingLoadContent.Add(dialogueWidgetItemContainerBase2);
				}
			}
			// A final pass resets each slot's state from whether it holds a widget, which also
			// clears any highlight set earlier by HighlightWidget.
			DialogueWidgetItemContainerBase[] widgetItemContainers = WidgetItemContainers;
			foreach (DialogueWidgetItemContainerBase dialogueWidgetItemContainerBase3 in widgetItemContainers)
			{
				if (null != dialogueWidgetItemContainerBase3.WidgetItem)
				{
					dialogueWidgetItemContainerBase3.SetState(DialogueWidgetItemContainerBase.State.Normal);
				}
				else
				{
					dialogueWidgetItemContainerBase3.SetState(DialogueWidgetItemContainerBase.State.Empty);
				}
			}
		}

		private void RefreshContent()
		{
			int offerIndex = 0;
			// Offers are ordered by their definition's Entry and named with a two-digit index, so
			// the first clone's name ends in -00. GetDialogueKeys returns an array, which is what
			// allows writing into objectByItem during this loop.
			foreach (OfferItem offerItem in GetDialogueKeys().OrderBy(delegate(OfferItem item)
			{
				return ((EntityDefinitionBase)item.OfferDefinition).Entry;
			}))
			{
				DialogueAdvancedOfferItemContainerBase dialogueAdvancedOfferItemContainerBase;
				if (offerItem.State == OfferState.NoOfferedRequirements)
				{
					dialogueAdvancedOfferItemContainerBase = UnityGameObjectHelper.FindComponent<DialogueAdvancedOfferItemContainerBase>(UnityUIHelper.CreateChild(offerPrefabParentTransform.gameObject, OfferNoRequirementPrefab.gameObject), true);
				}
				else if (offerItem.State == OfferState.LimitExceeded)
				{
					dialogueAdvancedOfferItemContainerBase = UnityGameObjectHelper.FindComponent<DialogueAdvancedOfferItemContainerBase>(UnityUIHelper.CreateChild(offerPrefabParentTransform.gameObject, OfferLimitExceededPrefab.gameObject), true);
				}
				else
				{
					dialogueAdvancedOfferItemContainerBase = UnityGameObjectHelper.FindComponent<DialogueAdvancedOfferItemContainerBase>(UnityUIHelper.CreateChild(offerPrefabParentTransform.gameObject, OfferPrefab.gameObject), true);
				}
				if (null != UnityComponentHelper.FindComponent<LifeViewMonoBehaviour.ButtonCustomEventBase>(dialogueAdvancedOfferItemContainerBase, true))
				{
					UnityComponentHelper.FindComponent<LifeViewMonoBehaviour.ButtonCustomEventBase>(dialogueAdvancedOfferItemContainerBase, true).ObjectParameter = offerItem;
				}
				dialogueAdvancedOfferItemContainerBase.name = string.Format(GetType().Name + "-{0:00}", offerIndex++);
				// The container receives the offer together with the reward definitions collected
				// from that offer's rewards.
				dialogueAdvancedOfferItemContainerBase.SetOfferItem(offerItem, null, offerItem.OfferDefinition.Rewards.CollectRewardDefinitions());
				dialogueAdvancedOfferItemContainerBase.gameObject.SetActive(true);
				objectByItem[offerItem] = dialogueAdvancedOfferItemContainerBase;
				if (base.ContentParent != null)
				{
					dialogueAdvancedOfferItemContainerBase.SetContentParent(base.ContentParent);
				}
				else
				{
					PendingLoadContent.Add(dialogueAdvancedOfferItemContainerBase);
				}
			}
		}

		public void SetCustomOfferItemModels(IEnumerable<OfferItem> offerItems)
		{
			foreach (OfferItem offerItem in offerItems)
			{
			}
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate offer, so Clear must empty the map before these
		/// models are set again.
		/// </summary>
		public void SetGeneralOfferItemModels(IEnumerable<OfferItem> offerItems)
		{
			foreach (OfferItem offerItem in offerItems)
			{
				objectByItem.Add(offerItem, null);
			}
		}

		/// <summary>
		/// Leaves out offers whose cached object is a WidgetDefinition. It returns a copy, so
		/// callers may change objectByItem while iterating over the result.
		/// </summary>
		private IEnumerable<OfferItem> GetDialogueKeys()
		{
			Dictionary<OfferItem, DialogueAdvancedOfferItemContainerBase>.KeyCollection keys = objectByItem.Keys;
			return keys.Where((OfferItem o) => !(o.OfferDefinition.AsCachedObject is WidgetDefinition)).ToArray();
		}
	}
}
