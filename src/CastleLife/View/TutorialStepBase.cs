/*
 * Base class for tutorial steps. Each step is built on a TutorialMediator, and every helper here
 * reaches proxies, the view and the facade through it. The helpers mark game items by sending
 * tutorial icon set or remove notifications to the view. They also toggle tutorial condition UI
 * sections found under the window collection. When marking items that are all outside the middle
 * of the viewport, a camera focus notification is sent for the first of them. The nested enums
 * hold named definition ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Math;
using Common.Utility;
using Life.Unity.Application;
using UnityEngine;

namespace CastleLife.View {
    internal abstract class TutorialStepBase {
        protected readonly TutorialMediator ParentMediator;

        /// <summary>
        /// Every helper below goes through this mediator, so a null mediator makes the first helper
        /// call throw.
        /// </summary>
        internal TutorialStepBase(TutorialMediator parentMediator)
        {
            this.ParentMediator = parentMediator;
        }

        /// <summary>
        /// Resolves the PlayerProxy anew on each read and returns the ItemManager that its A()
        /// yields; B() returns this same value.
        /// </summary>
        protected Life.Model.ItemManager gameItemCollectionProxy {
            get {
                return ParentMediator.GetProxy<Life.Model.PlayerProxy>().A();
            }
        }

        /// <summary>
        /// Does nothing by default; a step overrides it to react to a tile object item id.
        /// </summary>
        internal virtual void A(uint tileObjectItemId) {
        }

        protected Life.Model.ItemManager B() { return gameItemCollectionProxy; }

        /// <summary>
        /// These A overloads pass their arguments unchanged to AddMarkerIcon and
        /// SetTutorialConditionUIState.
        /// </summary>
        protected void A(bool state, params Life.Model.TileObjectItem[] rootItems) { AddMarkerIcon(state, rootItems); }

        protected void A(bool state, Life.Model.RootItem item, string iconId, Vector3F offset) { AddMarkerIcon(state, item, iconId, offset); }

        protected void A(bool state, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection section) { SetTutorialConditionUIState(state, section); }

        protected void AddMarkerIcon(bool state, params Life.Model.TileObjectItem[] rootItems) {
            // A null array is ignored. An empty one marks nothing and moves no camera, because Any
            // is false and FirstOrDefault then gives null.
            if ((null == rootItems)) {
                return;
            }
            // Icon offset of -0.5 * 4 = -2 on Y, the same for every item.
            Vector3F Offset = new Vector3F(0f, (-0.5f * 4f), 0f);
            // Every given item is marked or unmarked; the steps pick the items they pass.
            IEnumerable<Life.Model.TileObjectItem> itemEnumerable = rootItems;

            foreach (Life.Model.TileObjectItem item in itemEnumerable) {
                AddMarkerIcon(state, item, Life.Model.TutorialData.TutorialMarkerIconSet, Offset);
            }
            // The camera only moves when marking and when no item is in view. Items with no
            // display object count as visible, so one of them is enough to keep the camera still.
            if (state && !itemEnumerable.Any(item => IsCurrentlyVisible(item))) {
                // No item is visible at this point, so this picks the first item of the array.
                Life.Model.TileObjectItem anotherItem = itemEnumerable.FirstOrDefault(item => !IsCurrentlyVisible(item));
                if (null != anotherItem) {
                    OpenCameraPositionOn(anotherItem);
                }
            }
        }

        protected void AddMarkerIcon(bool state, Life.Model.RootItem TileObjectComponent, string IconId, Vector3F Offset) {
            // Setting sends the tutorial icon asset with icon id and offset. Removal identifies
            // the icon by item and icon id only, so the offset plays no part there.
            if (state) {
                ParentMediator.GetView().NotifyObservers(new Life.Unity.View.UnityIngameIconSetNotification() {
                    Item = TileObjectComponent,
                    Asset = UnityPath.TutorialIngameIcon,
                    IconId = IconId,
                    Offset = Offset
                });
            }
            else {
                ParentMediator.GetView().NotifyObservers(new Life.Unity.View.UnityIngameIconRemoveNotification() {
                    Item = TileObjectComponent,
                    IconId = IconId
                });
            }
        }

        protected void SetTutorialConditionUIState(bool state, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection section) {
            Life.Unity.Model.UnityWindowManager WindowRepositoryItemGroup = ParentMediator.GetProxy<Life.Unity.Model.UnityViewProxy>().WindowManager;
            // Visits each TutorialConditionBase under the window collection's game object and
            // calls A(state) only on those whose Section equals the given one. A section matching
            // none changes nothing.
            Life.Unity.Utility.UnityGameObjectHelper.Call<ApplicationViewMonoBehaviour.TutorialConditionBase>(WindowRepositoryItemGroup.A().Collection.gameObject, tutorialConditionBase => {
                if(tutorialConditionBase.Section == section) {
                    tutorialConditionBase.A(state);
                }
            }, true);
        }

        protected void OpenCameraPositionOn(Life.Model.RootItem rootItem) {
            // An item with no display object is skipped, and no notification is sent.
            if(ParentMediator.Facade.RepresentationManager.HasDisplayObject(rootItem)) {
                Life.Unity.Model.IDisplayObject displayObject = ParentMediator.Facade.RepresentationManager.GetDisplayObject(rootItem);
                Life.Unity.Model.UnityCamera camera = ParentMediator.Facade.GetCamera();
                Vector3 cameraPosition = camera.Position;

                // Calculate the object's position on the screen.
                Common.Math.IsometricTransformation Transform = Life.Unity.Application.UnityConfig.IsometricTransform;
                // Aims at a point 0.85 of the object's height above its position, the same point
                // IsCurrentlyVisible tests.
                Vector3F Offset = displayObject.Position + new Vector3F(0, displayObject.Size.Y * 0.85f, 0);
                Vector3 positionOnScreen = Life.Unity.Utility.UnityConversionHelper.CommonToUnity(Transform.Transform(Offset));
                // Gives the point the camera's depth before it is turned into viewport
                // coordinates.
                positionOnScreen.z = cameraPosition.z;

                Vector3 screenCoordinateFromCenter = camera.ScreenToViewport(positionOnScreen);

                float magnitude = screenCoordinateFromCenter.magnitude;
                // Returns without a notification when the viewport point lies within 0.00001 of
                // the viewport origin (0, 0).
                if (0.00001f > magnitude) {
                    return;
                }

                // Points from the object's viewport position toward the centre (0.5, 0.5).
                Vector3 screenCoordinateFromCenterDirection = new Vector3(0.5f, 0.5f, 0f) - screenCoordinateFromCenter;

                // A point 0.225 viewport units from the centre on the side away from the object.
                // For an object at (0.9, 0.5), the direction (-0.4, 0, 0) normalises to (-1, 0,
                // 0), giving (0.275, 0.5, 0).
                Vector3 scaledDirection = (new Vector3(0.5f, 0.5f, 0f) + screenCoordinateFromCenterDirection.normalized * 0.225f);

                Vector3 changedUIPositionFactored = camera.ViewportToWorldPoint(scaledDirection);
                changedUIPositionFactored.z = cameraPosition.z;
                // World-space shift from the camera to that point; both share the camera's depth,
                // so only X and Y differ.
                Vector3 ScreenChange = changedUIPositionFactored - cameraPosition;

                // A rootItem that is not a TileObjectItem is sent as null. The offset adds back
                // the height lift in common coordinates, and the move lasts 0.75.
                ParentMediator.GetView().NotifyObservers(new Life.Unity.View.UnityCameraFocusTileObjectNotification() {
                    TileObjectItem = rootItem as Life.Model.TileObjectItem,
                    Offset = Life.Unity.Utility.UnityConversionHelper.UnityToCommon(ScreenChange) + Transform.Transform(new Vector3F(0f, displayObject.Size.Y * 0.85f, 0f)),
                    Duration = 0.75f
                });
            }
        }

        protected bool IsCurrentlyVisible(Life.Model.RootItem rootItem) {
            if(ParentMediator.Facade.RepresentationManager.HasDisplayObject(rootItem)) {
                Life.Unity.Model.IDisplayObject displayObject = ParentMediator.Facade.RepresentationManager.GetDisplayObject(rootItem);
                Common.Math.IsometricTransformation Transform = Life.Unity.Application.UnityConfig.IsometricTransform;
                Vector3F Offset = displayObject.Position + new Vector3F(0, displayObject.Size.Y * 0.85f, 0);
                Vector3 positionOnScreen = Life.Unity.Utility.UnityConversionHelper.CommonToUnity(Transform.Transform(Offset));
                Vector3 screenCoordinateFromCenter = ParentMediator.Facade.GetCamera().ScreenToViewport(positionOnScreen);
                // Visible means the raised point lies within 0.2 to 0.8 inclusive on both viewport
                // X and Y; for example, x = 0.85 gives false.
                return !((0.2f > screenCoordinateFromCenter.x || 0.8f < screenCoordinateFromCenter.x) || (0.2f > screenCoordinateFromCenter.y || 0.8f < screenCoordinateFromCenter.y));
            }
            // With no display object, the item is reported as visible.
            return true;
        }

        internal abstract void A();

        internal abstract void a();

        internal enum QuestDefinitionId : uint {
            None = 0,
            TutorialMarketPlace = 6653,
        }

        /// <summary>
        /// Backed by long so that All can be -1 next to None = 0.
        /// </summary>
        internal enum TargetDefinitionId : long {
            All = -1,
            None = 0,
            Cabin = 178,
            CabinLevel2 = 1609,
            ClayPit = 1569,
            OrkShop = 5185,
            ArtifactCertificateNo05 = 3444,
            Income01Story = 4473,
            Path = 1575,
            Shroom01 = 26,
            Hedge = 3735,
            Fence = 21,
            KeepOffSign = 118,
            DragonSkeletonPremium = 114,
            Flowers01 = 5296,
            CastleTutorial02 = 4121,
            SwampCottage = 3840,
            SwampCottageLevel2 = 5349,
            WizardTower = 3845,
            WizardTowerLevel2 = 5314,
            GoblinMainBuildingBuildingSite01 = 195,
            GoblinMainBuildingBuildingSite02 = 5513,
            GoblinMainBuildingLevel1 = 5425,
            Farm = 5767,
            FarmLevel2 = 5768,
            MarketPlace = 5185,
            BoxTrasure01 = 4769,
            BoxTrasure02 = 4771,
            BoxTrasure03 = 4773,
            BoxTrasure04 = 4774,
            BoxTrasure05 = 4775,
            BoxTrasure06 = 4776,
            BoxTrasure07 = 4781,
            BoxTrasure08 = 4796,
            BoxTrasure09 = 4797,
            BoxTrasure10 = 4799,
            BoxTrasure11 = 4803,
            Cistern = 5832,
            CisternLevel2 = 5814,
            ACabinStory = 4434,
            Bakery01 = 5506,
        }

        internal enum CategoryDefinitionId : uint {
            Production = 7261,
            ProductionMaterials = 109,
            ProductionProducts = 7260,
            Industrial = 103,
            Decoration = 105,
            Crafting = 5505,
        }
    }
}
