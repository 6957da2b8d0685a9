/*
 * Base step for buying from the shop. It holds category ids and offered target ids and passes them
 * to TutorialConditionBase together with a fixed list of shop UI sections. HighlightShop picks its
 * branch from the first offered id. Specific targets are passed one by one. TargetDefinitionId.All
 * sends an OfferCreateListNotification per category, whose callback HighlightAvailableOffers
 * passes only offers in state OK or NoChargeBalance. HideShopHighlight calls
 * TutorialConditionBase.a() and switches the ShopHudButton state off. It runs from a() and from
 * the view-state handler when a building of the first offered definition starts Constructing. The
 * taxes step reuses CurrentOfferedDefinitionId and both helpers.
 */
using System ;
using System.Collections.Generic ;

using Common.Linq ;
using Common.Mvc ;

using Life ;
using Life.Controller ;
using Life.Model ;
using Life.Model.Data ;

namespace CastleLife . View . Tutorial
{
    internal class TutorialStepBuyFromMarket : TutorialStepBase
    {
        /// <summary>
        /// Category ids, each passed to TutorialConditionBase.A and, in the All case, used to look
        /// up offers.
        /// </summary>
        private readonly List < CategoryDefinitionId > categoryDefinitionIds = new List < CategoryDefinitionId >() ;

        /// <summary>
        /// Order matters: CurrentOfferedDefinitionId returns only the first entry.
        /// </summary>
        private readonly List < TargetDefinitionId > currentOfferedDefinitionIds =
            new List < TargetDefinitionId >() ;

        /// <summary>
        /// One category with any number of targets; callers must pass at least one target, because
        /// CurrentOfferedDefinitionId reads index 0.
        /// </summary>
        internal TutorialStepBuyFromMarket ( TutorialMediator mediator ,
                                             CategoryDefinitionId definitionId ,
                                             params TargetDefinitionId [ ] definitionIds )
            : base ( mediator )
        {
            currentOfferedDefinitionIds.AddRange ( definitionIds ) ;
            categoryDefinitionIds.Add ( definitionId ) ;
        }

        /// <summary>
        /// Any number of categories and targets; the target sequence must not be empty for the same
        /// reason.
        /// </summary>
        internal TutorialStepBuyFromMarket ( TutorialMediator mediator ,
                                             IEnumerable < CategoryDefinitionId > definitionIds ,
                                             IEnumerable < TargetDefinitionId > targetDefinitionIds )
            : base ( mediator )
        {
            currentOfferedDefinitionIds.AddRange ( targetDefinitionIds ) ;
            categoryDefinitionIds.AddRange ( definitionIds ) ;
        }

        /// <summary>
        /// One target with any number of categories; an empty category array only skips the
        /// category loops.
        /// </summary>
        internal TutorialStepBuyFromMarket ( TutorialMediator mediator ,
                                             TargetDefinitionId definitionId ,
                                             params CategoryDefinitionId [ ] categoryDefinitionIds )
            : base ( mediator )
        {
            currentOfferedDefinitionIds.Add ( definitionId ) ;
            this.categoryDefinitionIds.AddRange ( categoryDefinitionIds ) ;
        }

        /// <summary>
        /// Reads index 0, so every constructor path must have added at least one target id before
        /// A() or the view-state handler runs.
        /// </summary>
        protected TargetDefinitionId CurrentOfferedDefinitionId
        {
            get
            {
                return currentOfferedDefinitionIds [ 0 ] ;
            }
        }

        internal override void A ( )
        {
            HighlightShop ( ) ;
        }

        internal override void a ( )
        {
            HideShopHighlight ( ) ;
        }

        protected void HighlightShop ( )
        {
            foreach ( var categoryDefinitionId in categoryDefinitionIds )
            {
                ApplicationViewMonoBehaviour.TutorialConditionBase.A ( ( uint ) categoryDefinitionId ) ;
            }
            // Only the first id is compared to All. With targets [All, X], the All branch runs and
            // X is ignored. With [X, All], every id, All included, goes to
            // TutorialConditionBase.a.
            if ( CurrentOfferedDefinitionId != TargetDefinitionId.All )
            {
                foreach ( var targetDefinitionId in currentOfferedDefinitionIds )
                {
                    ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ( uint ) targetDefinitionId ) ;
                }
            }
            else if ( 0 < categoryDefinitionIds.Count )
            {
                // custom control the shop for all items
                foreach ( var categoryDefinitioId in categoryDefinitionIds )
                {
                    // Each category is looked up by its numeric id in the definitions held by
                    // gameItemCollectionProxy.
                    var categoryDefinition = gameItemCollectionProxy.Definitions.Categories.A ( ( uint ) categoryDefinitioId ) ;
                    
                    // The offers for the mediator's InherenceShopDefinition come back as key/value
                    // pairs; each pair's Value is appended, so one flat list is sent per category.
                    var offers = categoryDefinition.GetAllOffersRelatedToOwner ( ParentMediator.InherenceShopDefinition ) ;

                    var offerDefinitions = new List < OfferDefinition >() ;
                    foreach ( var offerDefinition in offers )
                    {
                        offerDefinitions.AddRange ( offerDefinition.Value ) ;
                    }

                    ( ( CustomMediator < TutorialMediator > ) ParentMediator ).GetController().SendNotification ( new OfferCreateListNotification
                                                                    {
                                                                            Definitions = offerDefinitions ,
                                                                            Callback = HighlightAvailableOffers
                                                                    } ) ;
                }
            }

            // Runs after either branch, even with an empty category list, so these five sections
            // are passed on every HighlightShop call.
            ApplicationViewMonoBehaviour.TutorialConditionBase.A ( new [ ]
                                                                       {
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.ShopHudButton ,
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.ShopPopupCategory ,
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.ShopPopupSubCategory ,
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.ShopPopupOffer ,
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.ShopPopupBuyButton
                                                                       } ) ;
            // Only ShopHudButton gets its UI state set; the other sections appear only in the
            // array above.
            SetTutorialConditionUIState ( true , ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopHudButton ) ;
        }

        internal void A ( PlayfieldTileObjectViewStateChangedNotification notification )
        {
            // Once construction of the first offered definition starts, the shop phase ends; other
            // definitions or states leave the highlight on.
            if ( ( ( EntityDefinitionBase ) notification.TileObjectItem.F ( ) ).X == ( uint ) CurrentOfferedDefinitionId
                 && notification.TileObjectItem.C ( ) == TileObjectViewState.Constructing )
            {
                HideShopHighlight ( ) ;
            }
        }

        protected void HideShopHighlight ( )
        {
            ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ) ;
            SetTutorialConditionUIState ( false , ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.ShopHudButton ) ;
        }

        /// <summary>
        /// Static callback that receives the offer items built for the notification. Items in any
        /// state other than OK or NoChargeBalance are skipped. For each remaining item, the X value
        /// reached through item.e().B() goes to TutorialConditionBase.a.
        /// </summary>
        private static void HighlightAvailableOffers ( ICollection < OfferItem > items )
        {
            foreach ( var item in items )
            {
                if ( item.B ( ) == OfferState.OK || item.B ( ) == OfferState.NoChargeBalance )
                {
                    ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ( ( EntityDefinitionBase ) item.e ( ).B ( ) ).X ) ;
                }
            }
        }
    }
}
