/*
 * Declares the contracts that view components implement so model code can push data into them:
 * tile-object items, inventory groups, quest items and lists, quest task offers and state changes,
 * harvest building definitions, shop categories, offers and payment products, and loading
 * progress. The popup shop interfaces all extend the IUnityPopupShop marker, so one collection can
 * hold overview, category and single-offer popups.
 */
using System;
using System.Collections.Generic;
using Life.Model;

namespace CastleLife.View
{
    public interface IUnityTileObjectItemsProcessor
    {
        void SetTileObjectItemModels(IEnumerable<TileObjectItem> tileObjectItems);
    }

    public interface IUnityInventoryItemsProcessor
    {
        void AddGroup(RepositoryItem group);
        void SetupView(ICollection<RepositoryItem> groups);
    }

    public interface IUnityQuestProcessor
    {
        void UpdateItem(QuestItem questItem);
    }

    public interface IUnityQuestListProcessor
    {
        void UpdateList(IList<QuestItem> questItems);
    }

    public interface IUnityQuestTaskOffersProcessor
    {
        void UpdateInfo(Dictionary<TaskDefinition, OfferItem> taskOfferItems);
    }

    public interface IUnityQuestStateProcessor
    {
        /// <summary>
        /// The previous state comes with the item, so an implementation can react to the transition
        /// and not only to the new state.
        /// </summary>
        void QuestStateUpdate(QuestItem questItem, QuestViewState previousState);
        void QuestsOpened();
    }

    public interface IUnityHarvestBuildingDefinitionsProcessor
    {
        void SetHarvestBuildingDefinitions(IEnumerable<HarvestBuildingDefinition> harvestBuildingDefinitions);
    }

    /// <summary>
    /// It declares no members, so it only marks a type.
    /// </summary>
    public interface IUnityShopOverviewProcessor
    {
    }

    public interface IUnityShopOfferCategoriesProcessor
    {
        event EventHandler<EventArgs> OnCategoryChanged;
        void SetData(ICollection<CategoryDefinition> categoryDefinitions, ICollection<OfferItem> offerItems);
        void SetActiveCategory(CategoryDefinition categoryDefinition);
        void SetHighlightOffers(ICollection<OfferDefinition> offerDefinitions);
    }

    public interface IUnityShopPaymentProductsProcessor
    {
        void ProcessPaymentProducts(IEnumerable<PaymentProduct> products);
    }

    public interface IUnityLoadingScreen
    {
        void SetProgress(float progress);
        void Destroy();
    }

    /// <summary>
    /// A view that the shop mediator keeps on a shop's view stack.
    /// </summary>
    public interface IUnityPopupShop
    {
    }

    public interface IUnityPopupShopOverview : IUnityPopupShop
    {
        void SetData(IEnumerable<CategoryDefinition> categories);
    }

    public interface IUnityPopupShopOfferCategories : IUnityPopupShop
    {
        /// <summary>
        /// highlightDefinitions defaults to null, so implementations must accept null when callers
        /// omit it.
        /// </summary>
        void SetData(CategoryDefinition offerItemCategoryView, ICollection<CategoryDefinition> allCategories, ICollection<OfferItem> allOffers, ICollection<OfferDefinition> highlightDefinitions = null);
    }

    public interface IUnityPopupShopOfferItem : IUnityPopupShop
    {
        void SetData(OfferItem offerItem);
    }
}
