/*
 * Shows one quest in a dialogue and, when the dialogue has a task offers part, an offer for each
 * of the quest's observed tasks. After the asset loads, the quest goes to the quest processor. An
 * offer creation request is then sent through the parent mediator's controller for each observed
 * task that has a quest task offer. Each reply adds a task and offer pair to a shared dictionary,
 * which is handed to the offers processor. Content loading follows, and the window is selected
 * only when that load completes.
 */
using System;
using Common.Mvc;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Controller.Module;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;
using Life;
using static ApplicationViewMonoBehaviour;
using Life.Controller;
using System.Collections.Generic;
using System.Linq;
using Life.Unity.Common;

namespace CastleLife.View
{
    /// <summary>
    /// View component.
    /// </summary>
    public sealed class UnityQuestItemViewComponent : UnityUIViewComponentBase
    {
        public readonly string Asset;
        private readonly IUnityModuleMediator parentMediator;
        private readonly QuestItem item;

        public UnityQuestItemViewComponent(IUnityModuleMediator mediatoerParent, QuestItem item,
            String asset) : base(mediatoerParent.Facade)
        {
            this.parentMediator = mediatoerParent;
            // The path is the dialogue root followed directly by the given name.
            this.Asset = PackageProvider.DialogueAssetRoot + asset;
            this.item = item;

            this.LoadAsset(this.Asset);
        }

        /// <summary>
        /// Load the view component.
        /// </summary>
        protected override void OnLoadComplete()
        {
            this.DisplayElement.SelectCompatibleManager(false);
            this.DisplayElement.SetActiveInSelf(true);

            var component = this.DisplayElement.GetComponentInWindowGameObject<IUnityQuestProcessor>() as IUnityQuestProcessor;

            component.UpdateItem(this.item);
            // Looked up with true and treated as optional: a dialogue without a task offers part
            // skips the whole offer setup.
            IUnityQuestTaskOffersProcessor componentOffers =
                this.DisplayElement.GetComponentInWindowGameObject<IUnityQuestTaskOffersProcessor>(true) as IUnityQuestTaskOffersProcessor;

            if (null != componentOffers)
            {
                Dictionary<TaskDefinition, OfferItem> taskOfferItems = new Dictionary<TaskDefinition, OfferItem>();

                // setup task offers display
                foreach (TaskDefinition taskDefinition in this.item.Definition.QuestObserveTasks)
                {
                    // Only the first offer of the quest task family is used; a task without one
                    // gets no dictionary entry.
                    OfferDefinition offerDefinition =
                        taskDefinition.GetOfferListByFamily(Family.OfferQuestTask).OfType<OfferDefinition>().FirstOrDefault();

                    // setup request - fetch offer item to retrieve resource definition
                    if (null != offerDefinition)
                    {
                        this.parentMediator.GetController()
                            .SendNotification(
                                new OfferCreateSingleNotification
                                {
                                    Definition = offerDefinition,
                                    Callback = (OfferItem offerItem) =>
                                    {
                                        // Each callback keeps its own iteration's taskDefinition,
                                        // since C# gives every foreach pass a new variable;
                                        // Dictionary.Add throws if the same task definition is
                                        // added twice.
                                        taskOfferItems.Add(taskDefinition, offerItem);
                                    },
                                }
                            );
                    }
                }

                // Receives whatever entries the callbacks have added by this point.
                componentOffers.UpdateInfo(taskOfferItems);
            }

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
        }
    }
}
