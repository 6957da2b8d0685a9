/*
 * Fills one achievement entry from a quest. It picks the quest's current observed task and
 * computes its progress. It writes counts, names and formatted texts into the I18n placeholders,
 * drives every progress bar beneath the object and spawns one reward child per visible finish
 * reward. The view-proxy override runs the base handling before its own e() and F() calls. The
 * reward parent is taken from the reward prefab once and cached, while the progress bars are
 * searched again on every fill.
 */
using Common.Linq;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;
using Life.Unity.Utility;
using System.Collections.Generic;
using static LifeViewMonoBehaviour;

public partial class ApplicationViewMonoBehaviour
{

    /// <summary>Container for Achievement-Item</summary>
    public abstract class DialogueAchievementItemBase : LifeViewMonoBehaviour.DialogueBase
    {
        #region Var

        /// <summary>Reward prefab</summary>
        public DialoguePromptAmountContainerBase RewardPrefab;

        /// <summary>Reward parent</summary>
        private UnityEngine.GameObject rewardsParentObject;

        /// <summary>Display progress-value (last tasks)</summary>
        private UIProgressBar[] progressIndicators;

        #endregion Var

        #region Attribute

        /// <summary>Contains the list of quest-items</summary>
        private Dictionary<QuestItem, UnityEngine.GameObject> objectByItem = new Dictionary<QuestItem, UnityEngine.GameObject>();

        #endregion Attribute

        #region Event/ Delegates

        /// <see cref="LifeViewMonoBehaviour.DialogueBase.OnChangeViewProxy"/>
        public override void A(UnityViewProxy viewProxy)
        {
            base.A(viewProxy);

            this.e();

            this.F();
        }

        #endregion Event/ Delegates

        #region Function

        /// <summary>Fills the item information into UI</summary>
        /// <param name="questItem">Selected item</param>
        /// <param name="viewProxy">View-Proxy</param>
        public void A(QuestItem questItem, UnityViewProxy viewProxy)
        {
            ItemManager itemManager = viewProxy.D();
            I18nManager i18nManager = viewProxy.d();

            this.progressIndicators = this.gameObject.FindComponentsRecursively<UIProgressBar>(true);

            // get reward-container-parent
            if (null == this.rewardsParentObject && null != this.RewardPrefab)
            {
                this.rewardsParentObject = this.RewardPrefab.transform.parent.gameObject;
                UnityUIHelper.HidePrefabs(this.RewardPrefab.gameObject);
            }

            long currentRequirementObjectValue = 0L;
            long maximumRequirementObjectValue = 0L;

            ICollection<TaskDefinition> taskDefinitions = questItem.c().QuestObserveTasks;

            TaskDefinition currentTaskDefinition = null;
            TaskDefinition previousTaskDefinition = null;
            int count = 0;
            // Picks the first task not yet completed as current and remembers the task before it;
            // if all are completed, the last task becomes current. Example with T1, T2, T3: only
            // T1 done gives current T2 and previous T1, all done gives current T3 and previous T2,
            // none done gives current T1 and no previous.
            foreach (TaskDefinition taskDefinition in taskDefinitions)
            {
                if (!taskDefinition.IsMissionStepCompleted(itemManager, questItem.QuestTimeStart))
                {
                    currentTaskDefinition = taskDefinition;
                    break;
                }
                else
                {
                    if (++count == taskDefinitions.Count)
                    {
                        currentTaskDefinition = taskDefinition;
                        break;
                    }
                }

                previousTaskDefinition = taskDefinition;
            }

            // Reached only when the task collection is empty, since the loop otherwise always sets
            // a current task.
            if (null == currentTaskDefinition)
            {
                currentTaskDefinition = taskDefinitions.Last();
            }

            // Tasks flagged IsFutureCheck are measured from the quest's start time; all others get
            // long.MinValue instead.
            long objectCount = currentTaskDefinition.IsCompleted(itemManager, t => true == t.IsFutureCheck ? questItem.QuestTimeStart : long.MinValue);

            // use resource-group if target is a resource
            if (97u == currentTaskDefinition.ObservePropertyId &&
                currentTaskDefinition.ObserveDefinitions.Any(r => r is ResourceDefinition))
            {
                // For property id 97 with a resource among the observed definitions, the count is
                // replaced by GetItemAmount for the first such resource.
                objectCount = viewProxy.D().C().GetItemAmount(currentTaskDefinition.ObserveDefinitions.FirstOrDefault(r => r is ResourceDefinition) as ResourceDefinition);
            }

            // parse requirement-value
            maximumRequirementObjectValue = currentTaskDefinition.MinimumAmount;
            currentRequirementObjectValue = objectCount;

            // if previous task with family definition - rest of current task
            if (null != previousTaskDefinition)
            {
                // When the previous task observes a collectable resource, its minimum is taken off
                // both values so the bar shows only this step's share. Example: previous minimum
                // 50, current minimum 120 and a count of 80 give 30 of 70, about 0.43.
                if (previousTaskDefinition.ObserveDefinitions.Any(d => Family.ResourceCollectable == d.Family))
                {
                    maximumRequirementObjectValue -= previousTaskDefinition.MinimumAmount;
                    currentRequirementObjectValue -= previousTaskDefinition.MinimumAmount;
                }
            }

            // change progress-value
            foreach (UIProgressBar progressIndicator in this.progressIndicators)
            {
                // A zero maximum sets the bar to 0 instead of dividing by zero.
                if (0 == maximumRequirementObjectValue)
                {
                    progressIndicator.value = 0f;
                }
                else
                {
                    progressIndicator.value = (float)currentRequirementObjectValue / (float)maximumRequirementObjectValue;
                }
            }

            int index = 0;
            foreach (TaskDefinition taskDefinition in taskDefinitions)
            {
                // Only completed tasks get a placeholder, cleared to an empty string, with keys
                // numbered from 0 in the order they are found.
                if (taskDefinition.IsMissionStepCompleted(itemManager, questItem.QuestTimeStart))
                {
                    this.i18nPlaceholders.Set(za.bhw.XZ() + index++, string.Empty);
                }
            }

            this.I18nPlaceholders.Set(za.bhw.Xz(), currentRequirementObjectValue);
            this.I18nPlaceholders.Set(za.bhw.xA(), maximumRequirementObjectValue);
            this.I18nPlaceholders.Set(za.bhw.xa(), currentRequirementObjectValue);
            this.I18nPlaceholders.Set(za.bhw.xB(), maximumRequirementObjectValue);

            this.I18nPlaceholders.Set(za.bhw.xb(), maximumRequirementObjectValue);

            index = 0;
            foreach (RootDefinition rootDefinition in currentTaskDefinition.ObserveDefinitions)
            {
                // The pre-increment numbers observed definitions from 1, so two definitions fill
                // suffixes 1 and 2 with their localized names.
                this.I18nPlaceholders.Set(za.bhw.xC() + ++index, i18nManager.GetValue(rootDefinition.LocalizationTag));
            }

            // These formats run after all other placeholders are set because each is given the
            // full placeholder set to fill its text.
            this.I18nPlaceholders.Set(za.bhw.IN(), i18nManager.Format(currentTaskDefinition.LocalizationTag + za.bhw.xc(), this.I18nPlaceholders));
            this.I18nPlaceholders.Set(za.bhw.IO(), i18nManager.Format(currentTaskDefinition.LocalizationTag + za.bhw.xD(), this.I18nPlaceholders));

            // build reward-container
            if (null != this.RewardPrefab)
            {
                index = 0;
                // Rewards marked IsInternal get no child; every other reward gets a clone named
                // with its running index, bound to its amount and definition, given the view proxy
                // and then activated.
                foreach (RewardDefinition reward in currentTaskDefinition.FinishRewards.Where(r => true != r.IsInternal))
                {
                    DialoguePromptAmountContainerBase promptContainer = UnityUIHelper.CreateChild(this.rewardsParentObject, this.RewardPrefab.gameObject, false)
                        .FindComponent<DialoguePromptAmountContainerBase>(true);

                    promptContainer.name = string.Format(za.bhw.xd(), index++);
                    promptContainer.Bind(reward.GainAmount, reward.GainDefinition);
                    promptContainer.A(viewProxy);
                    promptContainer.gameObject.SetActive(true);
                }
            }
        }

        #endregion Function
    }
}
