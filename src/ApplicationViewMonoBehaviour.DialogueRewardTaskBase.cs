using Common.Port.NGUI;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;

/// <summary>
/// Used to decouple DialogueTaskRewardBase to the application visual version.
/// </summary>
public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// Base popup for showing task rewards.
    /// </summary>
    public abstract class DialogueRewardTaskBase : LifeViewMonoBehaviour.DialogueBase
    {
        #region PublicProperties

        /// <summary>
        /// This is used to align the rewards items in a grid view.
        /// </summary>
        public UIRepositionGrid ItemsGrid;

        /// <summary>
        /// This is the item used to display reward items, the prefab must have a component deriving by DialogueRewardItem.
        /// </summary>
        public GameObject ItemPrefab;

        /// <summary>
        /// The i18n translation tag used for the title of the page. It is used to change the texts for each quest.
        /// </summary>
        public string TitleTag = LifeHostBase.Instance.AssetBundles.QuestTitle;

        /// <summary>
        /// The i18n translation tag used for the description of the page. It is used to change the texts for each quest.
        /// </summary>
        public string DescriptionTag = LifeHostBase.Instance.AssetBundles.QuestDescription;

        #endregion
        
        #region PrivateProperties

        /// <summary>
        /// The quest item to display.
        /// </summary>
        protected QuestItem questItem;

        /// <summary>
        /// The task definition of the quest item.
        /// </summary>
        protected TaskDefinition taskDefinition;
        
        // needed to work around a reposition problem if the container is a UIScrollView with an internal UIPanel
        UnityUIHelper.ResetScrollViewHelper resetScrollViewHelper;

        #endregion

        #region Methods

        /// <summary>
        /// Please call this method in Awake for own implementations or at the latest in your Show implementation.
        /// </summary>
        protected void Init()
        {
            // construct reset helper
            if (null != ItemsGrid)
            {
                // The helper is bound to the nearest parent scroll view of the grid, looked up
                // including inactive objects; without Init the helper stays unset while Close
                // still calls Reset on it.
                resetScrollViewHelper = new UnityUIHelper.ResetScrollViewHelper(ItemsGrid.gameObject.FindParentComponent<UIScrollView>(true));
            }
        }

        /// <summary>
        /// Shows this component with data provided by given <see cref="UnityViewProxy"/>.
        /// </summary>
        /// <param name="facade">The facade to be shown.</param>
        public override void Load(UnityViewProxy facade)
        {
            // The submodules list is rebuilt on every Show, so entries from a previous showing are
            // dropped.
            submodules.Clear();

            // Placeholders are set before the base Show so that its resolving already sees the
            // task title, description, level and time limit.
            setI18nResolve();

            base.Load(facade);

            // Rewards must be created before ShowImplementation and refreshAll so those steps
            // include the reward submodules.
            showRewards();
            ShowImplementation();
            refreshAll();
        }

        /// <summary>
        /// Closes this component and releases all resources.
        /// </summary>
        public override void Clear()
        {
            // destroy reward items:
            if (null != ItemsGrid)
            {
                // Each grid child is expected to hold both a reward item container and an icon
                // container.
                for (int i = 0; i < ItemsGrid.transform.childCount; ++i)
                {
                    var item = UnityComponentHelper.FindComponentRecursively<DialogueRewardItemContainerBase>(ItemsGrid.transform.GetChild(i), true);
                    item.Clear();

                    var iconContainer = UnityComponentHelper.FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(ItemsGrid.transform.GetChild(i), true);
                    iconContainer.Clear();
                }

                // Children are destroyed only after every one of them has been closed.
                ItemsGrid.DestroyChildren();

                // reset scrollviews
                resetScrollViewHelper.Reset();
            }

            base.Clear();
        }
        
        public override void Setup(ViewCustomDataSet customData)
        {
            // Each value is taken only when its key is present, so a missing key keeps the value
            // from an earlier showing.
            if (customData.Contains(LifeHostBase.Instance.AssetBundles.QuestItem))
            {
                // The "as" cast gives null when the stored value is not a QuestItem.
                questItem = (customData[LifeHostBase.Instance.AssetBundles.QuestItem] as QuestItem);
            }

            if (customData.Contains(LifeHostBase.Instance.AssetBundles.TaskDefinition))
            {
                taskDefinition = (customData[LifeHostBase.Instance.AssetBundles.TaskDefinition] as TaskDefinition);
            }

            // Values are stored before the base OnShow so it runs with the current quest item and
            // task definition.
            base.Setup(customData);
        }

        protected override void C()
        {
            base.C();

            refreshIntentButton();
        }
        
        private void setI18nResolve()
        {
            // resolve indirect I18n strings:
            this.i18nPlaceholders.SetForPlaceholder(LifeHostBase.Instance.AssetBundles.Title, I18nPlaceholderExtensions.AsI18nKey(this.taskDefinition.i18n + TitleTag, null));
            // Title and description keys are built by joining the task's i18n prefix with the
            // configured tag, so each task gets its own texts.
            this.i18nPlaceholders.SetForPlaceholder(LifeHostBase.Instance.AssetBundles.Description, I18nPlaceholderExtensions.AsI18nKey(this.taskDefinition.i18n + DescriptionTag, null));
            this.i18nPlaceholders.SetForPlaceholder(LifeHostBase.Instance.AssetBundles.Level, this.taskDefinition.MinimumAmount);
            this.i18nPlaceholders.SetForPlaceholder(LifeHostBase.Instance.AssetBundles.TimeLimit, this.questItem.QuestTimeFinish);
        }

        void showRewards()
        {
            UnityUIHelper.HidePrefabs(ItemPrefab);

            // Without a task definition no reward items are created and the grid is not
            // repositioned.
            if (null != this.taskDefinition)
            {
                var rewards = this.taskDefinition.Rewards.A(this.Facade.ModelProxy);
                foreach (var reward in rewards)
                {
                    var item = UnityUIHelper.CreateChild(this.ItemsGrid.gameObject, this.ItemPrefab, false);

                    var rewardItemContainer = item.FindComponentRecursively<DialogueRewardItemContainerBase>(true);
                    submodules.Add(rewardItemContainer);

                    var iconContainer = item.FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(true);
                    iconContainer.Init(LifeHostBase.Instance.AssetBundles.ItemIconPrefix + reward.GainDefinition.Asset);
                    submodules.Add(iconContainer);

                    rewardItemContainer.I18nPlaceholders.SetForPlaceholder(LifeHostBase.Instance.AssetBundles.I18nArg1, reward.GainAmount);

                    // Unlike the quest variant, every task reward item is shown here with the
                    // current facade.
                    rewardItemContainer.Load(this.Facade);

                    item.SetActive(true);

                    // Pixel-perfect sizing is applied after the clone has been activated.
                    item.transform.MakePixelPerfect();
                }

                ItemsGrid.Reposition();
            }
        }

        #endregion
    }
}
