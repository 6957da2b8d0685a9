using System;
using System.Linq;
using System.Reflection;
using CastleLife.View;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.View;
using Xunit;
using static Game.Tests.JobTests;

namespace Game.Tests
{
    // The playfield's jobs from the start: the trigger sent as its sender sends it, the result read from the model.
    [Collection( "Engine" )]
    public class PlayfieldJobTests
    {
        static RepositoryItem Inventory( LifeHostBase host ) { return Player( host ).ItemManager.D().Single( r => r.Definition.Id == 9120 ); }
        static HarvestBuildingItem Sawmill( LifeHostBase host )
        {
            Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = Offer( host, 700 ), PlayfieldItem = Playfield( host ), PositionTileX = 14, PositionTileZ = 14 } );
            return (HarvestBuildingItem)TileObject( host, 310 );
        }
        static void Fire( LifeHostBase host, RootItem actor, IBehaviourTreeEvent e ) { Send( host, new BehaviourFireEventRegisteredNotification { BehaviourActor = actor, BehaviourTreeEvent = e } ); }
        static void Notify( LifeHostBase host, IViewNotification notification ) { host.Game.Mvc.GetView().NotifyObservers( notification ); Frames( 2 ); }
        static object Call( object owner, string method, params object[] args ) { return owner.GetType().GetMethod( method, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( owner, args ); }
        // A tap on a building (its ingame icon selected): its view tree opens the popup of its state, whose window loads.
        static UnityPopupTileObjectComponentBase Tap( LifeHostBase host, TileObjectItem item )
        {
            for ( var i = 0; i < 30 && !host.Game.Mvc.Proxy<UnityViewProxy>().RepresentationManager.HasDisplayObject( item ); i++ ) Frames( 1 );
            host.Game.Mvc.GetView().NotifyObservers( new UnityIngameIconSelectedNotification( null, item, null ) );
            Frames( 6 );
            return ( (System.Collections.IList)Field( Mediator<UnityPopupTileObjectMediator>( host ), "viewComponents" ) ).Cast<UnityPopupTileObjectComponentBase>().LastOrDefault( p => p.tileObjectItemComputed == item );
        }
        static OfferItem Listed( object popup, string list, uint offer ) { return ( (System.Collections.Generic.List<OfferItem>)Field( popup, list ) ).Single( o => o.Definition.Id == offer ); }
        // The edit tool's place button (UnityTileObjectEditMediator.Finish) on the item it edits.
        static void Place( LifeHostBase host, TileObjectItem item ) { Notify( host, new UnityTileObjectFireEventNotification { Item = item, BehaviourTreeEvent = new TileObjectPlaceEvent { PlayfieldItem = Playfield( host ), PositionTileX = 14, PositionTileZ = 14 } } ); }

        // The move tool switched from the patch (its EditEnterEvent) to a building of another kind (the edit notification
        // that StartEditItemAction sends): that building is the one dragged, and the patch has its own material back.
        [Fact]
        public void EditToolSwitchedToAnotherBuildingDragsThatOne()
        {
            GameStart.Run( host =>
            {
                Frames( 30 ); // the displays loaded
                var patch = TileObject( host, 302 );
                var building = TileObject( host, 5185 );
                var patchRenderer = ( (UnityEngine.Component)host.Game.Mvc.Proxy<UnityViewProxy>().RepresentationManager.GetDisplayObject( patch ) ).GetComponent<UnityEngine.Renderer>();
                var patchMaterial = patchRenderer.material;
                Notify( host, new UnityTileObjectEditEnableNotification() );
                Fire( host, patch, new EditEnterEvent() );
                Frames( 4 );
                JobTests.Notify( host, new UnityTileObjectEditSetItemNotification { Item = building, Options = new[] { ViewEventAction.Apply } }, 4 );
                var edit = Field( Mediator<UnityTileObjectEditMediator>( host ), "tileObjectsEditComponent" );
                Assert.Same( host.Game.Mvc.Proxy<UnityViewProxy>().RepresentationManager.GetDisplayObject( building ), Field( Field( edit, "dragData" ), "Representation" ) );
                Assert.Same( patchMaterial, patchRenderer.material );
            } );
        }

        // The HUD's inventory button (UnityHudMainMediator.OnOpenPopupInventory) opens the popup; the patch picked in it
        // (its "TileObjectItem" event) goes to the place mediator, whose edit tool's place puts it onto the playfield
        // with its behaviour. The patch is one on no playfield, put into the inventory as the mediator's start sweep does.
        [Fact]
        public void InventoryItemIsPlacedOnThePlayfield()
        {
            GameStart.Run( host =>
            {
                Send( host, new PlayerBookNotification { DefinitionId = 302, Amount = 1 } );
                var patch = Player( host ).ItemManager.G().Last( t => t.Definition.Id == 302 );
                Send( host, new PlayerSwitchRepositoryNotification { Item = patch, Target = Inventory( host ), Silent = true } );
                PressHud( host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent.OpenInventory );
                Call( Field( Mediator<UnityInventoryMediator>( host ), "viewComponent" ), "OnViewEvent", null, new ViewEventArguments( ViewEventAction.SelectItem, "TileObjectItem", patch ) );
                Frames( 2 );
                Place( host, patch );
                Assert.True( Playfield( host ).Contains( patch ) );
                Assert.False( Inventory( host ).Contains( patch ) );
                Assert.Equal( new[] { 14, 14 }, new[] { patch.PositionTileX, patch.PositionTileZ } );
                Fire( host, patch, new EditEnterEvent() );
                Assert.Equal( TileObjectActionState.Editing, patch.ActionState );
            } );
        }

        // The shop's Buy on a building (UIShopBehaviourBase's PlaceOfferStart and PlaceOfferSetItem actions): the offer
        // mediator's tree updates the offer and creates the sawmill's preview; once its representation has loaded (a
        // blank placeholder) the edit tool's place buys and places a sawmill.
        [Fact]
        public void ShopOfferIsPlacedThroughTheOfferMediator()
        {
            GameStart.Run( host =>
            {
                Frames( 30 ); // the market place quest's reward first, the edit tool's window loaded
                var coins = Amount( host, 12 );
                Notify( host, new UnityTileObjectPlaceOfferEnableNotification() );
                Notify( host, new UnityTileObjectPlaceOfferSetItemNotification { OfferItem = Offer( host, 700 ) } );
                Frames( 10 ); // the offer updated, then the preview created and its representation loaded
                var offers = Mediator<UnityTileObjectOfferMediator>( host );
                var preview = (TileObjectItem)Field( Field( offers, "viewComponent" ), "tileObjectItem" );
                Place( host, preview );
                Frames( 3 );
                var sawmill = TileObject( host, 310 );
                Assert.True( Playfield( host ).Contains( sawmill ) );
                Assert.Equal( new[] { 14, 14 }, new[] { sawmill.PositionTileX, sawmill.PositionTileZ } );
                Assert.Equal( coins - 50 + 100, Amount( host, 12 ) ); // the sawmill quest's reward
            } );
        }

        // The edit tool's request on a building of the start (RequestEditFocusedItemAction), then the edit tree's
        // move (TileObjectCompositeBaseView.UpdateItemAction).
        [Fact]
        public void EditMovesTheBuilding()
        {
            GameStart.Run( host =>
            {
                var patch = TileObject( host, 302 );
                Fire( host, patch, new EditEnterEvent() );
                Assert.Equal( TileObjectActionState.Editing, patch.ActionState );
                Send( host, new PlayfieldTileObjectPlaceNotification { TileObjectItem = patch, PlayfieldItem = Playfield( host ), PositionTileX = 5, PositionTileZ = 6, Rotation = 1 } );
                Assert.Equal( new[] { 5, 6, 1 }, new[] { patch.PositionTileX, patch.PositionTileZ, patch.Rotation } );
                Fire( host, patch, new EditExitEvent() );
                Assert.Equal( TileObjectActionState.Default, patch.ActionState );
            } );
        }

        // The popup's construct offer on a building (UnityPopupTileObjectMediator.OnRequestOfferConstructPlot): the
        // sawmill replaced by its upgrade on the same tile, paid.
        [Fact]
        public void UpgradeReplacesTheBuilding()
        {
            GameStart.Run( host =>
            {
                var sawmill = Sawmill( host );
                var (coins, level) = ( Amount( host, 12 ), sawmill.Level );
                Send( host, new PlayfieldTileObjectReplaceOfferNotification { OfferItem = Offer( host, 714 ), PlayfieldItem = Playfield( host ), ReplaceTileObjectItem = sawmill } );
                var upgrade = TileObject( host, 313 );
                Assert.True( Playfield( host ).Contains( upgrade ) );
                Assert.False( Playfield( host ).Contains( sawmill ) );
                Assert.Equal( new[] { 14, 14 }, new[] { upgrade.PositionTileX, upgrade.PositionTileZ } );
                Assert.Equal( level + 1, upgrade.Level );
                Assert.Contains( sawmill, upgrade.T() );
                Assert.Equal( coins - 50, Amount( host, 12 ) );
            } );
        }

        // A tap on a building under construction (the construction trees' popup id, Initializer's construction popup)
        // lists its paid boost (its OfferBoostProduce offer of a booster); its Boost charges the boost's price and
        // the booster's factor finishes the construction: the workbench and the decoration, then the sawmill. The
        // destruct offer's remove event (TileObjectCompositeBaseView.DestructItemAction) starts its demolition, a boost
        // ends it, and the destructed tree's request (RequestRemoveItemAction) takes it off the playfield.
        [Fact]
        public void BoostedBuildingIsDestructedAndRemoved()
        {
            GameStart.Run( host =>
            {
                Send( host, new PlayerBookNotification { DefinitionId = 13, Amount = 15 } );
                Send( host, new PlayerBookNotification { DefinitionId = 100, Amount = 1 } );
                foreach ( var (offer, definition, x) in new[] { (703u, 312u, 5), (701u, 301u, 25), (700u, 310u, 14) } )
                {
                    Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = Offer( host, offer ), PlayfieldItem = Playfield( host ), PositionTileX = x, PositionTileZ = 14 } );
                    var building = TileObject( host, definition );
                    Assert.Equal( TileObjectViewState.Constructing, building.ViewState() );
                    var (gold, popup) = ( Amount( host, 13 ), Tap( host, building ) );
                    Press( popup, new ViewEventArguments( ViewEventAction.Boost, string.Empty, Listed( popup, "BoostOfferItems", 716 ) ) );
                    Assert.Equal( gold - 5, Amount( host, 13 ) );
                    Assert.NotEqual( TileObjectViewState.Constructing, building.ViewState() );
                }
                var sawmill = TileObject( host, 310 );
                Assert.Equal( TileObjectViewState.Producing, sawmill.ViewState() ); // built, its first cycle started
                Fire( host, sawmill, new RemoveEvent() );
                Assert.Equal( TileObjectViewState.Destructing, sawmill.ViewState() );
                Fire( host, sawmill, new BoostEvent() );
                Assert.Equal( TileObjectViewState.Destructed, sawmill.ViewState() );
                Send( host, new PlayfieldTileObjectRemoveNotification { TileObjectItem = sawmill } );
                Assert.False( Playfield( host ).Contains( sawmill ) );
            } );
        }

        // A tap on the built patch opens its popup (Initializer's general popup) with its construct offer; beside the
        // Cash charge that the player is short of, the first offer of coins, none beside one the player can pay. Its
        // Apply plants wheat.
        [Fact]
        public void PatchPopupPlantsWheat()
        {
            GameStart.Run( host =>
            {
                var patch = TileObject( host, 302 );
                ServiceJobTests.Until( () => patch.ViewState() == TileObjectViewState.Idle ); // built (1 s)
                var coins = Amount( host, 12 );
                Player( host ).ItemManager.C().RemoveItem( (ResourceDefinition)Player( host ).ItemManager.Definitions.Roots[12], coins - 2 );
                var popup = Tap( host, patch );
                Assert.IsType<UnityPopupTileObjectGeneralViewComponent>( popup );
                Assert.Equal( 12u, ( (System.Collections.Generic.List<OfferItem>)Field( popup, "invoiceOfferItems" ) ).Single().Definition.Offered.Id );
                Press( popup, new ViewEventArguments( ViewEventAction.Close ) );
                Send( host, new PlayerBookNotification { DefinitionId = 12, Amount = coins - 2 } );
                popup = Tap( host, patch );
                Assert.Empty( (System.Collections.IEnumerable)Field( popup, "invoiceOfferItems" ) );
                Press( popup, new ViewEventArguments( ViewEventAction.Apply, string.Empty, Listed( popup, "offerItems", 712 ) ) );
                Assert.False( Playfield( host ).Contains( patch ) );
                Assert.Equal( new[] { 10, 10 }, new[] { TileObject( host, 311 ).PositionTileX, TileObject( host, 311 ).PositionTileZ } );
                Assert.Equal( coins - 5, Amount( host, 12 ) );
                Assert.True( host.Game.IsActive() );
            } );
        }

        // A tap on the idle workbench opens its crafting popup, which sets up with nothing logged; its Apply crafts a
        // plank for two trunks, a tap while it crafts opens the producing popup, whose Boost finishes it, and the
        // harvest tap books the plank.
        [Fact]
        public void CraftingPopupCraftsAndTheHarvestTapBooksThePlank()
        {
            RunTests.LogsNoError( () => GameStart.Run( host =>
            {
                Send( host, new PlayerBookNotification { DefinitionId = 100, Amount = 1 } );
                Send( host, new PlayerBookNotification { DefinitionId = 104, Amount = 2 } );
                Send( host, new PlayerBookNotification { DefinitionId = 13, Amount = 5 } );
                Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = Offer( host, 703 ), PlayfieldItem = Playfield( host ), PositionTileX = 14, PositionTileZ = 14 } );
                var workbench = (HarvestBuildingItem)TileObject( host, 312 );
                Fire( host, workbench, new BoostEvent() );
                var popup = Tap( host, workbench );
                Press( popup, new ViewEventArguments( ViewEventAction.Apply, string.Empty, Listed( popup, "produceOfferItems", 711 ) ) );
                Assert.Equal( TileObjectViewState.Producing, workbench.ViewState() );
                Assert.Equal( 0, Amount( host, 104 ) );
                popup = Tap( host, workbench );
                Assert.IsType<UnityPopupTileObjectProducingViewComponent>( popup );
                Press( popup, new ViewEventArguments( ViewEventAction.Boost, string.Empty, Listed( popup, "BoostOfferItems", 716 ) ) );
                Tap( host, workbench );
                Assert.Equal( 1, Amount( host, 105 ) );
                Assert.Equal( TileObjectViewState.Idle, workbench.ViewState() );
            } ) );
        }

        // The popup's produce offer (UnityPopupTileObjectMediator.OnRequestOfferProduce) restarts the built sawmill's
        // production for its 60 seconds.
        [Fact]
        public void ProduceOfferStartsTheProduction()
        {
            GameStart.Run( host =>
            {
                var sawmill = Sawmill( host );
                Fire( host, sawmill, new BoostEvent() );
                var offer = Offer( host, 710 );
                Send( host, new PlayfieldHarvestBuildingExecuteProduceOfferNotification { OfferItem = offer, ParentHarvestBuildingItem = sawmill, OfferHarvestBuildingItem = sawmill.A( offer.Definition ) } );
                Assert.Equal( OfferState.Booked, offer.OfferState );
                Assert.Equal( TileObjectViewState.Producing, sawmill.ViewState() );
                Assert.Equal( TimeSpan.FromSeconds( 60 ).Ticks, sawmill.D() - sawmill.E() );
            } );
        }

        // The built sawmill produces on its own; a boost ends the cycle, the harvest tap (the popup's apply) books its
        // wood.
        [Fact]
        public void HarvestBooksTheProduction()
        {
            GameStart.Run( host =>
            {
                var sawmill = Sawmill( host );
                Fire( host, sawmill, new BoostEvent() );
                Fire( host, sawmill, new BoostEvent() );
                Assert.Equal( TileObjectViewState.Producing, sawmill.ViewState() );
                Fire( host, sawmill, new BoostEvent() );
                Fire( host, sawmill, new ApplyEvent() );
                Assert.Equal( 1u, sawmill.K() );
                Assert.Equal( 5, Amount( host, 104 ) );
            } );
        }

        // A HUD window's collect-all event (UnityHudMainMediator's custom event handler): every building on the
        // playfield gets its apply, so the ready sawmill's wood is booked.
        [Fact]
        public void HudCollectAllEventHarvestsTheBuildings()
        {
            GameStart.Run( host =>
            {
                var sawmill = Sawmill( host );
                for ( var i = 0; i < 3; i++ ) Fire( host, sawmill, new BoostEvent() );
                var hud = ( (System.Collections.IEnumerable)Field( Mediator( host, "UnityHudMainMediator" ), "viewComponents" ) ).Cast<object>().Single();
                ( (UnityWindowElement)Field( hud, "<DisplayElement>k__BackingField" ) ).Content.RaiseEvent( new ViewEventArguments( ViewEventAction.Apply, "CollectAll" ) );
                Frames( 2 );
                Assert.Equal( 5, Amount( host, 104 ) );
            } );
        }

        // The crafting popup's offer (UnityPopupTileObjectMediator.OnRequestOfferProduce) on a built workbench: two
        // wood trunks paid, the workbench crafting.
        [Fact]
        public void CraftingOfferPaysAndStartsTheWorkbench()
        {
            GameStart.Run( host =>
            {
                Send( host, new PlayerBookNotification { DefinitionId = 100, Amount = 1 } );
                Send( host, new PlayerBookNotification { DefinitionId = 104, Amount = 3 } );
                Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = Offer( host, 703 ), PlayfieldItem = Playfield( host ), PositionTileX = 14, PositionTileZ = 14 } );
                var workbench = (HarvestBuildingItem)TileObject( host, 312 );
                Fire( host, workbench, new BoostEvent() );
                Assert.Equal( TileObjectViewState.Idle, workbench.ViewState() );
                var (offer, wood) = ( Offer( host, 711 ), Amount( host, 104 ) );
                Send( host, new PlayfieldHarvestBuildingExecuteProduceOfferNotification { OfferItem = offer, ParentHarvestBuildingItem = workbench, OfferHarvestBuildingItem = workbench.A( offer.Definition ) } );
                Assert.Equal( TileObjectViewState.Producing, workbench.ViewState() );
                Assert.Equal( wood - 2, Amount( host, 104 ) );
            } );
        }

        // What placing and producing refuse: a tile taken by another building, a produce offer of another
        // building, a craft the player can't pay (nothing charged, nothing started).
        [Fact]
        public void OccupiedTileForeignOfferAndMissingChargesAreRefused()
        {
            GameStart.Run( host =>
            {
                var patch = TileObject( host, 302 );
                Assert.Throws<PlayfieldModuleException>( () => Send( host, new PlayfieldTileObjectPlaceNotification { TileObjectItem = patch, PlayfieldItem = Playfield( host ), PositionTileX = 20, PositionTileZ = 20 } ) );
                Assert.Equal( new[] { 10, 10 }, new[] { patch.PositionTileX, patch.PositionTileZ } );
                var sawmill = Sawmill( host );
                Fire( host, sawmill, new BoostEvent() );
                var wheat = Offer( host, 713 );
                Assert.Throws<PlayfieldModuleException>( () => Send( host, new PlayfieldHarvestBuildingExecuteProduceOfferNotification { OfferItem = wheat, ParentHarvestBuildingItem = sawmill } ) );
                Send( host, new PlayerBookNotification { DefinitionId = 100, Amount = 1 } );
                Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = Offer( host, 703 ), PlayfieldItem = Playfield( host ), PositionTileX = 5, PositionTileZ = 5 } );
                var workbench = (HarvestBuildingItem)TileObject( host, 312 );
                Fire( host, workbench, new BoostEvent() );
                var craft = Offer( host, 711 );
                Send( host, new PlayfieldHarvestBuildingExecuteProduceOfferNotification { OfferItem = craft, ParentHarvestBuildingItem = workbench, OfferHarvestBuildingItem = workbench.A( craft.Definition ) } );
                Assert.NotEqual( OfferState.Booked, craft.OfferState );
                Assert.Equal( TileObjectViewState.Idle, workbench.ViewState() );
            } );
        }

        class Levels : ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase { }
        class LevelTab : ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase { }

        // The level tabs refreshed for the two-level sawmill, then for the one-level workbench: one tab still shows.
        [Fact]
        public void LevelTabsBeyondTheLevelCountAreHidden()
        {
            GameStart.Run( host =>
            {
                var sawmill = Sawmill( host );
                Send( host, new PlayerBookNotification { DefinitionId = 100, Amount = 1 } );
                Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = Offer( host, 703 ), PlayfieldItem = Playfield( host ), PositionTileX = 5, PositionTileZ = 5 } );
                var tab = new UnityEngine.GameObject( "tab" ).AddComponent<LevelTab>();
                tab.LockedItem = new UnityEngine.GameObject( "locked" );
                tab.UnselectedItem = new UnityEngine.GameObject( "unselected" );
                tab.SelectedItem = new UnityEngine.GameObject( "selected" );
                var levels = new UnityEngine.GameObject( "levels" ).AddComponent<Levels>();
                levels.ItemPrefab = tab;
                levels.ItemsGrid = new UnityEngine.GameObject( "grid" ).AddComponent<UIRepositionGrid>();
                levels.SetSelectedObjectModels( new object[0] );
                foreach ( var building in new[] { sawmill, (HarvestBuildingItem)TileObject( host, 312 ) } )
                {
                    levels.SetTileObjectItemModels( new TileObjectItem[] { building } );
                    typeof( ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase ).GetMethod( "RefreshGrids", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( levels, null );
                }
                Assert.Equal( 1, levels.ItemsGrid.transform.Cast<UnityEngine.Transform>().Count( t => t.gameObject.activeSelf ) );
            } );
        }

        // The shop's offer preview released (the tree's Unload: SetTileObjectItem(null, true)) while its art is still
        // loading: no exception at the release, and the load that ends afterwards is dropped (no error logged, no
        // display registered for the released item).
        [Fact]
        public void OfferPreviewReleasedWhileItsArtLoads()
        {
            RunTests.LogsNoError( () => GameStart.Run( host =>
            {
                Frames( 30 );
                Notify( host, new UnityTileObjectPlaceOfferEnableNotification() );
                Notify( host, new UnityTileObjectPlaceOfferSetItemNotification { OfferItem = Offer( host, 700 ) } );
                Frames( 10 ); // the preview created and its representation loaded
                var view = (UnityTileObjectOfferViewComponent)Field( Mediator<UnityTileObjectOfferMediator>( host ), "viewComponent" );
                var preview = (TileObjectItem)Field( view, "tileObjectItem" );
                Notify( host, new UnityTileObjectPlaceOfferDisableNotification() ); // the preview released with its display
                foreach ( var cache in new[] { "descriptionsCache", "gameObjectsCache" } )
                    ( (System.Collections.IDictionary)typeof( UnityTileObjectRepresentationFactory ).GetField( cache, BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null ) ).Clear();
                view.SetTileObjectItem( preview, true ); // its art loads again, over the next frames
                view.SetTileObjectItem( null, true );    // released before it has loaded
                Frames( 20 );
                Assert.Null( Field( view, "tileObjectItem" ) );
                Assert.False( host.Game.Mvc.Proxy<UnityViewProxy>().RepresentationManager.HasDisplayObject( preview ) );
                Assert.True( host.Game.IsActive() );
            } ) );
        }

        class IdleCrafting : ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase { }
        class MonsterProduction : ApplicationViewMonoBehaviour.DialogueTileObjectProductionMonsterBase { }
        class Container : LifeViewMonoBehaviour.DialogueBase { }
        class Button : LifeViewMonoBehaviour.ButtonCustomEventBase { }

        // The sawmill's crafting dialogue updated with its locked next level picked (a level tab's SelectItem, which
        // UnityPopupTileObjectIdleCraftingViewComponent.OnItemSelected hands on): no produce offer is that level's, so
        // the apply button gets none and the produce container is hidden.
        [Fact]
        public void CraftingDialogueWithItsLockedLevelPickedShowsNoProduceOffer()
        {
            GameStart.Run( host =>
            {
                var sawmill = Sawmill( host );
                var dialogue = new UnityEngine.GameObject( "dialogue" ).AddComponent<IdleCrafting>();
                var apply = new UnityEngine.GameObject( "apply" ).AddComponent<Button>();
                apply.OnClickEvent = ViewEventAction.Apply;
                apply.transform.parent = dialogue.transform;
                var produce = new UnityEngine.GameObject( "produce" ).AddComponent<Container>();
                dialogue.ProduceOfferItemsContainers = new LifeViewMonoBehaviour.DialogueBase[] { produce };
                dialogue.UpgradeOfferItemsContainers = new LifeViewMonoBehaviour.DialogueBase[0];
                dialogue.BuildingLevelsContainers = new ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase[0];
                dialogue.Init( host.Game.Mvc.Proxy<UnityViewProxy>() );
                dialogue.SetTileObjectItemModels( new TileObjectItem[] { sawmill } );
                dialogue.SetUpgradeOfferItemsModel( new OfferItem[0] );
                dialogue.SetProduceOfferItemsModel( new[] { Offer( host, 710 ) } );
                dialogue.SetCustomOfferItemModels( new OfferItem[0] );
                dialogue.SetSelectedObjectModels( new object[] { Player( host ).ItemManager.Definitions.Roots[313] } );
                dialogue.b();                                        // NullReferenceException without the mend
                Assert.Null( apply.ObjectParameter );
                Assert.False( produce.gameObject.activeSelf );
            } );
        }

        // The monster production dialogue loaded before any custom (upgrade) offers were set: it loads as one with no
        // upgrade offers, its task cost container hidden.
        [Fact]
        public void MonsterProductionDialogueLoadedBeforeItsCustomOffers()
        {
            GameStart.Run( host =>
            {
                var dialogue = new UnityEngine.GameObject( "dialogue" ).AddComponent<MonsterProduction>();
                var taskCost = new UnityEngine.GameObject( "taskCost" ).AddComponent<Container>();
                dialogue.UpgradeOfferItemsContainers = new LifeViewMonoBehaviour.DialogueBase[] { taskCost };
                dialogue.Load( host.Game.Mvc.Proxy<UnityViewProxy>() );  // NullReferenceException without the mend
                Assert.False( taskCost.gameObject.activeSelf );
            } );
        }
    }
}
