/*
 * Handles button presses in the prompt dialogue and turns them into shop, playfield focus and
 * close notifications. Each event is looked up by its sender to get the owner and arguments the
 * prompt was opened with, then dispatched by action. Category selection opens a named shop, a
 * take-me-there press picks a target from the parameter, and any other action is forwarded
 * unchanged. Most paths end by closing the prompt that sent the event; the only exception is an
 * Open action aimed at the market, which leaves it up. The resource target reuses the category
 * path by calling this method again with an event it builds.
 */
using System;
using System.Linq;
using static ApplicationViewMonoBehaviour;
using Common.Mvc;
using Life;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common;
using Life.Unity.Common.Mvc;
using Life.Unity.Controller;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;

namespace CastleLife.View
{
    /// <summary>
    /// Mediator for controlling prompt dialog.
    /// </summary>
    public sealed class UnityPromptMediator : UnityPromptMediatorBase
    {
        /// <summary>
        /// Creates an instance of this type.
        /// </summary>
        public UnityPromptMediator() : base(PackageProvider.DialoguePrompt)
        {
        }

        /// <summary>
        /// Handle view event.
        /// </summary>
        /// <param name="sender">An instance of component in view.</param>
        /// <param name="args">The view event arguments.</param>
        protected override void OnActivationChanged(object sender, ViewEventArguments args)
        {
            // Holds the owner and arguments the prompt was opened with; the close and forwarded
            // notifications below pass them on.
            var currentData = this.viewComponents[sender as UnityUIViewComponentBase];

            if (args.Action == ViewEventAction.SelectCategory)
            {
                // Takes the first shop inherence whose name equals the event parameter; when none
                // matches, the shop notification goes out with a null definition.
                InherenceDefinition shop =
                    this.Facade
                        .Definitions
                        .Inherences.Entries
                        .Where(e => e.Family == Family.InherenceShop && e.Name.Equals(args.Parameter))
                        .FirstOrDefault();

                // ObjectParameters wraps the single object parameter, such as the category
                // definition built in the resource case.
                GetView().NotifyObservers(
                    new UnityShopEventNotification
                    {
                        Event = args.Action,
                        ShopDefinition = shop,
                        ObjectParameters = new [] {args.ObjectParameter},
                    }
                );
            }
            else
            {
                if (args.Action == ViewEventAction.TakeMeThere)
                {
                    switch (args.Parameter)
                    {
                        case PackageProvider.TARGET_RESOURCE:
                        {
                            // Closes the prompt's owner first, then reopens the resource shop
                            // through the category path.
                            GetView().NotifyObservers(
                                new UnityDefaultCustomEventNotification
                                {
                                    Event = ViewEventAction.Close,
                                    ObjectParameters = currentData.Arguments,
                                    Owner = currentData.Owner,
                                }
                            );

                            // Null when no category has the resource category name; the recursive
                            // call still runs with that null.
                            CategoryDefinition categoryDefinition =
                                this.Facade
                                    .Definitions
                                    .Categories.Entries
                                    .Where(e => e.Name == PackageProvider.ShopResourceCategory)
                                    .FirstOrDefault();

                            // The recursive call also ends by closing the sender, so ClosePromptComponent runs
                            // twice for this component.
                            this.OnActivationChanged(sender,
                                new ViewEventArguments(ViewEventAction.SelectCategory, PackageProvider.ShopResource,
                                    categoryDefinition));

                            break;
                        }
                        case PackageProvider.TARGET_OFFERS:
                        {
                            // The array always has one element, which is null when no item has the
                            // offer shop name; that null is sent as is.
                            this.GetController()
                                .SendNotification(
                                    new PlayfieldChangeFocusListNotification
                                    {
                                        Change = PlayfieldChangeFocusListNotification.ChangeMode.Set,
                                        Items = new[] {
                                            this.Facade.ModelProxy
                                                .c()
                                                .Where(e => e.Definition.Name == PackageProvider.ShopOfferId)
                                                .FirstOrDefault()
                                        },
                                    }
                                );

                            // Owner becomes the shop definition only when it is an
                            // InherenceDefinition; otherwise ShopDefinition is null while Owner is
                            // still passed.
                            GetView().NotifyObservers(
                                new UnityShopEventNotification
                                {
                                    Event = ViewEventAction.Close,
                                    ShopDefinition = currentData.Owner as InherenceDefinition,
                                    ObjectParameters = currentData.Arguments,
                                    Owner = currentData.Owner,
                                }
                            );

                            break;
                        }
                        case PackageProvider.TARGET_MARKET:
                        {
                            IdleBuildingItem idleBuildingItem = this.Facade
                                .ModelProxy
                                .c()
                                .Where(e => e.Definition.Name == PackageProvider.ShopMarketId)
                                .FirstOrDefault();

                            // When no market item exists, nothing is sent but the prompt is still
                            // closed at the end, so on a playfield without that building the press
                            // only dismisses the prompt.
                            if (null != idleBuildingItem)
                            {
                                this.GetController()
                                    .SendNotification(
                                        new PlayfieldChangeFocusListNotification
                                        {
                                            Change = PlayfieldChangeFocusListNotification.ChangeMode.Set,
                                            Items = new[] {idleBuildingItem},
                                        }
                                    );

                                GetView().NotifyObservers(
                                    new UnityShopEventNotification
                                    {
                                        Event = ViewEventAction.Close,
                                        ShopDefinition = currentData.Owner as InherenceDefinition,
                                        ObjectParameters = currentData.Arguments,
                                        Owner = currentData.Owner,
                                    }
                                );
                            }

                            break;
                        }
                        case PackageProvider.TARGET_OFFER:
                        {
                            // This target needs an offer item as the object parameter; any other
                            // value ends with only the prompt closed.
                            OfferItem offerItem = args.ObjectParameter as OfferItem;

                            if (null == offerItem)
                            {
                                break;
                            }

                            // The first InherenceDefinition among offerItem.Definition.c() becomes
                            // the shop to open.
                            InherenceDefinition inherenceDefinition =
                                offerItem.Definition.c()
                                    .Where(e => e is InherenceDefinition)
                                    .FirstOrDefault() as InherenceDefinition;

                            if (null == inherenceDefinition)
                            {
                                break;
                            }

                            // The first entry of offerItem.Definition.e() becomes the category; if
                            // any of these three lookups gives null, the case stops and only the
                            // close below runs.
                            CategoryDefinition categoryDefinition =
                                offerItem.Definition.e().FirstOrDefault();

                            if (null == categoryDefinition)
                            {
                                break;
                            }

                            // Opens the shop at that category and passes, as the second object
                            // parameter, an array that holds only this offer's definition.
                            GetView().NotifyObservers(
                                new UnityShopEventNotification
                                {
                                    Event = ViewEventAction.SelectCategory,
                                    ShopDefinition = inherenceDefinition,
                                    ObjectParameters = new object[] {categoryDefinition, new[] {offerItem.Definition}},
                                }
                            );

                            break;
                        }
                        // Any other parameter, including an unrecognised one, focuses the watch
                        // shop item.
                        default:
                        {
                            // The focus list holds whatever this lookup returns, including null.
                            IdleBuildingItem idleBuildingItem = this.Facade
                                .ModelProxy
                                .c()
                                .Where(e => e.Definition.Name == PackageProvider.ShopWatchId)
                                .FirstOrDefault();

                            this.GetController()
                                .SendNotification(
                                    new PlayfieldChangeFocusListNotification
                                    {
                                        Change = PlayfieldChangeFocusListNotification.ChangeMode.Set,
                                        Items = new[] {idleBuildingItem},
                                    }
                                );

                            GetView().NotifyObservers(
                                new UnityShopEventNotification
                                {
                                    Event = ViewEventAction.Close,
                                    ShopDefinition = currentData.Owner as InherenceDefinition,
                                    ObjectParameters = currentData.Arguments,
                                    Owner = currentData.Owner,
                                }
                            );

                            break;
                        }
                    }
                }
                else
                {
                    // forward event
                    GetView().NotifyObservers(
                        new UnityDefaultCustomEventNotification
                        {
                            Event = args.Action,
                            Parameter = args.Parameter,
                            ObjectParameters = currentData.Arguments,
                            Owner = currentData.Owner,
                        }
                    );

                    // string.Compare here uses the current culture; a result of 0 against the
                    // market name returns before the close below, so the prompt stays open.
                    if (args.Action == ViewEventAction.Open)
                    {
                        // handle inplace transaction case
                        if (string.Compare(args.Parameter, PackageProvider.ShopMarket) == 0)
                        {
                            return;
                        }
                    }
                }
            }

            // Reached on every path except that market Open return, including the breaks taken
            // when a target lookup fails.
            this.ClosePromptComponent(sender as UnityUIViewComponentBase);
        }
    }
}
