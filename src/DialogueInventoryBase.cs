/*
 * Drives the inventory dialogue: it labels each repository tab, tracks the selected repository
 * item and rebuilds a grid of item containers for that item. SetActiveInventoryItem handles a
 * change of selection. It updates the tab strip, raises OnInventoryChanged, then calls
 * FillItemHeaders and FillItemGrids in that order. Grid entries are cached in
 * gridItemByRootDefinition, one UI object per item definition, and are hidden and shown again on
 * each refill rather than destroyed. The prefab chosen for a new entry also picks its parent
 * transform through parentTransformByPrefab.
 */
using Common.Linq;
using Common.Utility;
using Life.Model;
using Life.Unity.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    public abstract partial class DialogueInventoryBase : LifeViewMonoBehaviour.DialogueBase, CastleLife.View.IUnityInventoryItemsProcessor
    {
        /// <summary>
        /// Both the tabs widget and the item list must exist; if either is missing the method
        /// returns without touching any label.
        /// </summary>
        private void FillInventoryTabHeaders()
        {
            if (this.inventoryItemsTabs == null)
            {
                return;
            }
            else if (this.inventoryItems == null)
            {
                return;
            }
            foreach (Life.Model.RepositoryItem repositoryItems in this.inventoryItems)
            {
                Life.Model.I18nPlaceholders _localPlaceholders;
                // A fresh placeholder set is built per repository item, so each tab receives only
                // its own localized name.
                _localPlaceholders = new Life.Model.I18nPlaceholders(new Life.Model.I18nPlaceholders[0]);
                _localPlaceholders.Add(
                    za.bhw.gF(),
                    base.ViewProxy.I18n.GetValue(repositoryItems.Definition.LocalizationTag));
                UnityEngine.GameObject obj;
                // Each tab has separate active and inactive button objects, and both get the same
                // placeholders so the name reads the same in either state.
                obj = this.inventoryItemsTabs.GetActiveButton(repositoryItems);
                foreach (LifeViewMonoBehaviour.WidgetLabelBase item in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(obj, true))
                {
                    item.SetLabel(_localPlaceholders);
                }
                {
                    UnityEngine.GameObject current = this.inventoryItemsTabs.GetInactiveButton(repositoryItems);
                    foreach (LifeViewMonoBehaviour.WidgetLabelBase item in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(current, true))
                    {
                        item.SetLabel(_localPlaceholders);
                    }
                }
            }
        }
        private void SetActiveInventoryItem(Life.Model.RepositoryItem item)
        {
            // A null item and a re-selection of the current item are both ignored, so a repeated
            // click raises no event and does not rebuild the grid.
            if (null != item && activeInventoryItem != item)
            {
                this.activeInventoryItem = item;
                this.inventoryItemsTabs.Update(new Life.Model.RepositoryItem[] { item });
                if (null != this.OnInventoryChanged)
                {
                    // Listeners are notified before the headers and grid are refilled, so they see
                    // the new activeInventoryItem but still the old grid contents.
                    this.OnInventoryChanged(this, new InventoryEventArgs(item));
                }
                this.FillItemHeaders();
                this.FillItemGrids();
            }
        }
        private void FillItemHeaders()
        {
            if (null == this.activeInventoryItem)
            {
                return;
            }
            this.I18nPlaceholders.Set(za.bhw.IN(), base.ViewProxy.I18n.GetValue(this.activeInventoryItem.Definition.LocalizationTag));
        }
        /// <summary>
        /// Requires activeInventoryItem to be non-null; SetActiveInventoryItem assigns it just
        /// before calling here. Example: the cache holds A and B and the new item lists A and C, so
        /// A is reused, C is created and cached, and B stays hidden.
        /// </summary>
        private void FillItemGrids()
        {
            // Hide all active items first.
            // They will be refilled during this procedure.
            foreach (KeyValuePair<Life.Model.RootDefinition, UnityEngine.GameObject> current in this.gridItemByRootDefinition)
            {
                UnityUIHelper.SetActive(current.Value, false);
            }

            foreach (Life.Model.RootItem current in this.activeInventoryItem.Items)
            {
                UnityEngine.GameObject gridItemContainerTemplate;
                UnityEngine.Transform parentTransform;
                UnityEngine.GameObject uiItem;
                // Containers are keyed by definition, so two items with the same definition share
                // one container and the later one overwrites it.
                if (!gridItemByRootDefinition.ContainsKey(current.Definition))
                {
                    gridItemContainerTemplate = GetGridItemContainerTemplateInstance(current);
                    parentTransform = GetPrefabParentTransformReference(gridItemContainerTemplate);
                    uiItem = UnityUIHelper.CreateChild(parentTransform.gameObject, gridItemContainerTemplate, false);
                    gridItemByRootDefinition.Add(current.Definition, uiItem);
                }

                UnityEngine.GameObject newItemInstance;
                newItemInstance = gridItemByRootDefinition[current.Definition];

                LifeViewMonoBehaviour.DialogueRootItemContainerBase itemContainer;
                itemContainer = UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.DialogueRootItemContainerBase>(newItemInstance, true);
                // The model and amount are set before Load so the container renders the current
                // item.
                itemContainer.PrepareModel(current, this.GetAmountToShowInContainer(current));
                itemContainer.Load(base.ViewProxy);

                foreach (LifeViewMonoBehaviour.ButtonCustomEventBase button in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(newItemInstance, true))
                {
                    // Buttons carry the item itself as their parameter so a click handler can tell
                    // which item was chosen.
                    button.ObjectParameter = current;
                }

                foreach (LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase iconContainer in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(newItemInstance, true))
                {
                    iconContainer.SetDefinition(current.Definition);
                    iconContainer.Load(base.ViewProxy);
                }
                UnityUIHelper.SetActive(newItemInstance, true);
            }
            // Scroll views are reset after the grid contents change.
            UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers(this.resetScrollViewHelpers);
            if (null != this.ItemsPanel.panel)
            {
                this.ItemsPanel.panel.Refresh();
            }
        }

        private UnityEngine.GameObject GetGridItemContainerTemplateInstance(RootItem item)
        {
            // Checks run in order: a quest resource takes precedence over the tile-object case,
            // and anything else gets ItemPrefab.
            if (ObjectHelper.IsOf<ResourceDefinition>(item.Definition) &&
                (item.Definition as Life.Model.ResourceDefinition).IsQuestItem())
            {
                return LimitedItemPrefab;
            }

            // Used by containers of TileObjectItem
            if (ObjectHelper.IsOf<TileObjectItem>(item))
            {
                return TileObjectPrefab;
            }
            return ItemPrefab;
        }

        private UnityEngine.Transform GetPrefabParentTransformReference(UnityEngine.GameObject gameObjectTemplateInstance)
        {
            // The returned prefab is used as the lookup key, so each of the three prefabs needs an
            // entry here; otherwise null is returned.
            if (parentTransformByPrefab.ContainsKey(gameObjectTemplateInstance))
            {
                return parentTransformByPrefab[gameObjectTemplateInstance];
            }

            return null;
        }

        private long GetAmountToShowInContainer(Life.Model.RootItem item)
        {
            // Resources show the held amount from the model; every other item shows 1.
            if (ObjectHelper.IsOf<Life.Model.ResourceDefinition>(item.Definition))
            {
                return this.ViewProxy.ModelProxy.C().GetItemAmount(item.Definition as Life.Model.ResourceDefinition);
            }

            return 1L;
        }

        /// <summary>
        /// Event payload carrying the repository item that has just become active.
        /// </summary>
        public class InventoryEventArgs : EventArgs
        {
            public InventoryEventArgs(Life.Model.RepositoryItem item)
            {
                this.Item = item;
            }

            public Life.Model.RepositoryItem Item { get; private set; }
        }
    }
}
