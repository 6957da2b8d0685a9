using System;
using System.Collections.Generic;
using System.Linq;
using Common.Resource;
using Common.Utility;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;

using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	/**
	 * A dialogue that loads its icon texture as an asset.
	 */
	public abstract class DialogueIconContainerBase : DialogueBase
	{
		/**
		 * The name of the texture asset to load.
		 */
		public string Asset;
		
		/**
		 * The resource load job for the loaded asset.
		 */
		private IResourceLoaderJob resourceLoadJob;
		
		#region Runtime methods
		/**
		 * Updates the widget with the loaded texture.
		 */
		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);
			
			// Check if there is an advanced texture component, in this case we'll load the image ourselves
			if (null == gameObject.GetComponent<UIAdvancedTexture>())
			{
				AssetLoadingComplete();
				QueueCommonHighlightJob();
				return;
			}

			// The old material is cleared before loading, so the widget stays blank until the new
			// texture arrives.
			UnityComponentHelper.FindComponent<UIAdvancedTexture>(this, true).material = null;
			// The loader receives a one-name array; the callback shows only the first result it
			// returns.
			resourceLoadJob = GetViewProxy().ResourceManager.Unity3dAssetBundleFileLoad<Texture2D>(new[] {Asset}, new LoadCallback<Texture2D>(OnAssetLoaded), null, true);
		}
		#endregion
		#region MonoBehaviour hooks
		/**
		 * Cleans up this instance.
		 */
		public override void Destroy()
		{
			if (resourceLoadJob != null)
			{
				// Cancelling a pending load keeps OnAssetLoaded from touching this object after it
				// is destroyed.
				resourceLoadJob.Cancel(true);
				resourceLoadJob = null;
			}

			base.Destroy();
		}
		#endregion

		#region Callbacks
		/**
		 * Callback method for the resource loading.
		 * 
		 * @param results  The loaded results
		 * @param userDatas  User data
		 */
		private void OnAssetLoaded(Dictionary<string, Texture2D> results, object[] userDatas)
		{
			// The job has finished, so clearing it stops Destroy from cancelling it.
			resourceLoadJob = null;
			// When nothing loaded, the texture is left as it was, but loading is still reported
			// complete.
			if (0 < results.Count)
			{
				var kvp = results.First();
				UnityComponentHelper.FindComponent<UIAdvancedTexture>(this, true).mainTexture = kvp.Value;
				UnityUIHelper.MakePixelPerfect(transform);
			}

			AssetLoadingComplete();
			QueueCommonHighlightJob();
		}
		#endregion
	}

	/**
	 * Dialogue that swaps items out for states of a given offer.
	 */
	public abstract class DialogueOfferItemStatesContainerBase : DialogueBase, IUnityGeneralOfferItemsProcessor
	{
        public OfferState[] OfferStates;
        
        public GameObject[] StateItems;
        
        public GameObject DefaultStateItem;
        
        #region Specific properties
		/**
		 * The offer item to render.
		 */
		public OfferItem Offer { get; private set; }

        /**
		 * The resource load job for the loaded asset.
		 */
		private IResourceLoaderJob resourceLoadJob;

        private Dictionary<OfferState, GameObject> itemByOfferState;

		#endregion

        #region Runtime methods
		/**
		 * Sets up the object.
		 * 
		 * @param viewProxy
		 *            The view proxy.
		 */
		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);

			// The lookup is rebuilt on every refresh, so edits to OfferStates or StateItems take
			// effect.
			BuildItemDictionary();
			RefreshItemDetails();
			AssetLoadingComplete();
			LoadPendingContent();
		}
		#endregion

        #region Instance cleanup
		
		/**
		 * Cleans up.
		 */
		public override void Destroy()
		{
			if (resourceLoadJob != null)
			{
				resourceLoadJob.Cancel(true);
				resourceLoadJob = null;
			}

            if (itemByOfferState != null)
            {
                itemByOfferState.Clear();
            }
            base.Destroy();
		}
		#endregion

        #region Dynamic layouts
		/**
		 * Refreshes the parent panels of the state items.
		 */
		public override void RefreshParentPanels()
		{
			RefreshItemDetails();

			// itemByOfferState is filled only by Refresh, so calling this before the first Refresh
			// throws.
			foreach (var item in itemByOfferState.Values)
			{
				UnityUIHelper.RefreshParentPanels(item);
			}
			UnityUIHelper.RefreshParentPanels(DefaultStateItem);

			base.RefreshParentPanels();
		}
		
		/**
		* Handles and ensure receipt of offer items.
		* 
		* @param collection Collection of offer items to process.
		*/
		public void SetGeneralOfferItemModels(IEnumerable<OfferItem> collection)
		{
			// Only the first offer item is kept; an empty collection sets Offer to null and leaves
			// the items as they are.
			Offer = collection.FirstOrDefault();
		}
		#endregion

		#region Partial methods

		/**
		 * Processes a few things just after refresh.
		 */
		protected override void C()
		{
			QueueCommonHighlightJob();
			base.C();
		}
		#endregion

		#region Helper methods

		/**
		 * Builds the item dictionary for lookups to save run time.
		 */
		private void BuildItemDictionary()
		{
			itemByOfferState = new Dictionary<OfferState, GameObject>(OfferStates.Length);
			for (var i = 0; i < OfferStates.Length; i++)
			{
				// StateItems must be at least as long as OfferStates and paired with it by index;
				// a repeated state makes Add throw.
				itemByOfferState.Add(OfferStates[i], StateItems[i]);
			}
		}
		
		/**
		 * Refreshes the details for the offer item.
		 */
		private void RefreshItemDetails()
		{
			if (null != Offer)
			{
				// Every button under this dialogue receives the offer as its parameter.
				var buttonEvents = UnityGameObjectHelper.FindComponentsRecursively<ButtonCustomEventBase>(gameObject, true);
				foreach (var customButtonEvent in buttonEvents)
				{
					customButtonEvent.ObjectParameter = Offer;
				}
				UpdateVisibleItem(Offer);
			}
		}
		
		/**
		 * Processes known visible offer states and item to use.
		 * 
		 * @param offerItem
		 * 			The offer item the state is based.
		 */
		private void UpdateVisibleItem(OfferItem offerItem)
		{
			// Items are shown before the rest are hidden. For a state with its own item, that item
			// is shown and every other state item plus the default is hidden; otherwise the
			// default is shown and all state items are hidden.
			foreach (var item in FindDetailGameObjectsToShow(offerItem))
			{
				item.SetActive(true);
			}

			foreach (var item in FindDetailGameObjectsToHide(offerItem))
			{
				item.SetActive(false);
			}
		}

		/**
		 * Finds the list of GO's that should be shown, either a specific item defined for offer state or the default item.
		 * 
		 * @param offerItem
		 * 			The offer item the state is based.
		 */
		private IEnumerable<GameObject> FindDetailGameObjectsToShow(OfferItem offerItem)
		{
			return itemByOfferState.ContainsKey(offerItem.GetState())
					   ? new[] { itemByOfferState[offerItem.GetState()] }
					   : new[] { DefaultStateItem };
		}

		/**
		 * Finds the list of GO's that should be hidden, including the default item if a specific one has been shown.
		 * 
		 * @param offerItem
		 * 			The offer item the state is based.
		 */
		private IEnumerable<GameObject> FindDetailGameObjectsToHide(OfferItem offerItem)
		{
			var list = new List<GameObject>(itemByOfferState.Count + 1);
			
			// Hide all items not used in the offer state of interest
			foreach (var pair in itemByOfferState.Where(pair => pair.Key != offerItem.GetState()))
			{
				list.Add(pair.Value);
			}
			
			// Add the default item if we are showing one for this specific offer state
			if (itemByOfferState.ContainsKey(offerItem.GetState()))
			{
				// The default item is hidden only when a state-specific item stands in for it.
				list.Add(DefaultStateItem);
			}

			return list;
		}

		#endregion
	}

	/**
	 * A base class for dialogues that contain references to particles required in them.
	 */
	public abstract class DialogueParticleContainerBase : DialogueBase
	{
		/**
		 * The name of the particle asset to load.
		 */
		public string Asset;
		
		/**
		 * The asset load job.
		 */
		private IResourceLoaderJob loadJob;

		/**
		 * Pointer to the game object holding the particle.
		 */
		private GameObject particleGameObject;
		
		#region Runtime methods
		/**
		 * Starts loading the particle asset.
		 */
		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);
			loadJob = viewProxy.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(Asset, new LoadCallback<GameObject>(OnParticleLoaded), true);
		}
		
		/**
		 * Cleans up.
		 */
		public override void Destroy()
		{
			if (loadJob != null)
			{
				loadJob.Cancel(true);
				loadJob = null;
			}

			if (null != particleGameObject)
			{
				// The loaded particle is parented under this object, so it is destroyed together
				// with it.
				Destroy(particleGameObject);
				particleGameObject = null;
			}
			
			base.Destroy();
		}

		#region Callbacks

		/**
		 * Parents the first loaded particle game object in this instance.
		 * 
		 * @param results The loaded particle objects by asset name.
		 * @param userDatas Not used.
		 */
		private void OnParticleLoaded(Dictionary<string, GameObject> results, object[] userDatas)
		{
			loadJob = null;
			var enumerator = results.GetEnumerator();

			// An empty result never reports loading complete and never queues the highlight job.
			if (enumerator.MoveNext())
			{
				particleGameObject = enumerator.Current.Value;
				// ResetTransform places the particle at this object's origin once it is parented.
				particleGameObject.transform.parent = transform;
				UnityGameObjectHelper.ResetTransform(particleGameObject);
				AssetLoadingComplete();
				QueueCommonHighlightJob();
			}
		}
		#endregion
		#endregion
	}

	/**
	 * A base class for exposing an offer or root item on a dialogue.
	 */
	public abstract class DialogueRootItemContainerBase : DialogueBase
	{
		#region Specific properties
		/**
		 * The root item to render.
		 */
		public RootItem RootItem { get; private set; }
		#endregion

		#region Specific methods
		
		#region Refresh hook methods
		/**
		 * Gets called before Refresh() gets called to ready 
		 * built-in and custom default display values for the UI.
		 */
		public virtual void PrepareModel(RootItem rootItem, long amount)
		{
			RootItem = rootItem;
			
			// Set general offered thing impression data
			GetModel().Set(Life.Model.UnityTypes.Keys.Image, I18nPlaceholderExtensions.ToPlaceholder(rootItem.GetDefinition().Name, null));
			GetModel().Set(Life.Model.UnityTypes.Keys.Quantity, amount);

			// Set a special case for resources
			if (ObjectHelper.IsOf<ResourceDefinition>(rootItem.GetDefinition()))
			{
				// Resources show their resource type as the capacity image; everything else shows
				// its family.
				GetModel().Set(Life.Model.UnityTypes.Keys.CapacityImage, (rootItem.GetDefinition() as ResourceDefinition).GetResourceType());
			}
			else
			{
				GetModel().Set(Life.Model.UnityTypes.Keys.CapacityImage, rootItem.GetDefinition().Family);
			}
		}
		#endregion
		#region Dynamic layouts

		/**
		 * Switches the dialogue view state, showing the highlight icons when highlighted.
		 * 
		 * @param state
		 *            The view state.
		 */
		public void SetState(State state)
		{
			// Only Highlight does anything here; Normal leaves the highlight icons as they are and
			// does not hide them.
			if (state == State.Highlight)
			{
				var highlightedWidgets = UnityGameObjectHelper.FindComponentsRecursively<WidgetHighlightIconBase>(gameObject, true);
				
				foreach (var highlight in highlightedWidgets)
				{
					highlight.gameObject.SetActive(true);
				}
			}
		}
		#endregion
        #region Runtime methods
        /**
		 * Sets up the object.
		 * 
		 * @param viewProxy
		 *            The view proxy.
		 */
		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);
			AssetLoadingComplete();
			QueueCommonHighlightJob();
		}
        #endregion

        #region Enumerations
		
		/**
		 * Different dialogue view states.
		 */
		public enum State
		{
			Normal,
			Highlight
		}

		#endregion
		
		#endregion
	}

	/**
	 * A base class for dialogues that contain simple control logic.
	 */
	public abstract class DialogueSimpleBase : DialogueBase
	{
		#region Runtime methods
		/**
		 * Gathers the icon and particle dialogues of this dialogue as child dialogues.
		 * 
		 * @param viewProxy
		 * 			The view proxy.
		 */
		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);
			AssetLoadingComplete();

			// Icon and particle dialogues found in the hierarchy are added on every refresh, so
			// repeated refreshes add them again.
			var widgets = UnityComponentHelper.FindComponentsRecursively<DialogueIconContainerBase>(this, true);
			foreach (var widget in widgets)
			{
				GetChildDialogues().Add(widget);
			}

			DialogueBase[] particles = UnityComponentHelper.FindComponentsRecursively<DialogueParticleContainerBase>(this, true);
			GetChildDialogues().AddRange(particles);
			LoadPendingContent();
		}
		#endregion

		#region Dynamic layouts
		
		/**
		 * Queues the common highlight job after the refresh.
		 */
		protected override void C()
		{
			base.C();
			QueueCommonHighlightJob();
		}
		#endregion

		#region MonoBehaviour hooks
		
		/**
		 * Cleans up this instance.
		 */
		public override void Destroy()
		{
			// Destroy is called directly on nested icon and particle dialogues so their pending
			// loads get cancelled.
			foreach (var child in UnityComponentHelper.FindComponentsRecursively<DialogueIconContainerBase>(this, true))
			{
				child.Destroy();
			}

			foreach (var child in UnityComponentHelper.FindComponentsRecursively<DialogueParticleContainerBase>(this, true))
			{
				child.Destroy();
			}
			
			base.Destroy();
		}
		#endregion
	}

	/**
	 * A base class that uses a tile object for full detail to present the dialogue.
	 */
	public abstract class DialogueTileObjectItemContainerBase : DialogueRootItemContainerBase
	{
		/**
		 * The tile object item to present.
		 */
		private TileObjectItem item;

		#region Runtime methods
		
		/**
		  * Sets up the object.
		  * 
		  * @param viewProxy
		  *            The view proxy.
		  */
		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);
			
			// PrepareModel must run before Refresh, because it sets item; otherwise item is null
			// and this line throws.
			GetModel().Set(Life.Model.UnityTypes.Keys.EnoughImage, item.GetDefinition().GetEnoughImage(item.GetEntityState()));

			// The empty prefix writes the plain model keys; a non-empty prefix lets subclasses
			// fill a second set of keys for another definition.
			Refresh(item.GetDefinition(), string.Empty);
			
			foreach (var widget in UnityComponentHelper.FindComponentsRecursively<DialogueDefinitionIconContainerBase>(this, true))
			{
				widget.SetDefinition(item.GetDefinition());
				GetChildDialogues().Add(widget);
			}
			LoadPendingContent();
		}
		#endregion

		#region PrepareModel overrides
		/**
		 * Gets called before Refresh() gets called to ready 
		 * built-in and custom default display values for the UI.
		 */
		public override void PrepareModel(RootItem rootItem, long amount)
		{
			// When the root item is not a TileObjectItem, item is null and Refresh fails.
			item = rootItem as TileObjectItem;
			base.PrepareModel(rootItem, amount);
		}
		#endregion

		#region Helper methods
		/**
		 * Refreshes all the default thing impression model with status and action reward-related headers.
		 * 
		 * @param definition	One of the tile object definitions
		 * @param prefix		A model header prefix
		 */
		protected void Refresh(TileObjectDefinition definition, string prefix)
		{
			GetModel().Set(prefix + Life.Model.UnityTypes.Keys.PlaceId, definition.Id);
			GetModel().Set(prefix + Life.Model.UnityTypes.Keys.Image, I18nPlaceholderExtensions.ToPlaceholder(definition.Name, null));
			
			// Process some text representations of things
			GetModel().Set(prefix + Life.Model.UnityTypes.Keys.Duration, UnityUIHelper.GetTimeString((int)definition.BuyDuration));
			GetModel().Set(prefix + Life.Model.UnityTypes.Keys.ActionDuration, UnityUIHelper.GetTimeString((int)definition.ActionDuration));

			// Processing real number of seconds and displays.
			GetModel().Set(prefix + Life.Model.UnityTypes.Keys.BuyRealDurationInSeconds, definition.BuyDuration);
			GetModel().Set(prefix + Life.Model.UnityTypes.Keys.ActionRealDurationInSeconds, definition.ActionDuration);

			// State based actions and processing
			List<RewardDefinition> rewards;
			var harvestBuilding = definition as HarvestBuildingDefinition;
			if (null != harvestBuilding)
			{
				// Harvest rewards
				rewards = new List<RewardDefinition>(Life.Model.Extensions.ToRewards(harvestBuilding.HarvestRewards, ((ViewProxy)GetViewProxy()).GetDefinitions()));
				// Reward keys are numbered from 1. Two rewards fill the key base + "1" + suffix
				// and the key base + "2" + suffix.
				for (var i = 1; i <= rewards.Count; i++)
				{
					var rewardDefinition = rewards[i - 1];
					GetModel().Set(prefix + Life.Model.UnityTypes.Amounts.HarvestableRewardAmount + i + Life.Model.UnityTypes.Suffixes.AmountSuffix, rewardDefinition.Amount);
					GetModel().Set(prefix + Life.Model.UnityTypes.Amounts.HarvestableRewardAmount + i + Life.Model.UnityTypes.Suffixes.Image, I18nPlaceholderExtensions.ToPlaceholder(rewardDefinition.GetDefinition().Name, null));
					GetModel().Set(prefix + Life.Model.UnityTypes.Amounts.HarvestableRewardAmount + i + Life.Model.UnityTypes.Suffixes.IconString, UnityUIHelper.GetIconString(rewardDefinition.GetDefinition().Image));
				}

				GetModel().Set(prefix + Life.Model.UnityTypes.Keys.HavestableDuration, UnityUIHelper.GetTimeString((int)harvestBuilding.HarvestDuration));
				GetModel().Set(prefix + Life.Model.UnityTypes.Keys.HarvestDuration, UnityUIHelper.GetTimeString((int)harvestBuilding.HarvestDuration));
				GetModel().Set(prefix + Life.Model.UnityTypes.Keys.HarvestableRealDurationInSeconds, harvestBuilding.HarvestDuration);
				GetModel().Set(prefix + Life.Model.UnityTypes.Keys.HarvestRealDurationInSeconds, harvestBuilding.HarvestDuration);
			}

			// Buy rewards and costs
			rewards =
				new List<RewardDefinition>(
					Life.Model.Extensions.ToRewards(definition.GetBuyRewards(), ((ViewProxy)GetViewProxy()).GetDefinitions()));
				// Costs are numbered straight after rewards under the same base: with 2 rewards
				// and 1 cost, the cost fills slot 3.
				rewards.AddRange(Life.Model.Extensions.ToRewards(definition.GetBuyCosts(), ((ViewProxy)GetViewProxy()).GetDefinitions()));
				for (var i = 1; i <= rewards.Count; i++)
			{
				var rewardDefinition = rewards[i - 1];
				GetModel().Set(prefix + Life.Model.UnityTypes.Amounts.BuyableAmount + i + Life.Model.UnityTypes.Suffixes.AmountSuffix, rewardDefinition.Amount);
				GetModel().Set(prefix + Life.Model.UnityTypes.Amounts.BuyableAmount + i + Life.Model.UnityTypes.Suffixes.IconString, UnityUIHelper.GetIconString(rewardDefinition.GetDefinition().Image));
			}

			// Action rewards and costs
				rewards =
					new List<RewardDefinition>(
						Life.Model.Extensions.ToRewards(definition.GetActionRewards(), ((ViewProxy)GetViewProxy()).GetDefinitions()));
				rewards.AddRange(Life.Model.Extensions.ToRewards(definition.GetActionCosts(), ((ViewProxy)GetViewProxy()).GetDefinitions()));
				for (var i = 1; i <= rewards.Count; i++)
			{
				var rewardDefinition = rewards[i - 1];
				GetModel().Set(prefix + Life.Model.UnityTypes.Amounts.ActionableAmount + i + Life.Model.UnityTypes.Suffixes.AmountSuffix, rewardDefinition.Amount);
				GetModel().Set(prefix + Life.Model.UnityTypes.Amounts.ActionableAmount + i + Life.Model.UnityTypes.Suffixes.IconString, UnityUIHelper.GetIconString(rewardDefinition.GetDefinition().Image));
			}

			// Entry rewards and costs
				rewards =
					new List<RewardDefinition>(
						Life.Model.Extensions.ToRewards(definition.GetEntryRewards(), ((ViewProxy)GetViewProxy()).GetDefinitions()));
				rewards.AddRange(Life.Model.Extensions.ToRewards(definition.GetCosts(), ((ViewProxy)GetViewProxy()).GetDefinitions()));
				for (var i = 1; i <= rewards.Count; i++)
			{
				var rewardDefinition = rewards[i - 1];
				GetModel().Set(prefix + Life.Model.UnityTypes.Amounts.EntryActionAmount + i + Life.Model.UnityTypes.Suffixes.AmountSuffix, rewardDefinition.Amount);
				GetModel().Set(prefix + Life.Model.UnityTypes.Amounts.EntryActionAmount + i + Life.Model.UnityTypes.Suffixes.IconString, UnityUIHelper.GetIconString(rewardDefinition.GetDefinition().Image));
			}
		}
		#endregion
	}

    /**
	 * A dialogue that loads an icon texture whose asset name is set at runtime.
	 */
	public abstract class DialogueInfoIconContainerBase : DialogueBase
	{
		/**
		 * The name of the texture asset to load.
		 */
		private string asset;
		
		/**
		 * The resource load job for the loaded asset.
		 */
		private IResourceLoaderJob loadJob;
		
		#region Runtime methods
		/**
		 * Updates the widget with the loaded texture.
		 */
		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);
			
			// Check if there is an advanced texture component, in this case we'll load the image ourselves
			if (null == gameObject.GetComponent<UIAdvancedTexture>())
			{
				AssetLoadingComplete();
				QueueCommonHighlightJob();
				return;
			}

			// The asset name must be set through Init before Load; this loader takes a
			// single name, not an array.
			loadJob = viewProxy.ResourceManager.Unity3dAssetBundleFileLoad<Texture2D>(asset, new LoadCallback<Texture2D>(OnAssetLoaded), true);
		}
		#endregion
		#region MonoBehaviour hooks
		/**
		 * Cleans up this instance.
		 */
		public override void Destroy()
		{
			if (loadJob != null)
			{
				loadJob.Cancel(true);
				loadJob = null;
			}

			base.Destroy();
		}
		#endregion
		#region Setters
		/**
		 * Sets the texture asset name.
		 */
		public void Init(string asset)
		{
			this.asset = asset;
		}
		#endregion

		#region Callbacks
		/**
		 * Callback method for the resource loading.
		 * 
		 * @param results  The loaded results
		 * @param userDatas  User data
		 */
		private void OnAssetLoaded(Dictionary<string, Texture2D> results, object[] userDatas)
		{
			loadJob = null;
			if (0 < results.Count)
			{
				var kvp = results.First();
				// This assumes the texture component is still present when loading completes.
				gameObject.GetComponent<UIAdvancedTexture>().mainTexture = kvp.Value;
				UnityUIHelper.MakePixelPerfect(transform);
			}

			AssetLoadingComplete();
			QueueCommonHighlightJob();
		}
		#endregion
	}

    /**
	 * A base class for prompting amounts in material resources.
	 */
	public abstract class DialoguePromptAmountContainerBase : DialogueBase
	{
		#region Runtime methods
		/**
		 * Sets up the object.
		 * 
		 * @param viewProxy
		 *            The view proxy.
		 */
		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);
			AssetLoadingComplete();
			QueueCommonHighlightJob();
		}
		#endregion
		#region Refresh hook methods
		public void Bind(long amount, RootDefinition resource)
		{
			GetModel().Set(Life.Model.UnityTypes.Keys.Quantity, amount);
			GetModel().Set(Life.Model.UnityTypes.Keys.ResourceImage, UnityUIHelper.GetIconString(resource.Image));
			
			foreach (var widget in UnityComponentHelper.FindComponentsRecursively<WidgetSpriteBase>(this, true))
			{
				// Sprite widgets get just the image name, while definition widgets get the whole
				// definition.
				widget.Refresh(new[] { resource.Image });

			}
			foreach (var widget in UnityComponentHelper.FindComponentsRecursively<WidgetDefinitionSpriteBase>(this, true))
			{
				widget.SetSpriteDefinition(resource);
			}
		}
		#endregion
	}

    /**
	 * A base class for prompting the player about the resources missing for charges.
	 */
	public abstract partial class DialoguePromptChargeDeficienciesBase : DialoguePromptBase, IUnityPromptChargeDeficienciesProcessor
	{
		#region Specific properties

		/**
		 * Sets the collection of charge deficiencies.
		 */
		public void SetDeficiencies(ICollection<ChargeDefinition.ChargeInvoice> deficiencies) {this.deficiencies = deficiencies;}
		
		/**
		 * The collection of charge deficiencies.
		 */
		private ICollection<ChargeDefinition.ChargeInvoice> deficiencies;

		#endregion

		#region Runtime methods
		/**
		 * Sets up the object.
		 * 
		 * @param viewProxy
		 *            The view proxy.
		 */
		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);
			
			// Without deficiencies, no prompts or summary are built, but loading is still reported
			// complete.
			if (deficiencies != null)
			{
				RefreshPrompts();
				RefreshSummary();
			}

			AssetLoadingComplete();
			LoadPendingContent();
		}

		/**
		 * Tidys up after a dialogue reusage.
		 */
		public override void Destroy()
		{
			if (null != ItemsGrid)
			{
				for (var i = 0; i < ItemsGrid.transform.childCount; i++)
				{
					// Every grid child, the hidden prefab included, must carry a
					// DialoguePromptAmountContainerBase, or this throws.
					UnityComponentHelper.FindComponent<DialoguePromptAmountContainerBase>(ItemsGrid.transform.GetChild(i), true).Destroy();
				}
			}

			deficiencies = null;
			base.Destroy();
		}
		#endregion

		#region Dynamic layouts
		/**
		 * Queues the common highlight job after the refresh.
		 */
		protected override void C()
		{
			base.C();
			QueueCommonHighlightJob();
		}
		#endregion

		#region Core methods
		
		/**
		 * Updates the summary section of the panel.
		 */
		private void RefreshSummary()
		{
			// The summary shows only the first primary deficiency in collection order.
			var firstDeficiency = deficiencies.FirstOrDefault(deficiency => deficiency.IsPrimary());
			if (null != firstDeficiency)
			{
				GetModel().Set(Life.Model.UnityTypes.Keys.Quantity, firstDeficiency.GetAmount());
				GetModel().Set(Life.Model.UnityTypes.Keys.ResourceImage, UnityUIHelper.GetIconString(firstDeficiency.GetResource().Image));
			}
		}

		/**
		 * Clones the amounts prompts missing for the refining job or buy options.
		 */
		private void RefreshPrompts()
		{
			var grid = ItemsGrid;
			var itemPrefab = ItemPrefab;
			ChargeDefinition.ChargeInvoice selectedDeficiency = null;

			if (null != grid && null != itemPrefab)
			{
				UnityUIHelper.HidePrefabs(new[] {itemPrefab});

				var i = 0;
                foreach (var deficiency in deficiencies.Where(deficiency => deficiency.IsPrimary()))
                {
                    var go = UnityUIHelper.CreateChild(grid.gameObject, itemPrefab, false);
                    go.name = string.Format(Life.Model.UnityTypes.Keys.ItemNameFormat, ++i);
                    go.SetActive(true);
                    UnityUIHelper.MakePixelPerfect(go.transform);

                    var dialogue = UnityGameObjectHelper.FindComponent<DialoguePromptAmountContainerBase>(go, true);
                    dialogue.Bind(deficiency.GetAmount(), deficiency.GetResource());
                    GetChildDialogues().Add(dialogue);

                    var category = CategoryForChargeInvoice(deficiency);
                    if (null != category) {
						// Among primary deficiencies that have a category, the largest amount
						// wins; on a tie, the earlier one is kept.
						if (null == selectedDeficiency || selectedDeficiency.GetAmount() < deficiency.GetAmount())
                        {
                            selectedDeficiency = deficiency;
                       }
                    }
                }
			}
			else
			{
				// Without a grid or prefab, no prompts are built, and the first primary deficiency
				// with a category is picked instead.
				selectedDeficiency = deficiencies.FirstOrDefault(IsPrimaryActionableCharge);
			}

			if (null != selectedDeficiency)
			{
				var takeMeThereCategoryDefinition = CategoryForChargeInvoice(selectedDeficiency);
				UnityGameObjectHelper.Call<ButtonCustomEventBase>(gameObject, buttonEvent => OnTakeMeThere(buttonEvent, takeMeThereCategoryDefinition), true);
			}
			else
			{
				UnityGameObjectHelper.Call<ButtonCustomEventBase>(gameObject, OnNoTakeMeThere, true);
			}
		}

        /*
		 * Find taking me there category definition given a charge invoice.
		 * 
		 * @param deficiency The invoice of interest to check.
		 */
		private CategoryDefinition CategoryForChargeInvoice(ChargeDefinition.ChargeInvoice deficiency)
		{
			// Only the first category of the first matching "take me there" offer is used.
			var matchingOffer = ((ViewProxy)GetViewProxy()).Definitions.Offers.FindOffer(deficiency.GetResource(), IsTakeMeThereOffer);
			
			if (null != matchingOffer) {
				var firstCategories = Enumerable.FirstOrDefault<CategoryDefinition>(matchingOffer.GetCategories());

				if (null != firstCategories) {
					return firstCategories;
				}
			}

			return null;
		}
		
		/**
		 * Determine if the charge is a primary showable in the list of charges as well as having a 'take me there' action attached to it.
		 * 
		 * @param charge The charge to check
		 */
		private bool IsPrimaryActionableCharge(ChargeDefinition.ChargeInvoice charge)
		{
			return charge.IsPrimary() && null != CategoryForChargeInvoice(charge);
		}

		/**
		 * An offer can take the player there only when a shop category lists it.
		 */
		private static bool IsTakeMeThereOffer(OfferDefinition offer)
		{
			return 0 < offer.e().Count;
		}

		/**
		 * Enables a take me there action on a button, carrying the category to open.
		 */
		private static void OnTakeMeThere(ButtonCustomEventBase buttonEvent, CategoryDefinition category)
		{
			if (ViewEventAction.SelectCategory == buttonEvent.OnClickEvent)
			{
				buttonEvent.gameObject.SetActive(true);
				buttonEvent.ObjectParameter = category;
			}
		}

		/**
		 * Disables a take me there action on a button.
		 * 
		 * @param buttonEvent		The button in question
		 */
		private static void OnNoTakeMeThere(ButtonCustomEventBase buttonEvent)
		{
			// Take the player there button method
			if (ViewEventAction.SelectCategory == buttonEvent.OnClickEvent)
			{
				// The parameter is cleared as well as the button hidden, so no stale category
				// remains from an earlier use.
				buttonEvent.gameObject.SetActive(false);
				buttonEvent.ObjectParameter = null;
			}
		}
		#endregion
	}
}
