/*
 * Guides the player through the move tool by marking at most maxHighlightTileObjects harvest
 * buildings at a time, with highlightItems as the shared state. HighlightNextItems fills the list
 * with Idle, Producing, WaitForHarvest or WaitForRepair buildings that are not in it yet. The
 * view-state handler drops entries that leave those states and refills. The view-event handler
 * passes true or false for all tracked items, depending on which event name arrives. Newly added
 * items get ParentMediator.MoveToolActive as their marker flag. a() switches the button off,
 * unmarks and empties the list, and calls TutorialConditionBase.a().
 */
using System.Collections.Generic ;

using Common.Linq ;

using Life.Model ;
using Life.Unity.Common.Mvc ;
using Life.Unity.Model ;

namespace CastleLife . View . Tutorial
{
    internal sealed class TutorialStepMoveTool : TutorialStepBase
    {
        private readonly List < TileObjectItem > highlightItems = new List < TileObjectItem >() ;
        /// <summary>
        /// With the value 1, only one building is tracked; once the list is full,
        /// HighlightNextItems returns at once.
        /// </summary>
        private readonly int maxHighlightTileObjects = 1 ;

        internal TutorialStepMoveTool ( TutorialMediator mediator )
            : base ( mediator )
        {
        }

        internal override void A ( )
        {
            SetTutorialConditionUIState ( true , ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.MoveToolHudButton ) ;
            HighlightNextItems ( ) ;
            ApplicationViewMonoBehaviour.TutorialConditionBase.A ( new [ ]
                                                                       {
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.MoveToolHudButton
                                                                       } ) ;
        }

        internal override void a ( )
        {
            SetTutorialConditionUIState ( false , ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.MoveToolHudButton ) ;
            ClearHighlights ( ) ;
            ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ) ;
        }

        internal void A ( PlayfieldTileObjectViewStateChangedNotification notification )
        {
            // A tracked building is replaced only when it has left the highlightable states. An
            // untracked building that became highlightable tries to fill a free slot, which does
            // nothing when the list is full.
            if ( highlightItems.Contains ( notification.TileObjectItem ) )
            {
                if ( ! IsHighlightable ( notification.TileObjectItem ) )
                {
                    RemoveHighlight ( notification.TileObjectItem ) ;
                    HighlightNextItems ( ) ;
                }
            }
            else if ( IsHighlightable ( notification.TileObjectItem ) )
            {
                HighlightNextItems ( ) ;
            }
        }

        internal void A ( ViewEventAction viewEventAction , string eventName , object [ ] token , object customData )
        {
            // Two event names are compared; the first passes true to SetHighlights, the second
            // false, and any other name is ignored.
            if ( eventName == za.bhw.ii ( ) )
            {
                SetHighlights ( true ) ;
            }
            else if ( eventName == za.bhw.iJ ( ) )
            {
                SetHighlights ( false ) ;
            }
        }

        private void HighlightNextItems ( )
        {
            if ( highlightItems.Count == maxHighlightTileObjects )
            {
                return ;
            }

            // ToList evaluates the filter before the loop adds to highlightItems, so
            // IsHighlightCandidate sees the list as it was before this call.
            var budlings = Enumerable.ToList < HarvestBuildingItem > (
                    Enumerable.Where < HarvestBuildingItem > (
                            ( ( ViewProxy ) ( ( UnityMediator < TutorialMediator > ) ParentMediator ).Facade ).D ( ).k ( ) ,
                            IsHighlightCandidate ) ) ;

            foreach ( var unseenBudlingItem in budlings )
            {
                highlightItems.Add ( unseenBudlingItem ) ;
                // Items added while MoveToolActive is false get false here; SetHighlights passes
                // true for them later on the matching view event.
                AddMarkerIcon ( ParentMediator.MoveToolActive , unseenBudlingItem ) ;
                if ( maxHighlightTileObjects == highlightItems.Count )
                {
                    break ;
                }
            }
        }

        private void SetHighlights ( bool enable )
        {
            foreach ( var item in highlightItems )
            {
                AddMarkerIcon ( enable , item ) ;
            }
        }

        private void RemoveHighlight ( TileObjectItem item )
        {
            AddMarkerIcon ( false , item ) ;
            // The marker flag is cleared before removal, so SetHighlights no longer reaches this
            // item.
            highlightItems.Remove ( item ) ;
        }

        private void ClearHighlights ( )
        {
            // Order matters: the items must still be in the list for SetHighlights to pass false
            // for each one.
            SetHighlights ( false ) ;
            highlightItems.Clear ( ) ;
        }

        private bool IsHighlightable ( TileObjectItem notificationTileObjectItem )
        {
            return notificationTileObjectItem.C ( ) == TileObjectViewState.Idle
                   || notificationTileObjectItem.C ( ) == TileObjectViewState.Producing
                   || notificationTileObjectItem.C ( ) == TileObjectViewState.WaitForHarvestFull
                   || notificationTileObjectItem.C ( ) == TileObjectViewState.WaitForHarvestHalf
                   || notificationTileObjectItem.C ( ) == TileObjectViewState.WaitForRepair ;
        }

        /// <summary>
        /// Already tracked items are excluded, so one building never fills two slots.
        /// </summary>
        private bool IsHighlightCandidate ( HarvestBuildingItem creation )
        {
            return ! highlightItems.Contains ( creation ) && IsHighlightable ( creation ) ;
        }
    }
}
