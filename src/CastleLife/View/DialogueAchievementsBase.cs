/*
 * Prepares the achievement list on each view-proxy change. The list parent, taken from the
 * finished prefab's parent, and the scroll-view reset helpers are looked up once and cached, while
 * both item prefabs are hidden on every call. The base handling then runs, followed by E().
 */
using Common.Linq;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using System.Collections.Generic;

public partial class ApplicationViewMonoBehaviour
{

    /// <summary>Method used for List-Container</summary>
    public abstract partial class DialogueAchievementsBase : LifeViewMonoBehaviour.DialogueBase
    {
        #region Var

        /// <summary>Achievement Unfinished Prefab</summary>
        public DialogueAchievementItemBase AchievementUnfinishedPrefab;

        /// <summary>Achievement Finished Prefab</summary>
        public DialogueAchievementItemBase AchievementFinishedPrefab;

        /// <summary>List parent content</summary>
        private UnityEngine.GameObject parentObject;

        /// <summary>Reset the scrollview elements (ugly NGUI-3-fix)</summary>
        private System.Collections.Generic.IEnumerable<Life.Unity.Utility.UnityUIHelper.ResetScrollViewHelper> resetScrollViewHelpers;

        #endregion Var

        #region Attribute

        /// <summary>Contains the list of building-items</summary>
        private Dictionary<QuestItem, DialogueAchievementItemBase> objectByItem = new Dictionary<QuestItem, DialogueAchievementItemBase>();

        #endregion Attribute

        #region Event/ Delegates

        /// <see cref="LifeViewMonoBehaviour.DialogueBase.OnChangeViewProxy"/>
        public override void A(UnityViewProxy viewProxy)
        {
            // The parent comes only from the finished prefab; the unfinished prefab's parent is
            // never read.
            if (null == this.parentObject)
            {
                this.parentObject = this.AchievementFinishedPrefab.transform.parent.gameObject;
            }

            UnityUIHelper.HidePrefabs(this.AchievementFinishedPrefab.gameObject, this.AchievementUnfinishedPrefab.gameObject);

            if (null == this.resetScrollViewHelpers)
            {
                this.resetScrollViewHelpers = UnityUIHelper.ResetScrollViewHelper.CollectScrollViews(this.gameObject, true);
            }

            // The base call comes after the caching and hiding above, so the prefabs are already
            // hidden when it runs.
            base.A(viewProxy);
            
            this.E();
        }

        #endregion Event/ Delegates
    }
}
