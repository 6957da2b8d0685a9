/*
 * Builds one row per visible quest achievement that has observed tasks and keeps each row in
 * objectByItem so that B can destroy it later. The tasks' state picks the finished or unfinished
 * prefab for each row. C runs base.C, then Setup, then e and F. B destroys the rows, empties the
 * map and resets the scroll helpers before base.B.
 */
using Common.Logging;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;
using System.Linq;
using System;

public partial class ApplicationViewMonoBehaviour {
    public abstract partial class DialogueAchievementsBase : LifeViewMonoBehaviour.DialogueBase {
        private void Setup() {
            ItemManager itemManager = this.viewProxy.D();

            int count = 0;
            // Only QuestAchievement items not marked as quest-hidden are listed, in ascending
            // SortOrder, so the row names _0, _1, … follow that order.
            foreach(QuestItem achievementItem in itemManager.J().Where(a => a.c().Family == Family.QuestAchievement && false == a.c().IsQuestHidden).OrderBy(a => a.c().SortOrder)) {
                // An achievement with no observed tasks gets no row at all.
                if(0 < achievementItem.c().QuestObserveTasks.Count) {
                    // check if any task is not completed
                    bool isCompleted = false;
                    foreach(TaskDefinition taskDefinition in achievementItem.c().QuestObserveTasks) {
                        // The flag turns true as soon as one task says its mission step is not
                        // completed since QuestTimeStart, and that achievement then gets
                        // AchievementUnfinishedPrefab below.
                        if(false == taskDefinition.IsMissionStepCompleted(itemManager, achievementItem.QuestTimeStart)) {
                            isCompleted = true;

                            break;
                        }
                    }

                    // create achivement item
                    ApplicationViewMonoBehaviour.DialogueAchievementItemBase achievementItemObject = null;
                    if (isCompleted) { 
                        achievementItemObject = UnityUIHelper.CreateChild(parentObject, AchievementUnfinishedPrefab.gameObject, false).FindComponent<ApplicationViewMonoBehaviour.DialogueAchievementItemBase>(true);
                    }
                    else {
                        achievementItemObject = UnityUIHelper.CreateChild(parentObject, AchievementFinishedPrefab.gameObject, false).FindComponent<ApplicationViewMonoBehaviour.DialogueAchievementItemBase>(true);
                    }

                    // count only grows for rows actually created, so the names stay consecutive
                    // even when items are skipped.
                    achievementItemObject.name = string.Format("_{0}", count++);
                    achievementItemObject.A(achievementItem, this.viewProxy);
                    achievementItemObject.A(this.viewProxy);

                    achievementItemObject.gameObject.SetActive(true);

                    // Add throws if the item is already mapped, so objectByItem must be emptied (B
                    // does this) before Setup runs again.
                    objectByItem.Add(achievementItem, achievementItemObject);
                }
            }
        }

        public override void B() {
            foreach (ApplicationViewMonoBehaviour.DialogueAchievementItemBase achievementItemObjectPair in objectByItem.Values) {
                UnityEngine.Object.Destroy(achievementItemObjectPair.gameObject);
            }
            // Clearing after the destroy loop means the next Setup starts from an empty map and
            // will not hit duplicate keys.
            objectByItem.Clear();

            UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers(this.resetScrollViewHelpers);

            base.B();
        }

        protected override void C() {
            base.C();

            Setup();
            e();
            F();
        }
    }
}
