using System;
using System.Collections.Generic;
using System.Linq;
using Common.Mvc;
using Life.Unity.Application;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using Prime31;
using SmoothMoves;
using UnityEngine;
using Life;
using Life.Controller;
using Life.Model;
using Life.Unity.Controller.Module;

namespace CastleLife.View {
    /// <summary>
    /// Creates one HUD view component per HUD repository item and relays quest, achievement and
    /// view-start notifications to all of them.
    /// </summary>
    public sealed class UnityHudMainMediator : UnityMediator<UnityHudMainMediator> {
        private const string EventCollectAll = "CollectAll";

        /// <summary>
        /// The PlayerPrefs key that saves whether the Hint has been displayed.
        /// </summary>
        private const string KeyAchievementsHintDisplayed = "KeyAchievementsHintDisplayed";

        /// <summary>
        /// The I18N key of the Toast shown when the save Process started.
        /// </summary>
        private const string CloudSaveStartedHint = "toast_google_saved_games_manual_saving";

        private readonly Func<UnityHudMainMediator, RepositoryItem, UnityHudMainViewComponent> viewComponentDelegate;
        private readonly List<UnityHudMainViewComponent> viewComponents = new List<UnityHudMainViewComponent>();
        private int viewComponentsLoading;

        public UnityHudMainMediator(Func<UnityHudMainMediator, RepositoryItem, UnityHudMainViewComponent> viewComponentDelegate) {
            this.viewComponentDelegate = viewComponentDelegate;
        }

        public override void RegisterNotificationInterests() {
            // QuestTaskFinishedNotification is not registered here, so its branch in
            // HandleNotification only runs if that notification reaches this mediator some other
            // way.
            GetView().RegisterMediator(this, QuestViewStateChangedNotification.ID, ViewStartedNotification.ID, UnityTileObjectEditEnableNotification.ID, UnityTileObjectEditDisableNotification.ID);
        }

        public override void HandleNotification(IViewNotification viewNotification) {
            if(QuestViewStateChangedNotification.ID == viewNotification.GetID()) {
                QuestViewStateChangedNotification questViewStateChangedNotification = viewNotification as QuestViewStateChangedNotification;
                foreach(UnityHudMainViewComponent viewComponent in viewComponents) {
                    viewComponent.QuestStateUpdate(questViewStateChangedNotification.QuestItem, questViewStateChangedNotification.PreviousViewState);
                }
            }

            if (QuestTaskFinishedNotification.ID == viewNotification.GetID()) {
                QuestTaskFinishedNotification questTaskFinishedNotification = viewNotification as QuestTaskFinishedNotification;
                // The PlayerPrefs flag limits the achievement update to the first qualifying task
                // ever; after that, later achievements never reach the view components from this
                // branch.
                if (this.IsAchievement(questTaskFinishedNotification.ParentQuestItem, questTaskFinishedNotification.TaskDefinition) && !IsAchievementDialogShown()) {
                    OnAchievementUpdated(questTaskFinishedNotification.ParentQuestItem, questTaskFinishedNotification.TaskDefinition);
                    // The flag is written after the views are updated, so a second notification in
                    // the same pass of this method cannot run before the flag is set.
                    AchievementDialogShown();
                }
            }

            // While a tile object is edited the HUD is hidden; disabling the edit shows it again.
            if(UnityTileObjectEditEnableNotification.ID == viewNotification.GetID() || UnityTileObjectEditDisableNotification.ID == viewNotification.GetID()) {
                foreach(UnityHudMainViewComponent viewComponent in viewComponents) {
                    viewComponent.SetActive(UnityTileObjectEditDisableNotification.ID == viewNotification.GetID());
                }
            }

            if(ViewStartedNotification.ID == viewNotification.GetID()) {
                foreach(UnityHudMainViewComponent viewComponent in viewComponents) {
                    viewComponent.OnViewStarted();
                }
            }
        }

        public override void OnRegister() {
            RepositoryItemGroup repositoryItemGroup = Facade.ModelProxy.D();
            List<RepositoryItem> items = repositoryItemGroup.Where(IsHud).ToList();
            // The counter is set before any component is created, so a component that finishes
            // loading inside the delegate call still counts down from the full total.
            viewComponentsLoading = items.Count;

            // With no HUD items the counter starts at zero, OnComponentLoaded is never
            // called, and NotifyViewComponentsLoaded never fires.
            foreach(RepositoryItem item in items) {
                UnityHudMainViewComponent viewComponent = viewComponentDelegate(this, item);
                viewComponent.OnEvent += HandleCustomPromptEvent;
                viewComponents.Add(viewComponent);
            }
        }

        // The HUD reports loaded once its view components have loaded (OnComponentLoaded), not when the loader asks, so
        // the view starts with its windows there.
        public override void PublishParameters() {
        }

        public override void OnRemove() {
            foreach(UnityHudMainViewComponent viewComponent in viewComponents) {
                viewComponent.Dispose();
            }

            // Clearing the list keeps later notifications from reaching disposed components; the
            // reset prompt calls this method directly before shutdown.
            viewComponents.Clear();
        }

        public override void OnComponentLoaded(IUnityViewComponent viewComponent) {
            // Each component reports once from Register; an extra report would push the counter
            // below zero and the zero check would not fire again.
            viewComponentsLoading--;
            if(0 == viewComponentsLoading) {
                Loaded();
            }
        }

        /// <summary>
        /// Opens the settings popup for the given asset name.
        /// </summary>
        internal void OnOpenPopupSetting(string assetname) {
            GetView().NotifyObservers(new UnityOpenPopupSettingNotification {
                Asset = UnityPath.Hud + assetname
            });
        }

        /// <summary>
        /// Updates the menu according to the code's parameters.
        /// </summary>
        /// <param name="codes">Optional array with codes
        /// from the <see cref="ItemDefinition.InheritanceItdArray"/> in order to filter inventory.</param>
        internal void OnOpenPopupInventory(string[] codes) {
            // Only the last code that parses as uint sets the filter; earlier valid codes are
            // replaced. With codes {"x", "12", "7"} the filter is 7.
            ViewCustomDataSet dataSet = null;
            // A null, empty or all-unparsable array leaves dataSet null, which opens the inventory
            // without a filter.
            if(null != codes && 0 < codes.Length) {
                foreach(string code in codes) {
                    uint codeValue;
                    if(uint.TryParse(code, out codeValue)) {
                        ViewCustomDataSet newDataSet = new ViewCustomDataSet();
                        newDataSet.Add(UnityViewParameterKey.ItemTileFilter, codeValue);
                        dataSet = newDataSet;
                    }
                }
            }

            GetView().NotifyObservers(new UnityInventoryEventNotification {
                Event = ViewEventAction.Open,
                Data = dataSet
            });
        }

        /// <summary>
        /// Opens the webview and puts the given url into the address field.
        /// </summary>
        internal void OnOpenPopupWeb(string url) {
            // The lock is keyed to this mediator and released only in OnWebClosed, so input stays
            // locked until the web view reports closing.
            Facade.WindowManager.A(this);
            GetView().NotifyObservers(new UnityWebViewOpenAddressNotification {
                Url = url,
                Sender = this,
                ClosedEvent = OnWebClosed
            });
        }

        internal void OnOpenPopupShop(string shopAssetname, string categoryAssetname = null) {
            // The shop may be null when no InherenceShop definition matches the asset name; the
            // notification is sent either way.
            InherenceDefinition inherenceShopDefinition = Facade.Definitions.Inherences.Entries.FirstOrDefault(definition => (Family.InherenceShop == definition.Family && definition.Assetname.Equals(shopAssetname)));
            // With no category name the shop opens on its overview; otherwise it opens on the
            // first category whose asset name matches, which may be null.
            if(null == categoryAssetname) {
                GetView().NotifyObservers(new UnityShopEventNotification {
                    Event = ViewEventAction.SelectOverview,
                    ShopDefinition = inherenceShopDefinition
                });
            } else {
                CategoryDefinition categoryDefinition = Facade.Definitions.Categories.Entries.FirstOrDefault(definition => definition.Assetname.Equals(categoryAssetname));
                GetView().NotifyObservers(new UnityShopEventNotification {
                    Event = ViewEventAction.SelectCategory,
                    ShopDefinition = inherenceShopDefinition,
                    ObjectParameters = new object[] { categoryDefinition }
                });
            }
        }

        internal void OnOpenPopupHelp() {
            // Same locking rule as OnOpenPopupWeb, released in OnHelpClosed. No Url is set, so the
            // web view decides what to show.
            Facade.WindowManager.A(this);
            GetView().NotifyObservers(new UnityWebViewOpenAddressNotification {
                Sender = this,
                ClosedEvent = OnHelpClosed
            });
        }

        /// <summary>
        /// Opens the Questbook to the given tab.
        /// </summary>
        /// <param name="assetName">The Inherence shop asset name which the questbook will activate as starting tab.</param>
        internal void OnOpenPopupQuestbook(string assetName) {
            GetView().NotifyObservers(new UnityOpenQuestBookNotification {
                AssetName = assetName
            });
        }

        internal void OnSave() {
            // The first save only shows the hint prompt; the save itself starts from the prompt's
            // OK callback, which also sets the setting so later saves go straight to the toast.
            if(!(bool)Facade.SettingManager.Get(Setting.GoogleCloudSaveHintDisplayed)) {
                UnityUISimpleViewComponent.Settings viewComponentSettings = new UnityUISimpleViewComponent.Settings();
                viewComponentSettings.I18NPlaceholders = new I18nPlaceholders {
                    { I18N.TutorialDialogFSTitleName, Facade.d().GetValue(I18N.FsTitle) },
                    { I18N.TutorialDialogFSQuestDescriptionName, Facade.d().GetValue(I18N.FsText) },
                    { I18N.TutorialDialogFSEnough, Facade.d().GetValue(I18N.FsEnough) }
                };
                viewComponentSettings.Buttons = new UnityUISimpleViewComponent.Button[] {
                    new UnityUISimpleViewComponent.Button {
                        Sprite = UnityPath.TutorialPositiveButtonImage
                    }
                };
                viewComponentSettings.Callback = OnGoogleCloudSaveHintOkButtonPressed;

                GetView().NotifyObservers(new UnityOpenPromptNotification(new UnityUISimpleViewComponent(Facade, UnityPath.TutorialPrompt, viewComponentSettings), null, null));
            } else {
                // showToast is an Android-only Etcetera call.
                EtceteraAndroid.showToast(Facade.d().GetValue(I18N.CloudSaveStartedHint), false);
                GetController().SendNotification(new ProgressSaveCloudNotification());
            }
        }

        internal void OnRewind() {
            // Fires an ApplyEvent on every tile object on the playfield; other root items are
            // skipped.
            ICollection<RootItem> items = GetProxy<PlayfieldProxy>().Playfield.EnumerateStock();
            foreach(RootItem item in items) {
                TileObjectItem tileObjectItem = item as TileObjectItem;
                if(null != tileObjectItem) {
                    GetController().SendNotification(new BehaviourFireEventRegisteredNotification {
                        BehaviourActor = tileObjectItem,
                        BehaviourTreeEvent = new ApplyEvent()
                    });
                }
            }
        }

        internal void OnOpenReset() {
            GetView().NotifyObservers(new UnityOpenPromptNotification(
                new UnityPromptSimpleViewComponent(this, Facade, UnityPath.ResetPrompt, UnityI18N.SettingsReset, null, OnResetPromptCallback),
                this, ViewEventAction.Close
            ));
        }

        /// <summary>
        /// Handles custom events of the view components.
        /// </summary>
        private void HandleCustomPromptEvent(object source, ViewEventArguments viewEventArguments) {
            // The collect-all event is handled here as a rewind; every other custom event is
            // passed on with no owner.
            if(string.Equals(viewEventArguments.Parameter, EventCollectAll)) {
                OnRewind();
            }
            else {
                GetView().NotifyObservers(new UnityDefaultCustomEventNotification {
                    Event = viewEventArguments.Action,
                    Parameter = viewEventArguments.Parameter,
                    Owner = null
                });
            }
        }

        /// <summary>
        /// Gets a flag whether the Achievement Popup has been shown.
        /// </summary>
        private bool IsAchievementDialogShown() {
            // A missing key reads as 0, meaning not shown yet.
            return 0 != PlayerPrefs.GetInt(KeyAchievementsHintDisplayed, 0);
        }

        /// <summary>
        /// Marks the achievements popup as shown.
        /// </summary>
        /// <remarks>Due to the Behaviors are processed per frame
        /// it can happen that 2 or more achievements have been
        /// marked as done and the AchievementPopupMediator will
        /// "collide" since it is handling multiple notifications though it
        /// should only react on 1 per time.
        /// So the popup will not be displayed again
        /// once it has been displayed once.</remarks>
        private void AchievementDialogShown() {
            PlayerPrefs.SetInt(KeyAchievementsHintDisplayed, 1);
        }

        /// <summary>
        /// Filters the achievements by <see cref="Family"/> and
        /// their event dispatching.
        /// </summary>
        /// <param name='questItem'>The active <see cref="QuestItem"/>
        /// which contains the given task definition <see cref="TaskDefinition"/>.</param>
        private bool IsAchievement(QuestItem questItem, TaskDefinition taskDefinition) {
            //Pre condition: the QuestAchievement exists, it's not the internal fallback quest
            //               and the active TaskDefinition contains Rewards.
            return null != questItem && Family.QuestAchievement == questItem.Definition.Family && !string.Equals(UnityQuest.ID.Fallback, questItem.Definition.Asset) && null != taskDefinition.Rewards && taskDefinition.Rewards.Any();
        }

        /// <summary>
        /// Updates the ViewComponents with updated Status of an achievement.
        /// </summary>
        private void OnAchievementUpdated(QuestItem questItem, TaskDefinition task) {
            foreach(UnityHudMainViewComponent viewComponent in viewComponents) {
                viewComponent.OnAchievementUpdated(questItem, task);
            }
        }

        private static bool IsHud(RepositoryItem repositoryItem) {
            return Family.RespositoryHud == repositoryItem.Definition.Family;
        }

        private void OnWebClosed() {
            Facade.WindowManager.a(this);
        }

        private void OnHelpClosed() {
            Facade.WindowManager.a(this);
        }

        private void OnGoogleCloudSaveHintOkButtonPressed(object source, ViewEventArguments viewEventArguments) {
            Facade.SettingManager.Set(Setting.GoogleCloudSaveHintDisplayed, true);
            EtceteraAndroid.showToast(Facade.d().GetValue(I18N.CloudSaveStartedHint), false);
            GetController().SendNotification(new ProgressSaveCloudNotification());
        }

        private void OnResetPromptCallback(object source, ViewEventArguments viewEventArguments) {
            if(viewEventArguments.Action == ViewEventAction.Apply) {
                // Views are disposed before shutdown is requested, so they get no notifications
                // during teardown.
                OnRemove();
                GetController().SendNotification(new UnityViewShutdownInvokeNotification());
            }
        }
    }
}
