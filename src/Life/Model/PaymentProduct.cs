using System;

namespace Life.Model
{
    /// <summary>
    /// iOS 支付产品详细信息，对应 Apple 的产品容器
    /// </summary>
    public sealed class PaymentProduct
    {
        /// <summary>
        /// 客户端自定义的促销码
        /// </summary>
        public string PaymentIdentifier;

        /// <summary>
        /// 苹果应用商店注册的产品
        /// </summary>
        public string ProductId;

        /// <summary>
        /// 货币价格
        /// </summary>
        public float Price;

        /// <summary>
        /// 本地化货币价格字符串
        /// </summary>
        public string LocalePrice;

        /// <summary>
        /// Territory code，货币所在国代码
        /// </summary>
        public string Territory;

    }

    /// <summary>
    /// 交易验证数据模型
    /// </summary>
    public sealed class PaymentVerifyData
    {

        /// <summary>
        /// 是否已经过验证
        /// </summary>
        public bool Verified
        {
            get;
            set;
        }

        /// <summary>
        /// 处理是否会出现异常（代码造成）
        /// </summary>
        public bool HandleException
        {
            get;
            set;
        }

        /// <summary>
        /// ProductID 产品ID
        /// </summary>
        public string ProductID
        {
            get;
            set;
        }

        /// <summary>
        /// The unique server-side transaction identifier
        /// </summary>
        public string TransactionID
        {
            get;
            set;
        }

        /// <summary>
        /// 交易发生时间 The date a transaction was removed from the queue, in UNIX epoch time format, in milliseconds.
        /// </summary>
        public long TransactionDate
        {
            get;
            set;
        }

        /// <summary>
        /// 退货唯一ID（全局）The unique ID identifying purchase events across devices, including subscription-purchase events and purchase events for mobile platforms.
        /// </summary>
        public string CancellationID
        {
            get;
            set;
        }

        /// <summary>
        /// 退货时间 Time the App Store charged the user's account for a purchased or restored product, in UNIX epoch time format, in milliseconds.
        /// </summary>
        public long CancellationDate
        {
            get;
            set;
        }

        /// <summary>
        /// 错误码
        /// </summary>
        public string ErrorCode
        {
            get;
            set;
        }

        /// <summary>
        /// 原始交易ID
        /// </summary>
        public string OriginalTransactionID
        {
            get;
            set;
        }

        /// <summary>
        /// PurchaseData 返回交易结果信息（苹果格式，未经Base64编码的）
        /// </summary>
        public string PurchaseData
        {
            get;
            set;
        }

        /// <summary>
        /// 用于验证交易的数据（Base64编码的数据格式）
        /// </summary>
        public string Receipt
        {
            get;
            set;
        }

        /// <summary>
        /// 交易签名
        /// </summary>
        public string Signature
        {
            get;
            set;
        }

        /// <summary>
        /// True while the purchase still waits for the server's verification.
        /// </summary>
        public bool NeedsOnlineCheck
        {
            get;
            set;
        }

        // Prices in millionths of the currency unit.
        public long Price { get; set; }
        public string Currency { get; set; }
        public long RealPrice { get; set; }
        public string RealCurrency { get; set; }
        public string DeveloperPayload { get; set; }

        public bool IsReal()
        {
            return !String.IsNullOrEmpty(RealCurrency);
        }

        public PaymentVerifyData()
        {

        }

        public PaymentVerifyData(string productId) : this(productId, String.Empty)
        {

        }


        /// <summary>
        /// A null errorCode is stored as is; the one-argument overload passes an empty string
        /// instead.
        /// </summary>
        public PaymentVerifyData(string productId, string errorCode)
        {
            ErrorCode = errorCode;
            ProductID = productId;
        }


    }
}
