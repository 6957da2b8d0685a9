namespace Life.Model.Remote {
    using Common.Serialization;
    using System;

    /// <summary>
    /// Represents a request asset.
    /// </summary>
    public struct RequestAsset : ICloneable {
        /// <summary>
        /// Gets or sets the check sum.
        /// </summary>
        [Property("cs")]
        public string CheckSum;

        /// <summary>
        /// Gets or sets the version code.
        /// </summary>
        [Property("vc")]
        public int VersionCode;

        /// <summary>
        /// Gets or sets the version name.
        /// </summary>
        [Property("vn")]
        public string VersionName;

        /// <summary>
        /// Gets or sets the data container.
        /// </summary>
        [Property("cont")]
        public string DataContainer;

        /// <summary>
        /// Create a new clone.
        /// </summary>
        /// <returns>Clone for shallow copy.</returns>
        public object Clone() {
            return this.MemberwiseClone();
        }
    }
}
