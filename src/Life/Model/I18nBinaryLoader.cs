using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Common.I18n;

namespace Life.Model
{
    /// <summary>
    /// A <see cref="II18nResourceSetLoader"/> for binary formatted localization files.
    /// </summary>
    public sealed class I18nBinaryLoader : II18nResourceSetLoader
    {
        /// <summary>
        /// Maps a message hash to its message, optionally followed by its plural text.
        /// </summary>
        public sealed class I18nBinaryResourceSet : I18nResourceSetBase
        {
            private readonly IDictionary<string, IList<string>> mapping = new Dictionary<string, IList<string>>();

            public I18nBinaryResourceSet(CultureInfo cultureInfo)
                : base(cultureInfo)
            {
            }

            internal void Add(string hash, params string[] msgids)
            {
                // Adding a hash that is already present throws, so a pack must not repeat a
                // message id.
                mapping.Add(hash, msgids);
            }

            protected override IList<string> OnGetStrings(string hash, bool splitPluralForms)
            {
                return mapping.ContainsKey(hash) ? mapping[hash] : null;
            }

            protected override string OnGetString(string hash, bool splitPluralForms)
            {
                // Only the list lookup is provided; single-string lookups always miss here.
                return null;
            }
        }
        
        /// <summary>
        /// The fileExtension in which the localization files are stored.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string fileExtension;

        /// <summary>
        /// Holds one raw pack per culture. Adding a culture twice throws.
        /// </summary>
        private readonly IDictionary<CultureInfo, byte[]> locales = new Dictionary<CultureInfo, byte[]>(6);
        private readonly IDictionary<string, string> followTags = new Dictionary<string, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="I18nBinaryLoader"/> class.
        /// </summary>
        public I18nBinaryLoader()
        {
        }

        /// <summary>
        /// Gets the file extension in which the localization files are stored.
        /// </summary>
        /// <value>The file extension.</value>
        public string FileExtension
        {
            get
            {
                return fileExtension;
            }

            set
            {
                fileExtension = value;
            }
        }

        /// <summary>
        /// Data comes through Add; the path only names the loader, for RemoveLoader.
        /// </summary>
        public string Path { get; private set; }

        public void Load(string path)
        {
            Path = path;
        }

        public void Add(string locale, byte[] bytes)
        {
            // The default locale is stored under the invariant culture, which is also where the
            // follow tags are read from.
            if (Global.kDefaultLocale == locale)
            {
                locales.Add(CultureInfo.InvariantCulture, bytes);
            }
            else
            {
                locales.Add(CultureInfo.GetCultureInfo(locale), bytes);
            }
        }

        public II18nResourceSet GetStrings(CultureInfo culture)
        {
            // prepare result
            I18nBinaryResourceSet set = new I18nBinaryResourceSet(culture);

            // don't read any data if none was added for the culture, the result will then be empty
            byte[] bytes;
            // Packs are parsed again on each call. A culture with no added bytes gives an empty
            // set.
            if (locales.TryGetValue(culture, out bytes))
            {
                // stream to result
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes))
                {
                    using (System.IO.BinaryReader br = new System.IO.BinaryReader(ms, System.Text.Encoding.UTF8))
                    {
                        System.IO.Stream s = br.BaseStream;
                        if (s.Position != s.Length)
                        {
                            // The pack starts with an Int32 version. Only version 1 is read; any
                            // other version gives an empty set.
                            int version = br.ReadInt32();
                            if (version == 1)
                            {
                                // Each record holds, in order: a length-prefixed UTF-8 hash, a
                                // follow tag (invariant culture only), the message, and the
                                // plurals. Each length is an Int32.
                                while (s.Position != s.Length)
                                {
                                    // message id
                                    int length = br.ReadInt32();
                                    byte[] bytes1 = br.ReadBytes(length);
                                    string hash = Encoding.UTF8.GetString(bytes1);

                                    // Only the invariant pack carries the follow-tag field.
                                    // Reading it for other cultures would misalign every later
                                    // record.
                                    if (CultureInfo.InvariantCulture == culture)
                                    {
                                        // follow tag
                                        length = br.ReadInt32();
                                        if (0 < length)
                                        {
                                            // Loading the invariant culture a second time sets the
                                            // same hashes again.
                                            followTags[hash] = Encoding.UTF8.GetString(br.ReadBytes(length));
                                        }
                                    }

                                    // message
                                    length = br.ReadInt32();
                                    bytes1 = br.ReadBytes(length);
                                    string message = Encoding.UTF8.GetString(bytes1);

                                    // plurals
                                    length = br.ReadInt32();
                                    // A negative plural length marks a message with no plurals.
                                    // Zero stores an empty plural string.
                                    if (0 <= length)
                                    {
                                        string plurals = 0 == length ? string.Empty : Encoding.UTF8.GetString(br.ReadBytes(length));
                                        set.Add(hash, message, plurals);
                                    }
                                    else
                                    {
                                        set.Add(hash, message);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return set;
        }

        public IDictionary<string, string> GetFollowTags()
        {
            // in case the loader has not yet been exposed to any loaded languages we just load the invariant to get the correct inheritance!
            if (0 >= this.followTags.Count)
            {
                this.GetStrings(CultureInfo.InvariantCulture);
            }

            return this.followTags;
        }
    }
}
