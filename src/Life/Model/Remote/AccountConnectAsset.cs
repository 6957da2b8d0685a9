namespace Life.Model.Remote {
    using Common.Serialization;

    /// <summary>
    /// 프로토콜의 계정 연결 데이터.
    /// </summary>
    public sealed class AccountConnectAsset {
        /// <summary>
        /// 결과.
        /// </summary>
        [Property("res")]
        public bool Result { get; private set; }

        /// <summary>
        /// 네트워크 식별자.
        /// </summary>
        [Property("nw")]
        public string Network { get; private set; }

        /// <summary>
        /// 계정 식별자.
        /// </summary>
        [Property("aid")]
        public string AccountId { get; private set; }

        /// <summary>
        /// 네트워크 계정 식별자.
        /// </summary>
        [Property("cid")]
        public string ConnectionId { get; private set; }

        /// <summary>
        /// 모드.
        /// </summary>
        [Property("act")]
        public string Action { get; private set; }
    }
}
