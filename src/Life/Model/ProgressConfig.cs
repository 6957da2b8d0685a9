/*
 * Holds the progress-file settings: the naming scheme for container entries, which preference
 * settings identify owners, how many backups to keep, and the 16-byte key pairs used to sign and
 * decrypt progress data. AddEncryptionPair derives each pair from strings and keeps the pairs in
 * insertion order. The packer signs with the first pair and tries every pair in turn when
 * decrypting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using Common.Linq;
using Common.Serialization;
using Common.Utility;
using Ionic.Crc;
using Ionic.Zip;
using Ionic.Zlib;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Life.Model
{
    /// <summary>
    /// ビヘイビアツリーによる進行セーブデータの読み込み、及び保存を行うモジュール。
    /// </summary>
    public sealed class ProgressConfig
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _instanceId;

        /// <summary>
        /// Set only through the constructor argument; it cannot change afterwards.
        /// </summary>
        public int VersionCode
        {
            get { return _instanceId; }
            private set { _instanceId = value; }
        }

        /// <summary>
        /// {0} is the entry index padded to three digits and {1} is the suffix, so index 7 with
        /// ".data" gives "progress_007.data". Readers cut entry names at the last ';' to find
        /// sibling entries.
        /// </summary>
        public string DefaultFileFormat = "progress_{0:D3}{1}";

        public string DefaultMetaSuffix = ";meta";

        public string DefaultDataSuffix = ".data";

        public string DefaultPreferenceSuffix = ";pref";

        public string DefaultSignatureSuffix = ";sig";

        /// <summary>
        /// 拡張子は付けない（呼び出し元が付ける）
        /// </summary>
        public string DefaultContainerSuffix = ";container";

        /// <summary>
        /// 生成した端末とユーザーの関連付けに使用する情報を決定します。
        /// </summary>
        public Setting PrivateOwnerSetting = Setting.AccountId;

        /// <summary>
        /// クラウド上のユーザーとの関連付けを行っている場合に使用する情報を決定します。
        /// </summary>
        public Setting PublicOwnerSetting = Setting.ContactId;

        private static readonly byte[] saltKey = Encoding.UTF8.GetBytes("SALT_KEY_PLACEHOLDER");

        private static readonly byte[] saltIV = Encoding.UTF8.GetBytes("SALT_IV_PLACEHOLDER");

        /// <summary>
        /// Order matters: the first pair signs, and all pairs are tried in this order when
        /// decrypting.
        /// </summary>
        internal readonly ICollection<EncryptionPair> EncryptionPairs = new List<EncryptionPair>();

        /// <summary>
        /// 進行データのバックアップファイルの最大数を指定します。
        /// これを超えると古いバックアップから削除を行います。
        /// </summary>
        public ushort Rotations = 10;

        public ProgressConfig(int instanceId)
        {
            this.VersionCode = instanceId;
        }

        #region Setting

        /// <summary>
        /// Each string is stretched with Rfc2898DeriveBytes (PBKDF2) and the matching fixed salt
        /// into 16 bytes. A null or empty argument leaves that half of the pair null, and the pair
        /// is added anyway.
        /// </summary>
        public void AddEncryptionPair(string key, string iv)
        {
            var e = new EncryptionPair();

            if (!string.IsNullOrEmpty(key))
            {
                var keyByte = new Rfc2898DeriveBytes(key, saltKey);
                e.Key = keyByte.GetBytes(16);
            }

            if (!string.IsNullOrEmpty(iv))
            {
                var ivByte = new Rfc2898DeriveBytes(iv, saltIV);
                e.IV = ivByte.GetBytes(16);
            }

            this.EncryptionPairs.Add(e);
        }

        internal sealed class EncryptionPair
        {
            private byte[] key;
            private byte[] iv;

            internal byte[] Key
            {
                get { return key; }
                set
                {
                    // Rejects any array that is not exactly 16 bytes long, so both derived halves
                    // always satisfy it.
                    if (value.Length != 16) throw new ArgumentException("keyは16byte配列である必要があります");
                    this.key = value;
                }
            }

            internal byte[] IV
            {
                get { return iv; }
                set
                {
                    if (value.Length != 16) throw new ArgumentException("ivは16byte配列である必要があります");
                    this.iv = value;
                }
            }
        }
        #endregion
    }
}
