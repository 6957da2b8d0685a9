namespace Life.Model.Remote {
    using Common.Serialization;

    /// <summary>
    /// 프로토콜의 친구 데이터.
    /// </summary>
    public sealed class FriendAsset {
        /// <summary>
        /// 네트워크 식별자.
        /// </summary>
        [Property("nw")]
        public string Network { get; private set; }

        /// <summary>
        /// 네트워크 계정 식별자.
        /// </summary>
        [Property("nid")]
        public string NetworkId { get; private set; }

        /// <summary>
        /// 클라이언트 계정 식별자.
        /// </summary>
        [Property("cid")]
        public string ClientId { get; private set; }

        /// <summary>
        /// 온라인 상태.
        /// </summary>
        [Property("on")]
        public bool IsOnline { get; private set; }

        /// <summary>
        /// 레벨.
        /// </summary>
        [Property("lv")]
        public long Level { get; private set; }
    }
}
