/*
 * Implements the cloud storage contract by keeping sign-in state and options in the
 * SettingManager, without contacting any storage service. An in-memory flag (AppleCloudLoggedIn,
 * read by SignedIn) sits beside a persisted one (read by LoggedIn). SignIn copies the in-memory
 * value into the settings, and SignOut clears both. The nested JCloudState holds one file transfer
 * and runs it as a coroutine that raises the parent's completion events.
 */
using System;
using System.Collections;
using Life.Model;

namespace Life.Unity.Model
{
    using Prinolin;
    public class AppleCloudStorage : ICloudStorageImplementor
    {
        private readonly SettingManager settingManager;
        public bool AppleCloudLoggedIn { get; private set; }
        public event EventHandler UploadComplete;
        public event EventHandler DownloadComplete;

        public AppleCloudStorage(SettingManager settingManager)
        {
            this.settingManager = settingManager;
        }

        /// <summary>
        /// Writes the current in-memory flag to the setting and passes that same value to callback.
        /// requestLogin does not change the outcome, so a new instance, whose flag starts false,
        /// reports false.
        /// </summary>
        public void SignIn(bool requestLogin, Action<bool> callback)
        {
            this.settingManager.Set(Setting.AppleCloudLoggedIn, AppleCloudLoggedIn);

            callback(AppleCloudLoggedIn);
        }

        public void SignOut()
        {
            AppleCloudLoggedIn = false;
            this.settingManager.Set(Setting.AppleCloudLoggedIn, false);
        }

        public bool Enabled
        {
            get
            {
                // The unboxing cast throws if the setting holds null or a value that is not a
                // bool.
                return (bool)this.settingManager.Get(Setting.AppleCloudToggle);
            }
        }

        /// <summary>
        /// Reads the persisted flag, which can differ from SignedIn: a fresh instance starts with
        /// SignedIn false while LoggedIn still returns whatever was stored earlier.
        /// </summary>
        public bool LoggedIn
        {
            get
            {
                return (bool)this.settingManager.Get(Setting.AppleCloudLoggedIn);
            }
        }

        public bool SignedIn
        {
            get
            {
                return AppleCloudLoggedIn;
            }
        }

        public bool Online
        {
            get
            {
                return true;
            }
        }

        public string Identifier
        {
            get
            {
                return this.settingManager.Get(Setting.AppleCloudIdentifier) as string;
            }

            // Assigning any identifier, including null, also switches the toggle on, so Enabled
            // returns true afterwards.
            set
            {
                this.settingManager.Set(Setting.AppleCloudToggle, true);
                this.settingManager.Set(Setting.AppleCloudIdentifier, value);
            }
        }

        public string Id
        {
            get
            {
                return string.Empty;
            }
        }

        public void Upload(string fileName, byte[] data, object state, Func<byte[], byte[], byte[]> encryptor)
        {
        }

        public void Download(string fileName, object state)
        {
        }

        private string Fix(string identifier)
        {
            return UnityEngine.SystemInfo.deviceUniqueIdentifier == identifier ? "B0F8A8FB" : identifier;
        }

        /// <summary>
        /// Captures one transfer's parent, payload, file name and caller state so a coroutine can
        /// finish the transfer across frames and report through the parent's events.
        /// </summary>
        sealed class JCloudState
        {
            private readonly AppleCloudStorage parent;
            private readonly byte[] data;
            private readonly string fileName;
            private readonly object state;

            public JCloudState(AppleCloudStorage parent, byte[] data, string fileName, object state)
            {
                this.parent = parent;
                this.data = data;
                this.fileName = fileName;
                this.state = state;
            }

            /// <summary>
            /// Yields once per frame until the write finishes, and success is false only when the
            /// writer reports an error. The event is raised with this object, not the parent, as
            /// sender.
            /// </summary>
            public IEnumerator Upload()
            {
                bool success = true;
                var writer = JCloudDocument.FileWriteAllBytes(this.fileName, this.data);
                while (!writer.finished)
                {
                    yield return null;
                }
                if (writer.error.HasValue)
                    success = false;
                if (this.parent.UploadComplete != null)
                    this.parent.UploadComplete(this, new CloudUploadEventArgs { Success = success, State = this.state });
            }

            /// <summary>
            /// Success is derived from the result, so a read that finishes without error but whose
            /// result is not a byte[] still reports failure, with null Bytes.
            /// </summary>
            public IEnumerator Download()
            {
                byte[] result = null;
                var reader = JCloudDocument.FileReadAllBytes(this.fileName);
                while (!reader.finished)
                {
                    yield return null;
                }
                if (!reader.error.HasValue)
                    result = reader.result as byte[];
                if (this.parent.DownloadComplete != null)
                    this.parent.DownloadComplete(this, new CloudDownloadEventArgs { Success = result != null, State = this.state, Bytes = result });
            }
        }
    }
}
