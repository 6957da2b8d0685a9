/*
 * Shows one tab per level of a harvest building and marks each tab as selected, unselected or
 * locked. RefreshGrids gets the ordered level chain from GetHarvestBuildingsLevels. It reuses
 * existing tab objects by position and clones ItemPrefab only for extra levels, keeping
 * dialogueByHarvestBuildingDefinition mapped from each level to its tab. A tab's state comes from
 * two checks: IsSelected, which compares against selectedharvestBuildingDefinition, and
 * IsCurrentlySelected, which compares against the buildings that have produce offers.
 * harvestBuildingItem must be set before RefreshGrids runs.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using CastleLife.View;
using Life.Model.Data;
using Life.Model;
using Life.Unity.View;
using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour
{
	public abstract partial class DialogueHarvestBuildingLevelsContainerBase : LifeViewMonoBehaviour.DialogueBase, IUnityTileObjectItemsProcessor, IUnitySelectedObjectsProcessor
	{
		/// <summary>
		/// Rebuilds the level-to-tab map on every call while keeping the tab objects themselves.
		/// For example, with 3 old tabs and 5 levels, tabs 0 to 2 are reused and two clones with
		/// names ending in -03 and -04 are created. With 2 levels, the third old tab is hidden
		/// instead.
		/// </summary>
		private void RefreshGrids()
		{
			// Tabs cannot be built without the building item supplied through
			// IUnityTileObjectItemsProcessor, so a missing item stops the refresh here.
			if (null == harvestBuildingItem)
			{
				throw new ArgumentNullException(GetType().Name + " requires " + typeof(IUnityTileObjectItemsProcessor).Name + " and containes one item " + typeof(HarvestBuildingItem).Name + ".");
			}
			// The old tabs are copied out before the map is cleared, so that existing tab objects
			// can be reused position by position.
			DialogueHarvestBuildingLevelTabContainerBase[] oldTabs = dialogueByHarvestBuildingDefinition.Values.ToArray();
			harvestBuildingDefinitions = GetHarvestBuildingsLevels();
			dialogueByHarvestBuildingDefinition.Clear();
			int tabIndex = 0;
			foreach (HarvestBuildingDefinition harvestBuildingDefinition in harvestBuildingDefinitions)
			{
				// Setup shared by new and reused tabs. It hands the tab its single level
				// definition and picks its state: SELECTED wins over UNSELECTED, and LOCKED covers
				// levels that match neither test.
				Action<DialogueHarvestBuildingLevelTabContainerBase> action = delegate(DialogueHarvestBuildingLevelTabContainerBase dialogue)
				{
					IUnityHarvestBuildingDefinitionsProcessor unityHarvestBuildingDefinitionsProcessor = dialogue.GetComponent(typeof(IUnityHarvestBuildingDefinitionsProcessor)) as IUnityHarvestBuildingDefinitionsProcessor;
					unityHarvestBuildingDefinitionsProcessor.SetHarvestBuildingDefinitions(new HarvestBuildingDefinition[1] { harvestBuildingDefinition });
					if (IsSelected(harvestBuildingDefinition))
					{
						dialogue.SetState(DialogueHarvestBuildingLevelTabContainerBase.State.SELECTED);
					}
					else if (IsCurrentlySelected(harvestBuildingDefinition))
					{
						dialogue.SetState(DialogueHarvestBuildingLevelTabContainerBase.State.UNSELECTED);
					}
					else
					{
						dialogue.SetState(DialogueHarvestBuildingLevelTabContainerBase.State.LOCKED);
					}
				};
				DialogueHarvestBuildingLevelTabContainerBase dialogueHarvestBuildingLevelTabContainerBase = null;
				// Reused tabs keep their old name and are not added to PendingLoadContent again; only new
				// tabs are named and added.
				if (tabIndex < oldTabs.Length)
				{
					dialogueHarvestBuildingLevelTabContainerBase = oldTabs[tabIndex++];
					action(dialogueHarvestBuildingLevelTabContainerBase);
					dialogueHarvestBuildingLevelTabContainerBase.b();
				}
				else
				{
					dialogueHarvestBuildingLevelTabContainerBase = UnityGameObjectHelper.FindComponent<DialogueHarvestBuildingLevelTabContainerBase>(UnityUIHelper.CreateChild(ItemsGrid.gameObject, ItemPrefab.gameObject), true);
					// The format gives a two-digit suffix taken from the running tab index, so
					// index 3 yields a name ending in -03.
					dialogueHarvestBuildingLevelTabContainerBase.name = string.Format(GetType().Name + "-{0:00}", tabIndex++);
					action(dialogueHarvestBuildingLevelTabContainerBase);
					PendingLoadContent.Add(dialogueHarvestBuildingLevelTabContainerBase);
				}
				// Reused tabs may have been hidden, so every tab used this round is activated
				// again. Surplus old tabs beyond the level count are hidden after the loop.
				dialogueHarvestBuildingLevelTabContainerBase.gameObject.SetActive(true);
				dialogueByHarvestBuildingDefinition.Add(harvestBuildingDefinition, dialogueHarvestBuildingLevelTabContainerBase);
			}
			for (int i = tabIndex; i < oldTabs.Length; i++)
			{
				oldTabs[i].gameObject.SetActive(false);
			}
			// Lays the grid out again after tabs were shown or hidden.
			ItemsGrid.Reposition();
		}

		/// <summary>
		/// Keeps the template tab hidden so only its clones appear in the grid.
		/// </summary>
		private void PrepareGameObjects()
		{
			UnityUIHelper.HidePrefabs(ItemPrefab.gameObject);
		}

		/// <summary>
		/// Builds the level chain: the produce-offer buildings sorted by level, then each next
		/// upgrade found through the last level's construct offers.
		/// </summary>
		private IEnumerable<HarvestBuildingDefinition> GetHarvestBuildingsLevels()
		{
			IDictionary<HarvestBuildingItem, IList<OfferDefinition>> produceOffers = harvestBuildingItem.A(Family.OfferProduce);
			HarvestBuildingItem[] sortedItems = produceOffers.Keys.ToArray();
			// Sorts ascending by level, so the lowest owned level comes first and the chain is
			// extended from the highest one.
			Array.Sort(sortedItems, delegate(HarvestBuildingItem a, HarvestBuildingItem b)
			{
				return a.Definition.Level.CompareTo(b.Definition.Level);
			});
			List<HarvestBuildingDefinition> levelDefinitions = new List<HarvestBuildingDefinition>();
			HarvestBuildingItem[] array2 = sortedItems;
			foreach (HarvestBuildingItem sortedItem in array2)
			{
				levelDefinitions.Add(sortedItem.Definition);
			}
			// Each pass searches the construct offers of the last level for the first one that
			// builds a HarvestBuildingDefinition and appends that definition. The loop stops once
			// the last level has no such offer.
			while (true)
			{
				IList<OfferDefinition> offerDefinitions = levelDefinitions.Last().CollectOfferDefinitions(Family.OfferConstruct);
				OfferDefinition offerDefinition = offerDefinitions.FirstOrDefault((OfferDefinition o) => o.AsCachedObject is HarvestBuildingDefinition);
				if (null == offerDefinition)
				{
					break;
				}
				levelDefinitions.Add(offerDefinition.AsCachedObject as HarvestBuildingDefinition);
			}
			return levelDefinitions;
		}

		/// <summary>
		/// True when the level belongs to one of the buildings returned with produce offers.
		/// RefreshGrids shows such a level as UNSELECTED unless IsSelected already matched.
		/// </summary>
		private bool IsCurrentlySelected(HarvestBuildingDefinition harvestBuildingDefinition)
		{
			IDictionary<HarvestBuildingItem, IList<OfferDefinition>> produceOffers = harvestBuildingItem.A(Family.OfferProduce);
			return produceOffers.Any(delegate(KeyValuePair<HarvestBuildingItem, IList<OfferDefinition>> i)
			{
				return i.Key.Definition == harvestBuildingDefinition;
			});
		}

		/// <summary>
		/// Compares against the definition held in selectedharvestBuildingDefinition, which decides
		/// which tab gets the SELECTED state.
		/// </summary>
		private bool IsSelected(HarvestBuildingDefinition harvestBuildingDefinition)
		{
			return selectedharvestBuildingDefinition == harvestBuildingDefinition;
		}
	}
}
