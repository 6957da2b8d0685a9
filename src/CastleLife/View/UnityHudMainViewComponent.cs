/*
 * Builds one HUD from a repository item. The constructor loads the asset named by the item's
 * definition. OnLoadComplete then initialises the content, hooks every ButtonHudEventBase under
 * the root to OnViewEvent, refreshes multi-sprite widgets from the model proxy and looks up an
 * optional quest state processor. Last, it reports to the parent mediator, which counts these
 * reports down to mark the HUD loaded. Button events become calls on the mediator, and back opens
 * the reset prompt.
 */
using static LifeViewMonoBehaviour;
using Life.Model;
using Life.Unity.Application;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using UnityEngine;

namespace CastleLife.View {
    public sealed class UnityHudMainViewComponent : UnityUIViewComponentBase {
        private readonly UnityHudMainMediator parentMediator;
        private readonly RepositoryItem hudItem;
        private readonly string homepageUrl;

        /// <summary>
        /// If present: Intercepts widget events.
        /// </summary>
        private IUnityQuestStateProcessor questStateProcessor;

        /// <inheritdoc />
        /// <param name="homepageUrl">The product's web site address.</param>
        public UnityHudMainViewComponent(UnityHudMainMediator parent, RepositoryItem hudItem, string homepageUrl) : base(parent.Facade) {
            this.parentMediator = parent;
            this.hudItem = hudItem;
            this.homepageUrl = homepageUrl;

            // The path is the HUD prefix plus the definition's asset; a definition that is not a
            // RootDefinition throws here.
            LoadAsset(UnityPath.Hud + ((RootDefinition)this.hudItem.Definition).Asset);
        }

        protected override void OnLoadComplete() {
            DisplayElement.Content.Init(Facade);

            GameObject viewRoot = DisplayElement.Collection.gameObject;
            ButtonHudEventBase[] buttonList = UnityGameObjectHelper.FindComponentsRecursively<ButtonHudEventBase>(viewRoot, true);
            foreach(ButtonHudEventBase button in buttonList) {
                button.EventCallbacks += OnViewEvent;
            }

            UnityBehaviourHelper<WidgetMultiSpriteBase>.Call(viewRoot.transform, updateMultiSprite);
                
            // Null when the window has none; every use checks for it.
            questStateProcessor = DisplayElement.GetComponentInWindowGameObject<IUnityQuestStateProcessor>(true) as IUnityQuestStateProcessor;
            // Reported last, so the mediator's countdown only reaches zero after buttons and
            // widgets are wired.
            parentMediator.OnComponentLoaded(this);
        }

        internal void OnViewStarted() {
                DisplayElement.SetActiveInSelf(true);
        }

        internal void QuestStateUpdate(QuestItem questItem, QuestViewState previousState) {
            if (null != questStateProcessor) {
                questStateProcessor.QuestStateUpdate(questItem, previousState);
            }
        }

        internal void OnAchievementUpdated(QuestItem questItem, TaskDefinition taskDefinition) {

        }

        /// <summary>
        /// Cases read eventArguments[0] or [1] without checks, so those buttons must supply them;
        /// events not listed are ignored.
        /// </summary>
        private void OnViewEvent(ButtonHudEventBase.HudEvent hudEvent, string[] eventArguments) {
            switch(hudEvent){
                case ButtonHudEventBase.HudEvent.OpenShopPopup:
                    parentMediator.OnOpenPopupShop(eventArguments[0]);
                    break;
                case ButtonHudEventBase.HudEvent.OpenShopPopupCategory:
                    parentMediator.OnOpenPopupShop(eventArguments[0], eventArguments[1]);
                    break;
                case ButtonHudEventBase.HudEvent.OpenQuestBook:
                    parentMediator.OnOpenPopupQuestbook(eventArguments[0]);
                    if (null != questStateProcessor) {
                        questStateProcessor.QuestsOpened();
                    }
                    break;
                case ButtonHudEventBase.HudEvent.OpenOptions:
                    parentMediator.OnOpenPopupSetting(eventArguments[0]);
                    break;
                case ButtonHudEventBase.HudEvent.OpenInventory:
                    // Passes every argument. The mediator keeps only the last one that parses as
                    // uint, so ["x", "109", "7"] filters by 7.
                    parentMediator.OnOpenPopupInventory(eventArguments);
                    break;
                case ButtonHudEventBase.HudEvent.OpenWeb:
                    // With no argument or an empty first one, the homepage address given to the
                    // constructor is opened.
                    if(0 == eventArguments.Length || string.IsNullOrEmpty(eventArguments[0])) {
                        parentMediator.OnOpenPopupWeb(this.homepageUrl);
                    } else {
                        parentMediator.OnOpenPopupWeb(eventArguments[0]);
                    }                    
                    break;
                case ButtonHudEventBase.HudEvent.OpenHelp:
                    parentMediator.OnOpenPopupHelp();
                    break;
                case ButtonHudEventBase.HudEvent.ActionSave:
                    parentMediator.OnSave();
                    break;
            }
        }

        protected override bool OnBack() {
            // Back always opens the reset prompt and reports true.
            parentMediator.OnOpenReset();
            return true;
        }

        private void updateMultiSprite(WidgetMultiSpriteBase widget) {
            widget.UpdateItemManager(Facade.ModelProxy);
        }
    }
}
