/*
 * Reads the shipped fg.txt as Base64, decrypts it through EncryptHelper.DecryptToString and checks
 * that the text equals settings.ini exactly, so a change to one file needs a matching change to
 * the other.
 */
using System;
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
            // Config keeps salt as a private static field, so the test reads it by reflection;
            // GetType with true throws if Config is missing, which fails the test.
            var salt = (byte[])Game.GetType("Config", true).GetField("salt", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var cipher = Convert.FromBase64String(File.ReadAllText(Path.Combine(Root, "fg.txt")));

            Assert.Equal(File.ReadAllText(Path.Combine(Root, "settings.ini")), EncryptHelper.DecryptToString(cipher, za.bhw.fJ(), za.bhw.fj(), salt, salt, 1000));
        }
    }
}
