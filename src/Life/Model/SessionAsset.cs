namespace Life.Model {
    using Common.Serialization;

    /// <summary>
    /// Session asset.
    /// </summary>
    public sealed class SessionAsset {
        /// <summary>
        /// Standing.
        /// </summary>
        public enum UserStanding {
            /// <summary>
            /// Banned.
            /// </summary>
            Banned = -2,

            /// <summary>
            /// Suspect.
            /// </summary>
            Suspect = -1,

            /// <summary>
            /// Good.
            /// </summary>
            Good = 0,

            /// <summary>
            /// Developer.
            /// </summary>
            Developer = 1,
        }

        /// <summary>
        /// Values are signed and Good is 0, so an unset or missing field reads as Good; negative
        /// values mark restricted users.
        /// </summary>
        [Property("s")]
        public UserStanding Standing { get; private set; }

        /// <summary>
        /// Gets the build version value.
        /// </summary>
        [Property("b")]
        public int BuildVersion { get; private set; }

        /// <summary>
        /// Gets the code version value.
        /// </summary>
        [Property("cvc")]
        public int CodeVersion { get; private set; }

        /// <summary>
        /// Gets the secret asset download URI.
        /// </summary>
        [Property("suri")]
        public string SecretAssetUri { get; private set; }

        /// <summary>
        /// Gets the asset download URI.
        /// </summary>
        [Property("furi")]
        public string FrameworkAssetUri { get; private set; }

        /// <summary>
        /// Gets the client value.
        /// </summary>
        [Property("cid")]
        public string ClientId { get; private set; }

        /// <summary>
        /// Gets the identifier of the CDN site to select.
        /// </summary>
        [Property("cc")]
        public string RegionCode { get; private set; }
    }
}
