/*
 * Packs one or more data streams into a single zip container and reads them back as packages. For
 * each input, Pack writes four entries whose names come from the config's file format and the
 * input's index: the serialized meta, a signature computed from that meta JSON, the serialized
 * preferences and the raw data. Unpack scans the entries ending in the meta suffix and rebuilds
 * the sibling names by cutting the meta name at its last ';'. It then copies the data into memory,
 * fills the owners from the preferences, and either checks the stored signature or, when there is
 * none, tries each configured key pair to decrypt the data. Both directions share one static JSON
 * handler with case-insensitive options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Common.Linq;
using Common.Serialization;
using Common.Utility;
using Ionic.Crc;
using Ionic.Zip;
using Ionic.Zlib;

namespace Life.Model.Progress
{
    internal static class SignaturePacker
    {
        /// <summary>
        /// Built once in the static constructor and shared by Pack and Unpack, so both sides
        /// serialize and deserialize with the same options.
        /// </summary>
        private static readonly JsonHandler json;
        /// <summary>
        /// Zip compression level used only when Pack is asked to compress; the static constructor
        /// sets it to Level7.
        /// </summary>
        private static readonly CompressionLevel Compression;

        /// <summary>
        /// Returns a new MemoryStream rewound to position 0, which the caller owns. The same meta
        /// and preferences objects are written for every input, and only meta.ContentHash changes
        /// per input, so afterwards the caller's meta holds the last input's hash.
        /// </summary>
        public static Stream Pack(ProgressConfig config, ProgressMeta meta, IList<ProgressPreferenceItem> preferences, bool compress, params Stream[] inputStreams)
        {
            using (var container = new ZipFile())
            {
                for (var index = 0; index < inputStreams.Length; index++)
                {
                    var input = inputStreams[index];
                    // Rewinds before hashing so the hash covers the whole stream rather than
                    // whatever earlier reads left unread.
                    if (input.CanSeek)
                        input.Position = 0;

                    meta.ContentHash = HashHelper.A(input);

                    // With the default format "progress_{0:D3}{1}" and suffix ";sig", index 2
                    // gives "progress_002;sig". The meta, data and pref names differ only in their
                    // suffix, and Unpack relies on that.
                    var signatureFileName = string.Format(config.DefaultFileFormat, index, config.DefaultSignatureSuffix);
                    var metaFileName = string.Format(config.DefaultFileFormat, index, config.DefaultMetaSuffix);
                    var dataFileName = string.Format(config.DefaultFileFormat, index, config.DefaultDataSuffix);
                    var prefFileName = string.Format(config.DefaultFileFormat, index, config.DefaultPreferenceSuffix);

                    container.AlternateEncodingUsage = ZipOption.AsNecessary;
                    // Set on every pass of the loop, but always to the same value, so all entries
                    // share one compression level.
                    container.CompressionLevel = compress ? Compression : CompressionLevel.None;

                    // metaデータをjson化
                    var metaJson = json.Serialize(meta);
                    // The signature is computed from this exact JSON text, so the reader must
                    // verify against the entry text it reads, not against a re-serialized object.
                    container.AddEntry(metaFileName, metaJson);

                    // シグネチャを計算
                    container.AddEntry(signatureFileName, ComputeSignature(config, metaJson));

                    // prefをjson化
                    var prefJson = json.Serialize(preferences);
                    container.AddEntry(prefFileName, prefJson);

                    // Rewound again because the hash call above consumed the stream. The zip
                    // library reads the data when Save runs, so the input must stay open until
                    // then.
                    input.Position = 0;
                    container.AddEntry(dataFileName, input);
                }

                var result = new MemoryStream();
                // Entries added from streams are read at this point, inside the using block,
                // before the container is disposed.
                container.Save(result);
                result.Position = 0;
                return result;
            }
        }

        /// <summary>
        /// Returns one Package per meta entry, in entry order. It throws InvalidSignatureException
        /// on the first signature mismatch, so nothing is returned even if earlier entries were
        /// valid. It rethrows the last decryption error when no key pair works.
        /// </summary>
        public static ICollection<Package> Unpack(ProgressConfig config, Stream container)
        {
            using (var zip = ZipFile.Read(container))
            {
                var packages = new List<Package>();

                // metaのみを走査します
                foreach (var metaEntry in zip.Entries.Where(a => a.FileName.EndsWith(config.DefaultMetaSuffix)))
                {
                    // Cutting at the last ';' turns "progress_002;meta" into "progress_002", and
                    // each suffix is appended to that, for example "progress_002.data" for the
                    // data entry.
                    var signatureFileName = metaEntry.FileName.Substring(0, metaEntry.FileName.LastIndexOf(';')) + config.DefaultSignatureSuffix;
                    var prefFileName = metaEntry.FileName.Substring(0, metaEntry.FileName.LastIndexOf(';')) + config.DefaultPreferenceSuffix;
                    var dataFileName = metaEntry.FileName.Substring(0, metaEntry.FileName.LastIndexOf(';')) + config.DefaultDataSuffix;
                    
                    var signatureEntry = zip.Entries.FirstOrDefault(a => a.FileName == signatureFileName);
                    var prefEntry = zip.Entries.FirstOrDefault(a => a.FileName == prefFileName);
                    
                    using (var metaReader = new StreamReader(metaEntry.OpenReader()))
                    {
                        var metaJson = metaReader.ReadToEnd();
                        // The text is rewritten before it is deserialized, and the signature check
                        // further down also compares against this rewritten text.
                        metaJson = metaJson.Replace(VIPプルコード.VIPPURO.BB(), VIPプルコード.VIPPURO.Ba());

                        // jsonをprogressMetaに変換
                        var meta = json.Deserialize<ProgressMeta>(metaJson, null);

                        var dataEntry = zip.Entries.FirstOrDefault(a => a.FileName == dataFileName);

                        // データチェックシーケンス
                        var memory = new MemoryStream();
                        // The data entry is copied into a MemoryStream so it can be hashed and
                        // then rewound for decryption attempts. This copy becomes the package's
                        // DataStream.
                        using (var reader = dataEntry.OpenReader())
                        {
                            // ハッシュチェック用に
                            StreamHelper.Copy(reader, memory, true);
                            memory.Flush();
                            memory.Position = 0;
                        }


                        var prefeList = new List<ProgressPreferenceItem>();

                        // Preferences are optional; without the entry the package gets an empty
                        // list.
                        if (prefEntry != null)
                        {
                            // Any failure while reading or parsing preferences, or while copying
                            // owners from them, is swallowed and leaves an empty list. Owners
                            // already copied onto meta before the failure stay set.
                            try
                            {
                                using (var prefReader = new StreamReader(prefEntry.OpenReader()))
                                {
                                    // jsonをProgressPreferenceItemのリストに変換
                                    var prefJson = prefReader.ReadToEnd();
                                    prefeList = json.Deserialize<List<ProgressPreferenceItem>>(prefJson, null);
                                }

                                // Owner items are found by matching each item's Index to the
                                // integer value of the configured Setting. A value that is not a
                                // string becomes null.
                                var publicInfo = prefeList.FirstOrDefault(a => a.Index == (int) config.PublicOwnerSetting);
                                var privateInfo = prefeList.FirstOrDefault(a => a.Index == (int) config.PrivateOwnerSetting);

                                if (publicInfo != null)
                                    meta.PublicOwner = publicInfo.Value as string;

                                if (privateInfo != null)
                                    meta.PrivateOwner = privateInfo.Value as string;
                            }
                            catch (Exception)
                            {
                                prefeList = new List<ProgressPreferenceItem>();
                            }
                        }

                        // DataHash is taken from the data exactly as stored in the container,
                        // before any decryption below.
                        var package = new Package
                        {
                            Meta = meta,
                            DataHash = HashHelper.A(memory),
                            Preferences = prefeList,
                            DataStream = memory
                        };

                        // 署名チェック

                        if (signatureEntry != null)
                        {
                            using (var signatureReader = new StreamReader(signatureEntry.OpenReader()))
                            {
                                var signature = signatureReader.ReadToEnd();

                                // The comparison ignores case. The expected value is recomputed
                                // with ComputeSignature from the same rewritten meta text.
                                if (string.Compare(signature, ComputeSignature(config, metaJson), true) != 0)
                                    throw new InvalidSignatureException();
                            }
                        }
                        // 署名ファイルがない場合はデータファイルの複合化を試みる
                        else
                        {
                            MemoryStream decryptedStream = null;
                            Exception lastException = null;

                            // Key pairs are tried in the order they were added, and the first
                            // decryption that does not throw wins. After a failure the memory
                            // stream is rewound so the next attempt reads from the start.
                            foreach (var encryption in config.EncryptionPairs)
                            {
                                try
                                {
                                    // 暗号化ファイルだった場合複合化してから保存
                                    decryptedStream = EncryptHelper.Decrypt(memory, encryption.Key, encryption.IV);
                                    break;
                                }
                                catch (Exception err)
                                {
                                    memory.Position = 0;
                                    lastException = err;
                                }
                            }

                            // 複合化出来なかったら丸投げ

                            if (decryptedStream == null && lastException != null)
                            {
                                // Reached only when every pair threw; the error reported is the
                                // one from the last pair tried.
                                throw lastException;
                            }

                            package.DataStream = decryptedStream;
                        }

                        packages.Add(package);
                    }
                }

                return packages;
            }
        }

        /// <summary>
        /// The signature is the Base64 of HashHelper.a applied to the meta JSON. When at least one
        /// key pair exists, the UTF-8 bytes of that hash are first encrypted with the first pair,
        /// so writer and reader must share the same first pair to agree.
        /// </summary>
        private static string ComputeSignature(ProgressConfig config, string metaJson)
        {
            var encryptionPair = config.EncryptionPairs.FirstOrDefault();
            if (encryptionPair != null)
            {
                return Convert.ToBase64String(EncryptHelper.Encrypt(Encoding.UTF8.GetBytes(HashHelper.a(metaJson)),
                    encryptionPair.Key, encryptionPair.IV));
            }

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(HashHelper.a(metaJson)));
        }

        #region XPrintProgressResultPackage

        /// <summary>
        /// 進行データの読み込み結果を保持するクラスです。
        /// </summary>
        internal sealed class Package
        {
            public ProgressMeta Meta;

            public IList<ProgressPreferenceItem> Preferences;

            /// <summary>
            /// Holds the in-memory copy of the data entry, or the decrypted stream when the
            /// container has no signature entry.
            /// </summary>
            public Stream DataStream;
            /// <summary>
            /// Hash of the data as stored, computed before any decryption.
            /// </summary>
            public string DataHash;
        }
        #endregion

        static SignaturePacker()
        {
            var options = new JsonOptions();
            options.IgnoreCase(true);
            json = new JsonHandler(options);
            Compression = CompressionLevel.Level7;
        }
    }
}
