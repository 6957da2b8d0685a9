/*
 * Fills a quest reward popup. Load clears the submodule list and runs the base load. It then
 * passes the quest item to every nested quest container, quest-giver icon container and custom
 * event button, and builds one row per success reward in the items grid before ShowImplementation
 * and refreshAll run. Clear undoes this: it clears the nested containers and each row's item and
 * icon containers, destroys the grid rows and resets the scroll view.
 */
using Common.Port.NGUI;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;

/// <summary>
/// Used to decouple DialogueQuestRewardBase to the application visual version.
/// </summary>
public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// Base popup for showing quest rewards.
    /// </summary>
    public abstract partial class DialogueRewardQuestBase : DialogueQuestItemBase
    {
        #region PublicMethods

        /// <summary>
        /// Shows this component with data provided by given <see cref="UnityViewProxy"/>.
        /// </summary>
        /// <param name="facade">The facade to be shown.</param>
        public override void Load(UnityViewProxy facade)
        {
            // init submodules
            submodules.Clear();

            // questItem is read only after this call, by the loops and showRewards below.
            base.Load(facade);

            // init quest container:
            foreach (var container in UnityGameObjectHelper.FindComponentsRecursively<DialogueQuestContainerBase>(gameObject, true))
            {
                container.UpdateItem(this.questItem);
                // Each found container goes into submodules, which was emptied at the top of Load
                // so a reload starts from an empty list.
                submodules.Add(container);
            }

            // init quest giver icon container:
            foreach (var container in UnityGameObjectHelper.FindComponentsRecursively<DialogueQuestGiverIconContainerBase>(gameObject, true))
            {
                container.UpdateItem(this.questItem);
                submodules.Add(container);
            }

            // overwrite event parameter for all ButtonCustomEvent's:
            foreach (var buttonCustomEvent in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(gameObject, true))
            {
                // Every custom event button gets the quest item as its parameter, replacing any
                // value set before.
                buttonCustomEvent.ObjectParameter = this.questItem;
            }

            // Reward rows and their containers join submodules here, ahead of ShowImplementation
            // and refreshAll.
            showRewards();

            ShowImplementation();

            refreshAll();
        }

        /// <summary>
        /// Closes this component and releases all resources.
        /// </summary>
        public override void Clear()
        {
            // destroy page items:
            foreach (var container in UnityGameObjectHelper.FindComponentsRecursively<DialogueQuestContainerBase>(gameObject, true))
            {
                container.Clear();
            }

            foreach (var container in UnityGameObjectHelper.FindComponentsRecursively<DialogueQuestGiverIconContainerBase>(gameObject, true))
            {
                container.Clear();
            }

            // destroy reward items:
            if (null != ItemsGrid)
            {
                // Nothing is destroyed inside this loop, so childCount and the GetChild indexes
                // stay stable until DestroyChildren runs afterwards.
                for (int i = 0; i < ItemsGrid.transform.childCount; ++i)
                {
                    var item = UnityComponentHelper.FindComponentRecursively<DialogueRewardItemContainerBase>(ItemsGrid.transform.GetChild(i), true);
                    item.Clear();

                    var iconContainer = UnityComponentHelper.FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(ItemsGrid.transform.GetChild(i), true);
                    iconContainer.Clear();
                }

                ItemsGrid.DestroyChildren();

                // reset scrollviews
                resetScrollViewHelper.Reset();
            }

            // The base clear runs last, after all nested items have been cleared.
            base.Clear();
        }
        
        protected override void C()
        {
            base.C();

            refreshIntentButton();
        }

        #endregion

        #region PrivateMethods

        void showRewards()
        {
            var rewards = questItem.Definition.SuccessRewards.A(this.Facade.ModelProxy);

            // The template prefab is hidden first, and each created row is activated on its own
            // further down.
            UnityUIHelper.HidePrefabs(ItemPrefab);

            foreach (var reward in rewards)
            {
                // One clone of ItemPrefab is added under the grid for each reward.
                var item = UnityUIHelper.CreateChild(this.ItemsGrid.gameObject, this.ItemPrefab, false);

                var rewardItemContainer = item.FindComponentRecursively<DialogueRewardItemContainerBase>(true);
                submodules.Add(rewardItemContainer);

                var iconContainer = item.FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(true);
                // The icon key is ItemIconPrefix followed by the asset name of the reward's gain
                // definition.
                iconContainer.Init(LifeHostBase.Instance.AssetBundles.ItemIconPrefix + reward.GainDefinition.Asset);
                submodules.Add(iconContainer);

                // The row's first i18n argument gets the amount, so a GainAmount of 5 fills that
                // placeholder with 5.
                rewardItemContainer.I18nPlaceholders.SetForPlaceholder(LifeHostBase.Instance.AssetBundles.I18nArg1, reward.GainAmount);
                
                item.SetActive(true);

                item.transform.MakePixelPerfect();
            }

            // Reposition runs once after all rows exist, and also when there are no rewards.
            ItemsGrid.Reposition();
        }

        #endregion
    }
}
