namespace Life.Model.Remote {
    using Common.Serialization;
    using Life.Model.Remote;
    using System;

    /// <summary>
    /// 파일 데이터를 요청한다.
    /// </summary>
    public sealed class BinaryData : IRequestData {
        private readonly string dataType;

        /// <summary>
        /// 파일 분할 방식.
        /// </summary>
        public enum BinaryFragmentation {
            /// <summary>
            /// 전체 파일 다운로드.
            /// </summary>
            Full = 0,
            /// <summary>
            /// 분할 파일 다운로드.
            /// </summary>
            Partial,
            /// <summary>
            /// 분할+차분 파일 다운로드.
            /// </summary>
            Diff,
        }

        /// <summary>
        /// 파일 분할 방식.
        /// </summary>
        [Property("frg")]
        public BinaryFragmentation Fragmentation;
        /// <summary>
        /// 파일 체크섬.
        /// </summary>
        [Property("md5")]
        public string FileHash;
        /// <summary>
        /// 데이터 값.
        /// </summary>
        [Property("val")]
        public long Value;
        /// <summary>
        /// 부가적인 정보.
        /// </summary>
        [Property("nfo")]
        public string MetaInfo;

        /// <summary>
        /// 새로운 <see cref="BinaryData"/>를 초기화한다.
        /// </summary>
        /// <param name="fileType">파일 형식.</param>
        public BinaryData(string fileType) {
            // Checked here because the URI getter would otherwise throw later, inside the sending
            // thread.
            if (fileType == null)
                throw new System.ArgumentNullException("fileType");

            this.dataType = fileType;
        }

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            // Lower-cased with the invariant culture so the URI does not depend on the device
            // locale, and so "Map" and "map" fall into the same queue.
            get { return "/?resource=" + dataType.ToLowerInvariant(); }
        }

        #endregion
    }

    /// <summary>
    /// 부킹 프로모션 데이터를 요청한다.
    /// </summary>
    public sealed class BookingPromosData : IRequestData {
        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?bookingpromos"; }
        }
        #endregion
    }

    /// <summary>
    /// 프로토콜의 친구 목록 요청 데이터.
    /// </summary>
    public sealed class FriendListData : IRequestData {
        /// <summary>
        /// 오프셋.
        /// </summary>
        [Property("off")]
        public int Offset;
        /// <summary>
        /// 개수 제한.
        /// </summary>
        [Property("lim")]
        public int Limit;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?friendlist"; }
        }

        #endregion
    }

    /// <summary>
    /// 구입 승인을 요청한다.
    /// </summary>
    public sealed class PurchaseMandateData : IRequestData {
        /// <summary>
        /// 패키지.
        /// </summary>
        [Property("pkg")]
        public string Package;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?purchasemandate"; }
        }

        #endregion
    }

    /// <summary>
    /// 구입 검증을 요청한다.
    /// </summary>
    public sealed class PurchaseVerifyData : IRequestData {
        /// <summary>
        /// 구입 데이터.
        /// </summary>
        [Property("pd")]
        public string PurchaseDataBase64;
        /// <summary>
        /// 서명.
        /// </summary>
        [Property("sig")]
        public string Signature;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?purchaseverify"; }
        }

        #endregion
    }

    /// <summary>
    /// 세션 데이터를 요청한다.
    /// </summary>
    public sealed class SessionData : IRequestData {
        /// <summary>
        /// 레벨.
        /// </summary>
        [Property("lv")]
        public long Level;
        /// <summary>
        /// 소프트 화폐 증감량.
        /// </summary>
        [Property("sc")]
        public long SoftCurrencyAmount;
        /// <summary>
        /// 하드 화폐 증감량.
        /// </summary>
        [Property("hc")]
        public long HardCurrencyAmount;
        /// <summary>
        /// 자원 증감량.
        /// </summary>
        [Property("mt")]
        public long MaterialResourceAmount;
        /// <summary>
        /// 로컬 틱.
        /// </summary>
        [Property("clt")]
        public long ClientLocalTicks;
        /// <summary>
        /// 언어.
        /// </summary>
        [Property("lng")]
        public string Language;
        /// <summary>
        /// 광고 식별자.
        /// </summary>
        [Property("adid")]
        public string AdvertiserId;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?session"; }
        }

        #endregion
    }

    /// <summary>
    /// 지원 인증 번호를 요청한다.
    /// </summary>
    public sealed class SupportCodeData : IRequestData {
        /// <summary>
        /// 코드.
        /// </summary>
        [Property("code")]
        public string SupportCode;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?supportcode"; }
        }

        #endregion
    }

    /// <summary>
    /// 지원 진행 상황 데이터를 요청한다.
    /// </summary>
    public sealed class SupportProgressData : IRequestData {
        /// <summary>
        /// 파일.
        /// </summary>
        [Property("f")]
        public string File;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?supportprogress"; }
        }

        #endregion
    }

    /// <summary>
    /// 지원 고객센터 티켓 데이터를 요청한다.
    /// </summary>
    public sealed class SupportTicketData : IRequestData {
        /// <summary>
        /// 종류.
        /// </summary>
        [Property("t")]
        public string Type = "default";

        /// <summary>
        /// 언어.
        /// </summary>
        [Property("lng")]
        public string Language = "ko";

        /// <summary>
        /// 메시지.
        /// </summary>
        [Property("msg")]
        public string Message;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?supportticket"; }
        }

        #endregion
    }
}
