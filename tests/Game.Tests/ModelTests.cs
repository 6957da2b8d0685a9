using System;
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

            // An upgrade is one building at a time.
            var sawmill = game.TileObject(310);
            Assert.Throws<PlayfieldModuleException>(() => game.Send(new PlayfieldTileObjectReplaceOfferNotification { OfferItem = game.Offer(714, 2), PlayfieldItem = game.Playfield, ReplaceTileObjectItem = sawmill }));
            Assert.Same(sawmill, game.TileObject(310));
            Assert.Equal(coins - 50, game.Amount(12));
        }

        // The stand-in network answers every profile request, as it answers every login and publish.
        [Fact]
        public void NullSocialNetworkAnswersEveryProfileRequest()
        {
            var network = new NullSocialNetwork();
            for (var request = 0; request < 2; request++)
            {
                var result = SocialResult.Failure;
                ISocialProfile profile = null;
                network.Request((r, p) => { result = r; profile = p; }, null, default(Common.Math.Vector2I));
                Assert.Equal(SocialResult.Success, result);
                Assert.NotNull(profile);
            }
        }

        // A saved item with a field that its type no longer has: that field's payload is passed over and the fields after it load.
        [Fact]
        public void ProgressLoadSkipsAFieldTheItemTypeNoLongerHas()
        {
            var game = new Game();
            var model = (ProtoBuf.Meta.TypeModel)Activator.CreateInstance(typeof(ItemManager).Assembly.GetType("Life.Model.Progress.ProgressProtobufTypeModel"), game.Player.ItemManager, null);
            // Tag 181 (varint): the charge definition 600; tag 999 (length-delimited): "abc", which no member has; tag 182 (fixed32): the id 7.
            var bytes = new byte[] { 0xA8, 0x0B, 0xD8, 0x04, 0xBA, 0x3E, 3, (byte)'a', (byte)'b', (byte)'c', 0xB5, 0x0B, 7, 0, 0, 0 };
            var item = (ChargeItem)model.Deserialize(new MemoryStream(bytes), null, typeof(Life.Model.Data.EntityItemBase));
            Assert.Equal(7u, item.Id);
        }

        // A requirement counting a group id that the item manager has no group for (2) skips it, as its property path does.
        [Fact]
        public void RequirementSkipsAGroupTheItemManagerLacks()
        {
            var game = new Game();
            var requirement = (RequirementDefinition)Activator.CreateInstance(typeof(RequirementDefinition), true);
            requirement.ObserveGroupIds.Add(2);
            Assert.Equal(0L, requirement.Amount(game.Player.ItemManager));
            Assert.True(requirement.A(game.Player.ItemManager));
        }
    }
}
