/*
 * Holds the state a behaviour tree reads and writes while saving and loading progress: cloud
 * flags, save and load attempt counters, whether a backup exists, the load results and the last
 * exception. It wraps an optional cloud implementor. Without one, the owner check passes, the
 * local owner is available and cloud lookups complete at once with a null event. Assigning
 * Exception, even to null, marks the actor completed, so IsCompleted becomes true only after some
 * step has stored its result that way.
 */
using System;
using System.Diagnostics;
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
    /// このクラスをビヘイビアツリーのルートに設定します。
    /// このクラスを設定したビヘイビアツリーは、進行データのセーブ・ロードを行う事ができます。
    /// 
    /// このクラスの主な責務は、進行データを変換して、適切な形のストリームを渡す事です。
    /// 進行データのファイル名やその形式を決定するのはこのクラスです。
    /// </summary>
    public sealed class ProgressBehaviourActor : IBehaviourActor
    {
        /// <summary>
        /// May be null; every member checks for null before calling it, and null is treated as
        /// having no cloud at all.
        /// </summary>
        private readonly ICloudStorageImplementor cloudImplementor;

        /// <summary>
        /// クラウドへ保存するかどうか。
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isUseCloudStorage;

        /// <summary>
        /// クラウド保存が有効化かどうか。
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? isEnableCloudStorage;

        /// <summary>
        /// Nullable so that "not yet determined" can be told apart from true and false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? isAvailableCloudStorage;

        /// <summary>
        /// Plain counter; nothing in this class increments it, so callers keep it up to date.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int claudSaveAttemptCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int cloudLoadAttemptCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool fileBackupExists;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Exception _exception;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProgressMeta loadResult;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProgressMeta cloudResult;

        public ProgressBehaviourActor(ICloudStorageImplementor cloud)
        {
            this.cloudImplementor = cloud;

            // Cloud use is switched on when there is no implementor or the implementor is not
            // logged in; otherwise it stays false until someone sets it.
            if ((cloudImplementor == null) || (!(cloudImplementor.LoggedIn)))
            {
                this.IsUseCloudStorage = true;
            }
        }

        public bool IsUseCloudStorage
        {
            get { return this.isUseCloudStorage; }
            set { this.isUseCloudStorage = value; }
        }

        public bool? IsEnableCloudStorage
        {
            get { return this.isEnableCloudStorage; }
            set { this.isEnableCloudStorage = value; }
        }

        public bool? IsAvailableCloudStorage
        {
            get { return this.isAvailableCloudStorage; }
            set { this.isAvailableCloudStorage = value; }
        }

        public int ClaudSaveAttemptCount
        {
            get { return this.claudSaveAttemptCount; }
            set { this.claudSaveAttemptCount = value; }
        }

        public int CloudLoadAttemptCount
        {
            get { return this.cloudLoadAttemptCount; }
            set { this.cloudLoadAttemptCount = value; }
        }

        public bool IsBackupFileExists
        {
            get { return this.fileBackupExists; }
            set { this.fileBackupExists = value; }
        }

        public Exception Exception
        {
            get { return this._exception; }
            // The only place that sets completed, and nothing here resets it, so a step signals it
            // has finished by assigning its result through this property.
            set { this._exception = value; this.completed = true; }
        }

        // Set once the adopt step stores its result (the exception, possibly null).
        private bool completed;
        public bool IsCompleted() { return this.completed; }

        public ProgressMeta LoadResult
        {
            get { return this.loadResult; }
            set { this.loadResult = value; }
        }

        public ProgressMeta CloudResult
        {
            get { return this.cloudResult; }
            set { this.cloudResult = value; }
        }

        public bool IsAvailableLocalOwner
        {
            get
            {
                // The local owner is available when there is no cloud or the cloud reports Online.
                var result = (cloudImplementor == null) || (cloudImplementor.Online);
                return result;
            }
        }

        public string PublicOwner
        {
            get
            {
                var result = cloudImplementor == null ? string.Empty : cloudImplementor.Identifier;
                return result;
            }
        }

        /// <summary>
        /// Passes when there is no cloud or no stored Identifier. Otherwise the stored Identifier
        /// must equal the signed-in Id, so Identifier "x" with Id "y" fails.
        /// </summary>
        public bool IsValidPublicOwner()
        {
            if ((cloudImplementor == null) || (string.IsNullOrEmpty(this.PublicOwner)))
                return true;

            return this.PublicOwner == cloudImplementor.Id;
        }

        /// <summary>
        /// クラウドデータの検索を行う
        /// </summary>
        /// <param name="asynclonousTarget">取得するクラウドへの参照</param>
        /// <param name="callback">コールバック</param>
        public void FindCloudData(bool asynclonousTarget, Action<IBehaviourTreeEvent> callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            // Without a cloud the callback runs synchronously. With a cloud it runs from SignIn's
            // callback, always with a null event, and the value SignIn passes is ignored.
            if (cloudImplementor == null)
                callback(null);
            else
                cloudImplementor.SignIn(asynclonousTarget, u => callback(null));
        }

        /// <summary>
        /// クラウドデータとの連携を強制的に解除します。
        /// </summary>
        public void ClearCloudData()
        {
            if (cloudImplementor != null)
            {
                cloudImplementor.SignOut();
            }
        }

        /// <summary>
        /// ローカルのデータを、現在連携しているクラウドデータに上書き保存します。
        /// </summary>
        public void ForceOverwriteOnCloud()
        {
            if (cloudImplementor != null)
                // 現在ログインしているユーザー名をクラウドに時指定する
                cloudImplementor.Identifier = cloudImplementor.Id ?? string.Empty;
        }

        /// <summary>
        /// クラウドに紐付けているローカルユーザーの情報を抹消します。
        /// </summary>
        public void ClearCloudPublicOwner()
        {
            if (cloudImplementor != null)
                cloudImplementor.Identifier = string.Empty;
        }

        #region override object

        /// <summary>
        /// デバッグ出力に使用します。
        /// </summary>
        public override string ToString()
        {
            // Covers only the flags and counters; the exception, the load results and the
            // completion state are left out.
            var buffer = new StringBuilder();
            buffer.AppendFormat("IsUseCloudStorage : {0}\n", IsUseCloudStorage);
            buffer.AppendFormat("IsEnableCloudStorage : {0}\n", IsEnableCloudStorage);
            buffer.AppendFormat("ClaudSaveAttemptCount : {0}\n", ClaudSaveAttemptCount);
            buffer.AppendFormat("CloudLoadAttemptCount : {0}\n", CloudLoadAttemptCount);
            buffer.AppendFormat("IsBackupFileExists : {0}\n", IsBackupFileExists);
            buffer.AppendFormat("IsAvailableCloudStorage : {0}\n", IsAvailableCloudStorage);

            return buffer.ToString();
        }

        #endregion
    }
}
