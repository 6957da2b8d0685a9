/*
 * Defines a notification that carries a quest book asset name, and a view component that loads
 * that dialogue and fills it with story quests. The component calls the window manager when it is
 * constructed, after its content finishes loading, and again in Dispose. Loading runs in two
 * stages: the asset load fills the quest list and starts the content load, and the content load's
 * completion selects the window.
 */
using System;
using System.Linq;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;
using static ApplicationViewMonoBehaviour;
using Life;

namespace CastleLife.View
{
    /// <summary>
    /// UI notification for opening quest book dialog.
    /// </summary>
    public class UnityOpenQuestBookNotification : Common.Mvc.CustomViewNotification<UnityOpenQuestBookNotification>
    {
        /// <summary>
        ///     Asset name of the dialog.
        /// </summary>
        /// <value>The name of the asset.</value>
        public string AssetName = string.Empty;
    }

    /// <summary>
    /// View component.
    /// </summary>
    public sealed class UnityQuestBookViewComponent : UnityUIViewComponentBase
    {
        private readonly string asset;

        public UnityQuestBookViewComponent(UnityViewProxy viewProxy, string asset) : base(viewProxy)
        {
            this.Facade.WindowManager.A(this);
            // The name is appended directly to the dialogue root, so it must supply any separator
            // the root lacks.
            this.asset = PackageProvider.DialogueAssetRoot + asset;
            this.LoadAsset(this.asset);
        }

        public override void Dispose()
        {
            this.Facade.WindowManager.a(this);
            base.Dispose();
        }

        /// <summary>
        /// Load the view component.
        /// </summary>
        protected override void OnLoadComplete()
        {
            var dialogueData = this.DisplayElement.GetComponentInWindowGameObject<IUnityQuestListProcessor>() as IUnityQuestListProcessor;

            var source = this.Facade.ModelProxy.J();

            // Keeps only quests of the QuestStory family, in source order.
            var items =
                source.Where(e => e.Definition.Family == Family.QuestStory)
                    .ToList<QuestItem>();

            dialogueData.UpdateList(items);

            // Kept unselected until OnComponentLoaded selects it once the content is ready.
            this.DisplayElement.SelectCompatibleManager(false);
            this.DisplayElement.SetActiveInSelf(true);

            this.DisplayElement.Content.OnLoadComplete += this.OnComponentLoaded;
            this.DisplayElement.Content.Load(this.Facade);
        }

        /// <summary>
        /// Called when UI component loaded.
        /// </summary>
        /// <param name="sender">The component.</param>
        /// <param name="args">Event arguments.</param>
        private void OnComponentLoaded(object sender, System.EventArgs args)
        {
            // Unsubscribed first so this handler runs once.
            this.DisplayElement.Content.OnLoadComplete -= this.OnComponentLoaded;
            this.DisplayElement.SelectCompatibleManager(true);
            this.Facade.WindowManager.a(this);
        }
    }
}
