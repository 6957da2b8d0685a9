using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Serialization;
using Common.Utility;
using Life.Model;
using Xunit;

namespace Game.Tests
{
    // Loads the shipped data (src/Resources, copied next to the build) through the game's own loaders.
    public class DataTests
    {
        private static readonly Assembly Game = typeof(JsonHandler).Assembly;
        private static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        private static object Read(object target, string path)
        {
            foreach (var name in path.Split('.'))
            {
                var type = target.GetType();
                var field = type.GetField(name);
                target = field != null ? field.GetValue(target) : type.GetProperty(name).GetValue(target);
            }
            return target;
        }

        [Fact]
        public void SettingsFileLoadsIntoConfig()
        {
            UnityEngine.Resources.root = Root;
            var config = Game.GetType("Config", true).GetMethod("GetInstance").Invoke(null, new object[] { null });

            Assert.NotNull(config);
            Assert.Equal("http", Read(config, "Online.Analytics.Scheme"));
            Assert.Equal("127.0.0.1", Read(config, "Online.Analytics.Host"));
            Assert.Equal((ushort)8123, Read(config, "Online.Analytics.Port"));
            Assert.Equal(new[] { 40, 80 }, (IEnumerable<int>)Read(config, "Resources.Resolutions"));
            Assert.Equal(true, Read(config, "Plugins.Facebook.Enabled"));
        }

        [Fact]
        public void SettingsFileIsThePlainIniEncrypted()
        {
            var salt = (byte[])Game.GetType("Config", true).GetField("salt", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var cipher = Convert.FromBase64String(File.ReadAllText(Path.Combine(Root, "fg.txt")));

            Assert.Equal(File.ReadAllText(Path.Combine(Root, "settings.ini")), EncryptHelper.DecryptToString(cipher, za.bhw.fJ(), za.bhw.fj(), salt, salt, 1000));
        }

        [Fact]
        public void TextsLoadAsTheDefaultLocale()
        {
            var loader = new I18nBinaryLoader();
            foreach (var file in Directory.GetFiles(Path.Combine(Root, "Config", "I18N")))
                loader.Add(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));

            var texts = loader.GetStrings(CultureInfo.InvariantCulture);
            Assert.Equal("Sawmill", texts.A("BuildingSawmill", true));
            Assert.Equal("Wheat for coins", texts.A("MarketOfferWheat", true));
        }

        // Every localization tag of the definitions has a text, and every id a definition or grant
        // names is defined.
        [Fact]
        public void DefinitionsReferToEachOtherAndHaveTexts()
        {
            var json = new JsonHandler();
            var definitions = new Dictionary<long, IDictionary<string, object>>();
            foreach (var file in Directory.GetFiles(Path.Combine(Root, "Config", "JSON")))
                foreach (IDictionary<string, object> definition in (IList)json.Deserialize(File.ReadAllText(file)))
                    definitions.Add(Convert.ToInt64(definition["i"]), definition);

            var loader = new I18nBinaryLoader();
            loader.Add(Global.kDefaultLocale, File.ReadAllBytes(Path.Combine(Root, "Config", "I18N", Global.kDefaultLocale + ".bytes")));
            var texts = loader.GetStrings(CultureInfo.InvariantCulture);

            // Members that hold ids: single ids, id lists, and id-keyed maps.
            var single = new[] { "P12", "P25", "P30" };
            var lists = new[] { "P14", "P15", "P16", "P19", "P46", "P58", "P105", "P106", "P111", "P115", "P123", "P144", "P147", "P186", "P190" };
            var maps = new[] { "P205", "P231" };
            foreach (var definition in definitions.Values)
            {
                if (definition.ContainsKey("P148"))
                    Assert.NotNull(texts.A((string)definition["P148"], true));
                foreach (var key in single.Where(definition.ContainsKey))
                    Assert.Contains(Convert.ToInt64(definition[key]), definitions.Keys);
                foreach (var key in lists.Where(definition.ContainsKey))
                    foreach (var id in (IEnumerable)definition[key])
                        Assert.Contains(Convert.ToInt64(id), definitions.Keys);
                foreach (var key in maps.Where(definition.ContainsKey))
                    foreach (var id in ((IDictionary<string, object>)definition[key]).Keys)
                        Assert.Contains(long.Parse(id), definitions.Keys);
            }

            foreach (var file in Directory.GetFiles(Path.Combine(Root, "Config", "Transaction")))
            {
                Assert.True(long.TryParse(Path.GetFileNameWithoutExtension(file), out _));
                foreach (IDictionary<string, object> grant in (IList)json.Deserialize(File.ReadAllText(file)))
                    Assert.Contains(Convert.ToInt64(grant["DefinitionId"]), definitions.Keys);
            }
        }

        // Through the game's own definition loader, as UnityBootstrap.CreateDefinitionManager does.
        [Fact]
        public void DefinitionsLoadThroughJsonMapper()
        {
            var files = Directory.GetFiles(Path.Combine(Root, "Config", "JSON")).ToDictionary(Path.GetFileNameWithoutExtension, File.ReadAllText);
            var manager = new DefinitionManager(1u);
            JsonMapper.A(manager, files);

            // Each file filled the group named after it with all of its entries (some groups also
            // take entries of their subtypes: playfields are repositories, tasks are requirements).
            var counts = manager.Groups.ToDictionary(group => Life.Model.Data.GroupNameAttribute.A(group.GetType()), group => ((Life.Model.Data.GroupCollectionBase<DefinitionManager>)(object)group).Count);
            foreach (var file in files)
                Assert.InRange(counts[file.Key], ((IList)new JsonHandler().Deserialize(file.Value)).Count, int.MaxValue);
        }
    }
}
