using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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

        [Fact]
        public void SettingsFileIsThePlainIniEncrypted()
        {
            var salt = (byte[])Game.GetType("Config", true).GetField("salt", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var cipher = Convert.FromBase64String(File.ReadAllText(Path.Combine(Root, "fg.txt")));

            Assert.Equal(File.ReadAllText(Path.Combine(Root, "settings.ini")), EncryptHelper.DecryptToString(cipher, za.bhw.fJ(), za.bhw.fj(), salt, salt, 1000));
        }

        private sealed class Entry
        {
            [Property] public string Name;
        }

        // A plain (not decoded) dictionary fills an object of the target type, as a decoded one does.
        [Fact]
        public void PlainDictionaryFillsTheTargetObject()
        {
            var entry = (Entry)new JsonHandler().Deserialize((object)new Dictionary<string, object> { { "Name", "Mill" } }, typeof(Entry));
            Assert.Equal("Mill", entry.Name);
        }

        // An open generic base class matches a type derived from it, as an open generic interface matches its implementers.
        [Fact]
        public void OpenGenericBaseClassMatchesItsDerivedTypes()
        {
            Assert.True(ReflectionHelper.IsAssignableFrom(typeof(DecodedList), typeof(List<>)));
            Assert.True(ReflectionHelper.IsAssignableFrom(typeof(DecodedList), typeof(IList<>)));
            Assert.False(ReflectionHelper.IsAssignableFrom(typeof(DecodedList), typeof(Dictionary<,>)));
        }
    }
}
