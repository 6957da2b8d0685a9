namespace Life.Model.Remote {
    using Common.Serialization;
    using System;

    /// <summary>
    /// 요청 데이터 컨테이너.
    /// </summary>
    public struct RequestDataContainer : ICloneable {
        /// <summary>
        /// 요청 번호.
        /// </summary>
        [Property("i")]
        public int Index;
        /// <summary>
        /// 타임 스탬프.
        /// </summary>
        [Property("t")]
        public int TimeStamp;
        /// <summary>
        /// 계정 식별자.
        /// </summary>
        [Property("aid")]
        public string AccountId;
        /// <summary>
        /// 디바이스 고유 식별자.
        /// </summary>
        [Property("uid")]
        public string UniqueDeviceId;
        /// <summary>
        /// 세션 식별자.
        /// </summary>
        [Property("sid")]
        public string SessionId;
        /// <summary>
        /// 응용 프로그램 해시.
        /// </summary>
        [Property("h")]
        public string AppHash;
        /// <summary>
        /// 데이터.
        /// </summary>
        [Property("data")]
        public IRequestData[] Data;

        /// <summary>
        /// 현재 개체의 복제본을 생성한다.
        /// </summary>
        /// <returns>새로운 개체.</returns>
        public object Clone() {
            return this.MemberwiseClone();
        }
    }
}
