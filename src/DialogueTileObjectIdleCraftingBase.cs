/*
 * Drives an idle-crafting dialog for a harvest building. Load first makes sure a level is
 * selected, defaulting to the building's own definition, and refreshes the levels containers
 * before the base load. After that it refreshes, in this order, the buttons, the offer lists, the
 * selection in every levels container, the content and the animations.
 */
using System.Collections.Generic;
using Common.Linq;
using CastleLife.View;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;
using Life.Unity.View;
using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour
{
	public abstract partial class DialogueTileObjectIdleCraftingBase : DialogueTileObjectBase, IUnityCustomOfferItemsProcessor, IUnityProduceOfferItemsProcessor, IUnityUpgradeOfferItemsProcessor, IUnitySelectedObjectsProcessor
	{
		public LifeViewMonoBehaviour.DialogueBase[] ProduceOfferItemsContainers;

		public LifeViewMonoBehaviour.DialogueBase[] UpgradeOfferItemsContainers;

		public DialogueHarvestBuildingLevelsContainerBase[] BuildingLevelsContainers;

		private IEnumerable<OfferItem> upgradeOfferItems;

		private IEnumerable<OfferItem> produceOfferItems;

		private IEnumerable<OfferItem> customOfferItems;

		/// <summary>
		/// Persists across loads and is filled in only while it is still null.
		/// </summary>
		private HarvestBuildingDefinition selectedHarvestBuildingDefinition;

		public override void Load(UnityViewProxy viewProxy)
		{
			// Runs first so that RefreshSelection later has a definition to pass on.
			RefreshSelectedHarvestBuildings();
			RefreshBuildingLevelsContainers();
			base.Load(viewProxy);
			base.RefreshButtons();
			RefreshHarvestBuildingItems();
			RefreshSelection();
			RefreshContent();
			base.RefreshAnimations();
		}

		private void RefreshSelectedHarvestBuildings()
		{
			// Without a selection the building itself is selected.
			if (null == selectedHarvestBuildingDefinition) selectedHarvestBuildingDefinition = (GetTileObjectItem() as HarvestBuildingItem).Definition;
		}

		private void RefreshHarvestBuildingItems()
		{
			// Resource buttons come first, then the upgrade and produce offers, and finally the
			// containers that display the upgrade offers.
			InitializeHarvestableResourceButtons();
			RefreshUpgradeOfferItems();
			RefreshProduceOfferItems();
			RefreshUpgradeOfferItemsContainers();
		}

		private void RefreshSelection()
		{
			// Each levels container is reached through its IUnitySelectedObjectsProcessor
			// component and given the one selected definition.
			foreach (var buildingLevelsContainer in BuildingLevelsContainers) buildingLevelsContainer.GetInheritedComponent<IUnitySelectedObjectsProcessor>(false).SetSelectedObjectModels(new object[] { selectedHarvestBuildingDefinition });
		}
	}
}
