using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CastleLife.View;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // One test a job: the game started by its start class under the stand-in loop, the job's trigger sent
    // as its sender sends it, the result read from the model.
    [Collection( "Engine" )]
    public class JobTests
    {
        internal static PlayerProxy Player( LifeHostBase host ) { return host.Game.Mvc.Proxy<PlayerProxy>(); }
        internal static long Amount( LifeHostBase host, uint definitionId ) { return Player( host ).ItemManager.C().GetItemAmount( definitionId ); }
        internal static void Send( LifeHostBase host, IControllerNotification notification ) { host.Game.Mvc.GetController().SendNotification( notification ); }
        internal static void Frames( int count ) { for ( var i = 0; i < count; i++ ) PlayerLoop.Step(); }
        internal static void Notify( LifeHostBase host, IViewNotification notification, int frames = 2 ) { host.Game.Mvc.GetView().NotifyObservers( notification ); Frames( frames ); }
        internal static PlayfieldItem Playfield( LifeHostBase host ) { return Player( host ).ItemManager.g().UniqueItem; }
        internal static TileObjectItem TileObject( LifeHostBase host, uint definitionId ) { return Player( host ).ItemManager.G().SingleOrDefault( t => t.Definition.Id == definitionId ); }

        // Reflection into the view side, where a UI's prefab never loads headless.
        internal static IViewMediator Mediator( LifeHostBase host, string name, string group = "Load" ) { return host.Game.Mvc.GetView().GetMediators( group ).Single( m => m.GetType().Name == name ); }
        internal static T Mediator<T>( LifeHostBase host, string group = "Load" ) { return host.Game.Mvc.GetView().GetMediators( group ).OfType<T>().Single(); }

        internal static object Field( object owner, string name )
        {
            for ( var type = owner.GetType(); ; type = type.BaseType )
            {
                var field = type.GetField( name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance );
                if ( field != null ) return field.GetValue( owner );
            }
        }

        // A HUD button tapped (its Trigger, as its widget calls it): the one button of that event on the loaded HUD window.
        internal static void PressHud( LifeHostBase host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent hudEvent )
        {
            var hud = ( (IEnumerable)Field( Mediator( host, "UnityHudMainMediator" ), "viewComponents" ) ).Cast<object>().Single();
            var window = (UnityWindowElement)Field( hud, "<DisplayElement>k__BackingField" );
            Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonHudEventBase>( window.Collection.gameObject, true ).Single( b => b.Event == hudEvent ).Trigger();
            Frames( 2 );
        }

        // A button of a view component pressed: its trigger event, as its widget raises it.
        internal static void Press( object component, ViewEventArguments args )
        {
            component.GetType().GetMethod( "OnViewEvent", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( component, new object[] { null, args } );
            Frames( 2 );
        }

        internal static OfferItem Offer( LifeHostBase host, uint definitionId )
        {
            OfferItem offer = null;
            Send( host, new OfferCreateSingleNotification { Definition = Player( host ).ItemManager.Definitions.Roots[definitionId] as OfferDefinition, Count = 1, Callback = o => offer = o } );
            return offer;
        }

        // The start loads the HUD of the player's HUD repository item, whose window carries the buttons its view handles;
        // the shop button opens the shop's overview.
        [Fact]
        public void HudShopButtonOpensTheShopOverview()
        {
            GameStart.Run( host =>
            {
                Assert.Equal( 0, Field( Mediator( host, "UnityHudMainMediator" ), "viewComponentsLoading" ) );
                PressHud( host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent.OpenShopPopup );
                Frames( 1 );
                var stack = ( (IDictionary)Field( Mediator<UnityShopMediator>( host ), "stacks" ) ).Values.Cast<IEnumerable>().Single();
                Assert.IsType<UnityPopupShopOverviewViewComponent>( stack.Cast<object>().Single() );
            } );
        }

        // The HUD's shop button with a category (UnityHudMainMediator.OnOpenPopupShop): the category view lists its
        // offers, and each shop window reports it shown, so its tab (Cash) opens the next category view and an offer
        // its purchase view; the listed sawmill placed on a tile (TileObjectsOfferItemBehaviourBase's place event).
        [Fact]
        public void ShopPurchasePlacesTheBuildingAndCharges()
        {
            GameStart.Run( host =>
            {
                PressHud( host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent.OpenShopPopupCategory );
                Frames( 1 );
                var stack = ( (IDictionary)Field( Mediator<UnityShopMediator>( host ), "stacks" ) ).Values.Cast<IEnumerable>().Single();
                void Press( ViewEventArguments e ) { typeof( UnityPopupShopCategoryViewComponent ).GetMethod( "OnViewEvent", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( stack.Cast<object>().First(), new object[] { null, e } ); Frames( 3 ); }
                Press( new ViewEventArguments( ViewEventAction.SelectCategory, string.Empty, Player( host ).ItemManager.Definitions.Categories.Entries.First( c => c.Id == 32 ) ) );
                var view = stack.Cast<UnityPopupShopCategoryViewComponent>().First();
                Assert.Equal( 2, stack.Cast<object>().Count() );
                var offer = ( (IEnumerable<OfferItem>)Field( view, "offerItems" ) ).Single( o => o.Definition.Id == 700 );
                Press( new ViewEventArguments( ViewEventAction.SelectItem, string.Empty, offer ) );
                Press( new ViewEventArguments( ViewEventAction.Back ) );
                Assert.Equal( new[] { view }, stack.Cast<object>().Take( 1 ) );
                Assert.True( host.Game.IsActive() );
                var coins = Amount( host, 12 );
                Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = offer, PlayfieldItem = Playfield( host ), PositionTileX = 14, PositionTileZ = 14 } );
                var sawmill = TileObject( host, 310 );
                Assert.Equal( new[] { 14, 14 }, new[] { sawmill.PositionTileX, sawmill.PositionTileZ } );
                Assert.True( Playfield( host ).Contains( sawmill ) );
                Assert.Equal( coins - 50, Amount( host, 12 ) );
            } );
        }

        // The quest item's Buy on a task (QuestBookBehaviourBase): the task's offer (its OfferQuestTask offer, as
        // UnityQuestItemViewComponent finds it) bought, the task and then the quest finished, its rewards booked on
        // the following frames (100 coins, a level); the level reached is sent to the server stand-in as an analytics
        // event.
        [Fact]
        public void QuestTaskOfferFinishesTheQuestAndRewards()
        {
            GameStart.Run( host =>
            {
                Frames( 10 ); // the market place quest, whose task the start's grants fulfil, rewards first
                var (coins, level) = ( Amount( host, 12 ), Amount( host, 100 ) );
                var quest = Player( host ).ItemManager.Quests.Single( q => q.Definition.Id == 1000 );
                var task = (TaskDefinition)Player( host ).ItemManager.Definitions.Roots[1100];
                Send( host, new QuestTaskOfferExecuteNotification { OfferItem = Offer( host, task.GetOfferListByFamily( Family.OfferQuestTask ).Single().Id ), TaskDefinition = task, ParentQuestItem = quest } );
                Frames( 10 );
                Assert.Contains( 1100u, quest.FinishedTaskIdsList );
                Assert.Equal( QuestViewState.Completed, quest.QuestViewState );
                Assert.True( quest.QuestTimeFinished > 0 );
                Assert.Equal( coins - 50 + 100, Amount( host, 12 ) );
                Assert.Equal( level + 1, Amount( host, 100 ) );
                var account = (string)ServiceJobTests.Settings( host ).Get( Setting.AccountId );
                ServiceJobTests.Until( () => GameServer.Program.Analytics.Any( a => a.Account == account && a.Name == "analyticsevent" && ( (string)a.Data["evt"] ).EndsWith( "/lvl-" + ( level + 1 ) ) ) );
            } );
        }

        // The market place (UnityShopMediator.CloseAndMarketPlace's UnityOpenMarketPlaceNotification) lists the
        // market place's offers in its holders; the view's Buy on a holder executes them: each offer's charge paid,
        // its goods booked, the trade counted.
        [Fact]
        public void MarketPlaceBuyTradesTheHoldersOffers()
        {
            GameStart.Run( host =>
            {
                Send( host, new PlayerBookNotification { DefinitionId = 104, Amount = 2 } ); // goods for the offers that buy them
                Send( host, new PlayerBookNotification { DefinitionId = 105, Amount = 1 } );
                var market = Mediator( host, "UnityMarketPlaceMediator" );
                Notify( host, new UnityOpenMarketPlaceNotification() );
                var holder = ( (System.Collections.Generic.List<ViewMarketPlaceOfferHolder>)Field( market, "offerHolders" ) ).First();
                var offers = holder.OfferItems.ToList();
                Assert.NotEmpty( offers );
                Assert.All( offers, o => Assert.Equal( OfferState.OK, o.OfferState ) );
                var goods = new uint[] { 12, 103, 104, 105 };
                var before = goods.Select( id => Amount( host, id ) ).ToArray();
                var trades = Amount( host, 7882 );
                Press( Field( market, "viewComponent" ), new ViewEventArguments( ViewEventAction.Buy, string.Empty, holder ) );
                Assert.All( offers, o => Assert.Equal( OfferState.Booked, o.OfferState ) );
                Assert.Equal( goods.Select( ( id, i ) => before[i] + offers.Sum( o => ( o.Definition.Offered.Id == id ? o.Definition.bA : 0 ) - o.Definition.d().Where( c => c.Definition.Id == id ).Sum( c => c.Amount ) ) ), goods.Select( id => Amount( host, id ) ) );
                Assert.Equal( trades + 1, Amount( host, 7882 ) );
            } );
        }

        // A level up that changes the number of holders rebuilds them from the saved ones (SaveOfferHolders,
        // LoadOfferHolders): the holders shown before come back with their offers.
        [Fact]
        public void MarketPlaceHoldersComeBackAfterALevelUp()
        {
            GameStart.Run( host =>
            {
                var market = Mediator( host, "UnityMarketPlaceMediator" );
                System.Func<string[]> shown = () => ( (System.Collections.Generic.List<ViewMarketPlaceOfferHolder>)Field( market, "offerHolders" ) ).Select( h => h.Index + ":" + string.Join( ",", h.OfferEntities.Select( e => e.DefinitionId ) ) ).ToArray();
                Notify( host, new UnityOpenMarketPlaceNotification() );
                var before = shown();
                Assert.NotEmpty( before );
                Send( host, new PlayerBookNotification { DefinitionId = 100, Amount = 2 } );
                Frames( 2 );
                Assert.Equal( before, shown().Take( before.Length ) );
                Assert.All( (System.Collections.Generic.List<ViewMarketPlaceOfferHolder>)Field( market, "offerHolders" ), h => Assert.NotEmpty( h.OfferItems ) );
            } );
        }

        class MarketOffers : ApplicationViewMonoBehaviour.DialogueMarketOffersBase { }

        // The market place dialogue with no selected-offer container: an offer update (UnityMarketPlaceViewComponent.Open's
        // null update) and its cleanup run through, the cleanup to its end (the base empties the pending content).
        [Fact]
        public void MarketOffersWithoutASelectedContainerUpdateAndClear()
        {
            var offers = new GameObject( "offers" ).AddComponent<MarketOffers>();
            offers.UpdateData( null );                                   // NullReferenceException without the mend
            var row = new GameObject( "row" ).AddComponent<MarketOffers>();
            offers.PendingLoadContent.Add( row );
            offers.Clear();                                              // NullReferenceException without the mend
            Assert.Empty( offers.PendingLoadContent );
            Object.Destroy( row.gameObject );
            Object.Destroy( offers.gameObject );
        }

        [Fact]
        public void ShopOverviewClearsAGridItemWithoutACategoryContainer()
        {
            var overview = new GameObject( "overview" ).AddComponent<ApplicationViewMonoBehaviour.DialogueShopOverview>();
            var category = (CategoryDefinition)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject( typeof( CategoryDefinition ) );
            var items = (IDictionary)Field( overview, "categoryGridItemByCategory" );
            items.Add( category, new GameObject( "GridItem_1" ) );
            overview.Clear();                                            // NullReferenceException without the mend
            Assert.Empty( items );
            Object.Destroy( overview.gameObject );
        }

        // An offer items container with an item prefab that carries the two processors Refresh feeds.
        public class OfferItemsContainer : LifeViewMonoBehaviour.DialogueGenericOfferItemsContainerBase { }
        public class ChargeItem : LifeViewMonoBehaviour.DialogueBase, Life.Unity.View.IUnityChargeInvoiceProcessor, Life.Unity.View.IUnityCustomOfferItemsProcessor
        {
            public void SetChargeInvoice( ChargeDefinition.ChargeInvoice invoice ) { }
            public void SetCustomOfferItemModels( IEnumerable<OfferItem> offers ) { }
        }

        // Refreshed before its Load (no view proxy), the container lists each new item dialogue once among the
        // child dialogues that its Load then loads.
        [Fact]
        public void OfferItemsContainerRefreshedBeforeItsLoadListsEachItemOnce()
        {
            GameStart.Run( host =>
            {
                var offer = Offer( host, 700 );
                offer.Invoices = new[] { new ChargeDefinition.ChargeInvoice(), new ChargeDefinition.ChargeInvoice() };
                var container = new GameObject( "Container" ).AddComponent<OfferItemsContainer>();
                container.ItemsGrid = new GameObject( "Grid" ).AddComponent<UIRepositionGrid>();
                container.ItemPrefab = new GameObject( "Item" );
                container.ItemPrefab.AddComponent<ChargeItem>();
                container.OfferFamiliesFilter = new Family[0];
                container.SetGeneralOfferItemModels( new[] { offer } );
                container.Refresh();
                Assert.Equal( 2, container.GetChildDialogues().Count );
                Assert.Equal( 2, container.GetChildDialogues().Distinct().Count() );
            } );
        }

        class IconContainer : LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase { }
        class TileObjectIconContainer : ApplicationViewMonoBehaviour.DialogueTileObjectIconContainerBase { }

        // An offer's and a tile object's icon dialogue without a texture of their own: their Load completes them at
        // once, the offer icon's Destroy runs through to the base.
        [Fact]
        public void IconDialogueWithoutATextureLoadsAndIsDestroyed()
        {
            var icon = new GameObject( "icon" ).AddComponent<IconContainer>();
            var loaded = false;
            icon.OnPreloadComplete += ( sender, e ) => loaded = true;
            icon.Load( null );                                           // NullReferenceException without the mend
            Assert.True( loaded );
            icon.Destroy();                                              // NullReferenceException without the mend
            var tileObjectIcon = new GameObject( "tileObjectIcon" ).AddComponent<TileObjectIconContainer>();
            tileObjectIcon.Load( null );                                 // NullReferenceException without the mend
            Object.Destroy( icon.gameObject );
            Object.Destroy( tileObjectIcon.gameObject );
        }

        class HighlightIcon : LifeViewMonoBehaviour.WidgetHighlightIconBase { }

        // An offer row's highlight icon shown, hidden and shown again (ShowHighlightStatus): each container it builds
        // is its own and goes with it.
        [Fact]
        public void HighlightIconLeavesNoContainerBehind()
        {
            var widget = new GameObject( "highlight" );
            widget.SetActive( false );
            var highlight = widget.AddComponent<HighlightIcon>();
            highlight.ContainerPrefab = new GameObject( "Mask" );
            highlight.IconObject = new GameObject( "Icon" );
            for ( var i = 0; i < 2; i++ ) { widget.SetActive( true ); widget.SetActive( false ); }
            Object.DestroyImmediate( widget );
            Assert.Null( GameObject.Find( "Mask(Clone)" ) );            // the containers left at the root without the mend
            Object.DestroyImmediate( highlight.ContainerPrefab );
        }

        class ScrollOptimizer : LifeViewMonoBehaviour.WidgetClippedScrollViewOptimizerBase { }

        // The shop category's scroll view optimizer on a panel clipped 400 wide: the next frame hides the entry off
        // the panel and keeps the one on it.
        [Fact]
        public void ScrollViewOptimizerHidesTheEntriesOffThePanel()
        {
            var scroll = new GameObject( "scroll" );
            scroll.SetActive( false );
            var panel = scroll.AddComponent<UIPanel>();
            panel.clipping = UIDrawCall.Clipping.SoftClip;
            panel.finalClipRegion = new Vector4( 0, 0, 400, 400 );
            scroll.AddComponent<ScrollOptimizer>().Parent = scroll.transform;
            var entries = new[] { 0f, 1000f }.Select( x =>
            {
                var entry = new GameObject( "entry", typeof( UIDragScrollView ) );
                entry.transform.parent = scroll.transform;
                entry.transform.localPosition = new Vector3( x, 0, 0 );
                return entry;
            } ).ToArray();
            scroll.SetActive( true );
            Frames( 1 );
            Assert.Equal( new[] { true, false }, entries.Select( e => e.activeSelf ) ); // both shown without the mend
            Object.Destroy( scroll );
        }
    }
}
