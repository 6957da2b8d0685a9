using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Mvc;
using Life.Controller;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Progress;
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

        // Facebook profile requests answered as the plugin answers them (the stand-in plugin keeps no handler, so the
        // requestor's handlers are called here): a failed request with no result, and two requests for one profile, made
        // before either is answered, without a picture and then with one: each caller hears its answer, with the picture
        // that it asked for.
        [Fact]
        public void FacebookProfileRequestsAnswerTheirCallers()
        {
            var type = typeof(Life.Unity.Model.UnityFacebookSocialNetwork).GetNestedType("ProfileRequestor", BindingFlags.NonPublic);
            var results = new List<string>();
            object Request(int size) { return Activator.CreateInstance(type, new Common.Serialization.JsonHandler(null), new Action<SocialResult, ISocialProfile>((r, p) => results.Add(r + (null != ((Life.Unity.Model.UnitySocialProfile)p).ProfileImage ? " picture" : ""))), "4143", new Common.Math.Vector2I(size, size)); }
            void Answer(object requestor, string handler, params object[] args) { type.GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(requestor, args); }

            Answer(Request(0), "OnProfileRequestComplete", "error", null);
            Assert.Equal(new[] { "Failure" }, results);

            var profile = string.Format("{{\"{0}\":\"4143\",\"{1}\":\"u\",\"{2}\":\"n\",\"{3}\":\"{4}\"}}", za.bhw.Aak(), za.bhw.xO(), za.bhw.xo(), za.bhw.MP(), za.bhw.yD());
            foreach (var size in new[] { 0, 8 })
            {
                results.Clear();
                foreach (var requestor in new[] { Request(size), Request(size) })
                {
                    Answer(requestor, "OnProfileRequestComplete", null, profile);
                    if (0 < size) Answer(requestor, "OnImageRequestComplete", new UnityEngine.Texture2D());
                }
                var answer = 0 < size ? "Success picture" : "Success";
                Assert.Equal(new[] { answer, answer }, results);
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

        // A progress handler that holds no copy (Count 1, as the local and remote ones) and counts the copies saved to it;
        // as the settings' store, it holds no setting.
        private sealed class ProgressCopies : IProgressIO, ISettingIO
        {
            public int Saved;
            public int Count { get { return 1; } }
            public void Initialize(ProgressConfig config) { }
            public void Save(Stream input, ProgressMeta header, IList<ProgressPreferenceItem> options, Action<bool, IProgressIO, IProgressSlot> process) { Saved++; process(true, this, null); }
            public void Load(Action<IEnumerable<IProgressSlot>> invokation) { invokation(new IProgressSlot[0]); }
            public void Backup(IEnumerable<ProgressEntity> items, params string[] subfolders) { }
            public bool TryReveal(out Stream source, out ProgressSerializationType contentEncoding, params string[] subfolders) { source = null; contentEncoding = ProgressSerializationType.ProtoBuf; return false; }
            public void Cleanup() { }
            public bool Set(string key, string value) { return true; }
            public string Get(string key) { return null; }
            public bool Save() { return true; }
            public void Clear() { }
        }

        // The progress module's commands: its disposal removes each one that it registered, the cloud save too.
        [Fact]
        public void DisposedProgressModuleLeavesNoCommand()
        {
            var mvc = new MvcHandler(null, null, null);
            new ProgressModule(mvc, PlayerProxy.ID, null).Dispose();
            Assert.False(mvc.GetController().IsRegistered(CustomNotificationBase<ProgressSaveNotification>.ID));
            Assert.False(mvc.GetController().IsRegistered(CustomNotificationBase<ProgressSaveCloudNotification>.ID));
        }

        // A silent synchronous save writes the progress (it only reports nothing); a comparison before any copy is
        // loaded (a first start) answers its callback with no copy found.
        [Fact]
        public void SilentSaveWritesAndCompareWithoutCopiesAnswers()
        {
            var game = new Game();
            var copies = new ProgressCopies();
            var manager = new ProgressManager(new ProgressConfig(1), new SettingManager(copies), copies, copies, copies);
            new ProgressModule(game.Mvc, PlayerProxy.ID, manager);
            var runnerType = typeof(ProgressManager).Assembly.GetType("Life.Controller.ProgressObserverRunner");
            var runner = Activator.CreateInstance(runnerType, game.Player, game.Mvc.Proxy<ProgressProxy>());
            runnerType.GetField("IsLoaded", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(runner, true);
            runnerType.GetMethod("SaveSync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(runner, new object[] { ProgressSource.Local, true });
            Assert.Equal(1, copies.Saved);

            var answered = false;
            ProgressMeta found = null;
            new ProgressManager(new ProgressConfig(1), new SettingManager(copies), copies, copies, copies).Compare((newer, meta, source) => { answered = !newer; found = meta; }, ProgressSource.Cloud);
            Assert.True(answered);
            Assert.Null(found);
        }

        // A charge whose bailment flag is null: the progress saves it (a null has no payload, so the field is left
        // out) and it loads back as a bailment, as the charge group already counts a null one.
        [Fact]
        public void ProgressSavesAChargeWithANullBailmentFlag()
        {
            var game = new Game();
            var model = (ProtoBuf.Meta.TypeModel)Activator.CreateInstance(typeof(ItemManager).Assembly.GetType("Life.Model.Progress.ProgressProtobufTypeModel"), game.Player.ItemManager, null);
            var charge = game.Player.A<ChargeItem>(game.Player.ItemManager.Definitions.Roots[600u]);
            charge.a((bool?)null);
            var stream = new MemoryStream();
            model.Serialize(stream, charge);
            stream.Position = 0;
            var item = (ChargeItem)model.Deserialize(stream, null, typeof(Life.Model.Data.EntityItemBase));
            Assert.Equal(charge.Id, item.Id);
            Assert.True(item.f());
        }

        // A loaded assembly with a type that fails to load (its base class's assembly is not to be found): the progress
        // model still builds its table of known types, from the types that load.
        [Fact]
        public void ProgressModelBuildsBesideAnAssemblyWithATypeThatFailsToLoad()
        {
            var missing = new System.Reflection.Emit.PersistedAssemblyBuilder(new AssemblyName("MissingBase"), typeof(object).Assembly);
            missing.DefineDynamicModule("MissingBase").DefineType("Base", TypeAttributes.Public).CreateType();
            var bytes = new MemoryStream();
            missing.Save(bytes);
            var baseType = new System.Runtime.Loader.AssemblyLoadContext(null).LoadFromStream(new MemoryStream(bytes.ToArray())).GetType("Base");
            var broken = new System.Reflection.Emit.PersistedAssemblyBuilder(new AssemblyName("BrokenDerived"), typeof(object).Assembly);
            broken.DefineDynamicModule("BrokenDerived").DefineType("Derived", TypeAttributes.Public, baseType).CreateType();
            bytes = new MemoryStream();
            broken.Save(bytes);
            Assert.Throws<ReflectionTypeLoadException>(() => Assembly.Load(bytes.ToArray()).GetTypes());

            var type = typeof(ItemManager).Assembly.GetType("Life.Model.Progress.ProgressProtobufTypeModel");
            var knownTypes = type.GetField("knownTypes", BindingFlags.NonPublic | BindingFlags.Static);
            knownTypes.SetValue(null, null);
            Activator.CreateInstance(type, new Game().Player.ItemManager, null);
            Assert.True(((Dictionary<Type, int>)knownTypes.GetValue(null)).ContainsKey(typeof(ChargeItem)));
        }
    }
}
