namespace Life.Model.Remote {
    using Common.Serialization;
    using Life.Model.Remote;
    using System;

    /// <summary>
    /// 프로토콜의 계정 요청 데이터.
    /// </summary>
    public sealed class AccountCodeData : IRequestData {
        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?accountcode"; }
        }

        #endregion
    }

    /// <summary>
    /// 프로토콜의 계정 연결 요청 데이터.
    /// </summary>
    public sealed class AccountConnectData : IRequestData {
        /// <summary>
        /// 네트워크 식별자.
        /// </summary>
        [Property("nw")]
        public string Network;
        /// <summary>
        /// 액세스 토큰.
        /// </summary>
        [Property("tok")]
        public string Token;
        /// <summary>
        /// 연결 액션.
        /// </summary>
        [Property("act")]
        public string Action;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?accountconnect"; }
        }

        #endregion
    }

    /// <summary>
    /// 프로토콜의 계정 신규 요청 데이터.
    /// </summary>
    public sealed class AccountCreateData : IRequestData {
        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?accountnew"; }
        }

        #endregion
    }

    /// <summary>
    /// 프로토콜의 계정 전환 요청 데이터.
    /// </summary>
    public sealed class AccountSwitchData : IRequestData {
        /// <summary>
        /// 이전의 계정 식별자.
        /// </summary>
        [Property("paid")]
        public string PreviousAccountId;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?accountswitch"; }
        }

        #endregion
    }

    /// <summary>
    /// 프로토콜의 응용 프로그램 자동 장애 보고 요청 데이터.
    /// </summary>
    public sealed class AnalyticsDefectData : IRequestData {
        /// <summary>
        /// 섹션.
        /// </summary>
        [Property("sec")]
        public string Section;

        /// <summary>
        /// 메시지.
        /// </summary>
        [Property("msg")]
        public string Message;

        /// <summary>
        /// 기타 정보.
        /// </summary>
        [Property("nfo")]
        public string Information;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?analyticsdefect"; }
        }

        #endregion
    }

    /// <summary>
    /// 분석 디바이스 요청 데이터.
    /// </summary>
    public sealed class AnalyticsDeviceData : IRequestData {
        /// <summary>
        /// 운영 체제.
        /// </summary>
        [Property("os")]
        public string OperatingSystem;

        /// <summary>
        /// CPU 유형.
        /// </summary>
        [Property("cput")]
        public string CpuType;

        /// <summary>
        /// CPU 갯수.
        /// </summary>
        [Property("cpuc")]
        public int CpuCount;

        /// <summary>
        /// 그래픽 카드 정보.
        /// </summary>
        [Property("gfx")]
        public string Graphics;

        /// <summary>
        /// RAM 크기.
        /// </summary>
        [Property("mem")]
        public int Memory;

        /// <summary>
        /// 디바이스 모델명.
        /// </summary>
        [Property("mod")]
        public string Model;

        /// <summary>
        /// 기타 노트 정보.
        /// </summary>
        [Property("ext")]
        public System.Collections.Generic.IDictionary<string, string> Extras;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?analyticsdevice"; }
        }

        #endregion
    }

    /// <summary>
    /// 이벤트의 분석 요청 데이터.
    /// </summary>
    public sealed class AnalyticsEventData : IRequestData {
        /// <summary>
        /// 이벤트.
        /// </summary>
        [Property("evt")]
        public string Event;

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

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?analyticsevent"; }
        }

        #endregion
    }

    /// <summary>
    /// 미터 분석 요청 데이터.
    /// </summary>
    public sealed class AnalyticsMeterData : IRequestData {
        /// <summary>
        /// 측정 항목 이름.
        /// </summary>
        [Property("met")]
        public string MeterName;
        /// <summary>
        /// 증감량.
        /// </summary>
        [Property("a")]
        public long Amount;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?analyticsmeter"; }
        }

        #endregion
    }

    /// <summary>
    /// 분석 투표 응답 요청 데이터.
    /// </summary>
    public sealed class AnalyticsPollAnswerData : IRequestData {
        /// <summary>
        /// 투표 제목.
        /// </summary>
        [Property("poll")]
        public string PollName;
        /// <summary>
        /// 선택.
        /// </summary>
        [Property("sel")]
        public int Selection;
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
            get { return "/?analyticspollanswer"; }
        }

        #endregion
    }

    /// <summary>
    /// 구매 분석 요청 데이터.
    /// </summary>
    public sealed class AnalyticsPurchaseData : IRequestData {
        /// <summary>
        /// 패키지.
        /// </summary>
        [Property("pkg")]
        public string Package;

        /// <summary>
        /// 화폐 단위.
        /// </summary>
        [Property("cur")]
        public string Currency;
        /// <summary>
        /// 매출액.
        /// </summary>
        [Property("rev")]
        public float Revenue;

        /// <summary>
        /// 레벨.
        /// </summary>
        [Property("lv")]
        public long Level;

        /// <summary>
        /// 주문 식별자.
        /// </summary>
        [Property("oid")]
        public string OrderId;

        /// <summary>
        /// 실제 화폐 단위.
        /// </summary>
        [Property("rcur")]
        public string RealCurrency;
        /// <summary>
        /// 실제 매출액.
        /// </summary>
        [Property("rrev")]
        public float RealRevenue;

        #region Life.Model.Remote.IRequestData 멤버

        /// <summary>
        /// URI를 가져온다.
        /// </summary>
        /// <returns>URI.</returns>
        public string URI {
            get { return "/?analyticspurchase"; }
        }

        #endregion
    }
}
