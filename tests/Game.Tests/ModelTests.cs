using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Mvc;
using Life.Controller;
using Life.Controller.Module;
using Life.Model;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ModelTests
    {
        private static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        private sealed class Game
        {
            public readonly DefinitionManager Definitions = new DefinitionManager(1u);
            public readonly MvcHandler Mvc = new MvcHandler(null, null, null);
            public readonly UpdateHandler Updater = new UpdateHandler();
            public long Now = new DateTime(2026, 1, 1).Ticks;
            public PlayerProxy Player { get { return Mvc.Proxy<PlayerProxy>(); } }

            public Game()
            {
                JsonMapper.A(Definitions, Directory.GetFiles(Path.Combine(Root, "Config", "JSON")).ToDictionary(Path.GetFileNameWithoutExtension, File.ReadAllText));
                var transactions = new TransactionManager();
                transactions.Set("Config/Transaction", Directory.GetFiles(Path.Combine(Root, "Config", "Transaction")).ToDictionary(f => long.Parse(Path.GetFileNameWithoutExtension(f)), File.ReadAllText));

                new PlayerModule(Mvc, new ItemManager(Definitions), Updater, transactions, () => Now, 100u);
                new PlayfieldModule(Mvc, PlayerProxy.ID);
                new OfferModule(Mvc, PlayerProxy.ID);

                Send(new PlayerHandleTransactionsNotification { TransactionGroup = "Config/Transaction" });
                Send(new PlayfieldChangeActiveNotification { Item = Player.ItemManager.g().UniqueItem });
                Send(new PlayerSetupRepositoriesNotification());
                Send(new PlayerSetupTileObjectsNotification());
            }

            public void Send(IControllerNotification notification)
            {
                Mvc.GetController().SendNotification(notification);
            }

            public long Amount(uint definitionId)
            {
                return Player.ItemManager.C().GetItemAmount(definitionId);
            }

            public OfferItem Offer(uint definitionId, ushort count = 1)
            {
                OfferItem offer = null;
                Send(new OfferCreateSingleNotification { Definition = Player.ItemManager.Definitions.Roots[definitionId] as OfferDefinition, Count = count, Callback = o => offer = o });
                return offer;
            }

            public PlayfieldItem Playfield { get { return Player.ItemManager.g().UniqueItem; } }

            public TileObjectItem TileObject(uint definitionId)
            {
                return Player.ItemManager.G().SingleOrDefault(t => t.Definition.Id == definitionId);
            }
        }

        // The shop's sawmill offer, bought onto a tile (UnityTileObjectPlaceMediator's commit).
        [Fact]
        public void ShopOfferBuysAndPlacesATileObject()
        {
            var game = new Game();
            Assert.Equal(500, game.Amount(12));

            game.Send(new PlayfieldTileObjectPlaceOfferNotification { OfferItem = game.Offer(700), PlayfieldItem = game.Playfield, PositionTileX = 10, PositionTileZ = 12 });

            Assert.Equal(450, game.Amount(12));
            var sawmill = game.TileObject(310);
            Assert.Equal(10, sawmill.PositionTileX);
            Assert.Equal(12, sawmill.PositionTileZ);
            Assert.True(game.Playfield.Contains(sawmill));
        }

        // A granted building moved to another tile (UnityTileObjectEditMediator's commit).
        [Fact]
        public void PlaceMovesATileObject()
        {
            var game = new Game();
            var main = game.TileObject(4121);
            Assert.Equal(20, main.PositionTileX);

            game.Send(new PlayfieldTileObjectPlaceNotification { TileObjectItem = main, PlayfieldItem = game.Playfield, PositionTileX = 30, PositionTileZ = 5, Rotation = 1 });

            Assert.Equal(30, main.PositionTileX);
            Assert.Equal(5, main.PositionTileZ);
            Assert.Equal(1, main.Rotation);
            Assert.True(game.Playfield.Contains(main));
        }

        // The sawmill's construct offer replaces it by the next level on the same tile
        // (UnityPopupTileObjectMediator.OnRequestOfferConstructPlot).
        [Fact]
        public void ConstructOfferUpgradesATileObject()
        {
            var game = new Game();
            game.Send(new PlayfieldTileObjectPlaceOfferNotification { OfferItem = game.Offer(700), PlayfieldItem = game.Playfield, PositionTileX = 10, PositionTileZ = 12 });
            var sawmill = game.TileObject(310);

            game.Send(new PlayfieldTileObjectReplaceOfferNotification { OfferItem = game.Offer(714), PlayfieldItem = game.Playfield, ReplaceTileObjectItem = sawmill });

            Assert.Equal(400, game.Amount(12));
            Assert.Null(game.TileObject(310));
            var upgraded = game.TileObject(313);
            Assert.Equal(2, upgraded.Level);
            Assert.Equal(new[] { 10, 12 }, new[] { upgraded.PositionTileX, upgraded.PositionTileZ });
            Assert.True(game.Playfield.Contains(upgraded));
            Assert.False(game.Playfield.Contains(sawmill));
            Assert.Contains(sawmill, upgraded.T());
        }

        // An item given a duration is debited by the player module's minute update once it is due.
        // A resource the player has never held, booked twice before the item groups' caches are rebuilt: both land on
        // the one item kept for it.
        [Fact]
        public void NewResourceBookedTwiceKeepsBoth()
        {
            var game = new Game();
            var wood = game.Player.ItemManager.Definitions.Resources.GetDefinition(104);
            game.Player.ItemManager.C().CreateItem(wood, 5);
            game.Player.ItemManager.C().CreateItem(wood, 5);
            game.Player.D();
            Assert.Equal(10, game.Amount(104));
        }

        [Fact]
        public void ExpiredItemIsDebited()
        {
            var game = new Game();
            var patch = game.TileObject(302);

            game.Send(new PlayerExpireDurationNotification { Item = patch, Duration = 60 });
            game.Updater.Update(1f);
            Assert.Same(patch, game.TileObject(302));

            game.Now += TimeSpan.FromSeconds(61).Ticks;
            game.Updater.Update(1f);

            Assert.Null(game.TileObject(302));
        }

        // Refusals the jobs rest on: nothing is charged or placed.
        [Fact]
        public void RefusedOffersAndPlacesChangeNothing()
        {
            var game = new Game();
            var coins = game.Amount(12);

            // Too few coins: eleven sawmills cost 550 of the 500.
            var tooMany = game.Offer(700, 11);
            Assert.Equal(OfferState.NoChargeBalance, tooMany.OfferState);
            game.Send(new PlayfieldTileObjectPlaceOfferNotification { OfferItem = tooMany, PlayfieldItem = game.Playfield, PositionTileX = 10, PositionTileZ = 12 });
            Assert.Null(game.TileObject(310));

            // A locked level: the workbench needs level 2.
            var locked = game.Offer(703);
            Assert.Equal(OfferState.NoRequirements, locked.OfferState);
            bool? executed = null;
            game.Send(new OfferExecuteNotification { OfferItem = locked, Callback = (success, items) => executed = success });
            Assert.False(executed);
            Assert.Null(game.TileObject(312));
            Assert.Equal(coins, game.Amount(12));

            // A booked offer cannot be executed again.
            var sawmillOffer = game.Offer(700);
            game.Send(new PlayfieldTileObjectPlaceOfferNotification { OfferItem = sawmillOffer, PlayfieldItem = game.Playfield, PositionTileX = 10, PositionTileZ = 12 });
            Assert.Throws<OfferModuleException>(() => game.Send(new OfferExecuteNotification { OfferItem = sawmillOffer }));
            Assert.Equal(coins - 50, game.Amount(12));

            // A tile taken by another building.
            var sawmill = game.TileObject(310);
            Assert.Throws<PlayfieldModuleException>(() => game.Send(new PlayfieldTileObjectPlaceNotification { TileObjectItem = sawmill, PlayfieldItem = game.Playfield, PositionTileX = 20, PositionTileZ = 20 }));
            Assert.Equal(10, sawmill.PositionTileX);

            // An upgrade is one building at a time.
            Assert.Throws<PlayfieldModuleException>(() => game.Send(new PlayfieldTileObjectReplaceOfferNotification { OfferItem = game.Offer(714, 2), PlayfieldItem = game.Playfield, ReplaceTileObjectItem = sawmill }));
            Assert.Same(sawmill, game.TileObject(310));
            Assert.Equal(coins - 50, game.Amount(12));
        }

        // The save game as Initializer builds it (the settings' encryption pair, the file rotation under
        // "progress"): the start's coins saved, then loaded back into an empty item manager.
        [Fact]
        public void ProgressSavedIsLoadedBack()
        {
            var game = new Game();
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Assert.Equal(ProgressResult.ErrorStatus.OK, Progress(folder, game.Player.ItemManager).Save(ProgressSource.Local, game.Player.ItemManager, false).Status);
                var loaded = new ItemManager(game.Definitions);
                Assert.Equal(ProgressResult.ErrorStatus.OK, Progress(folder, loaded).Load(loaded).Status);
                foreach (var group in loaded.Groups) group.c(); // as the adopt's PlayerProxy.D()
                Assert.Equal(500, loaded.C().GetItemAmount(12));
            }
            finally { Directory.Delete(folder, true); }
        }

        private static ProgressManager Progress(string folder, ItemManager items)
        {
            UnityEngine.Resources.root = Root;
            Func<object, string, object> field = (o, name) => o.GetType().GetField(name).GetValue(o);
            var progress = field(typeof(ProgressManager).Assembly.GetType("Config").GetMethod("GetInstance").Invoke(null, new object[] { null }), "Progress");
            var config = new ProgressConfig(1);
            config.AddEncryptionPair((string)field(progress, "EncryptKey"), (string)field(progress, "EncryptIv"));
            var manager = new ProgressManager(config, new SettingManager(new Life.Unity.Model.UnityPlayerPrefsSettingIO()), new FileSystemProgressIO(4, 2, folder, "progress"), new RemoteProgressIO(new RemoteProxy(null)), new CloudProgressIO());
            manager.Initialize(items, null);
            return manager;
        }
    }
}
