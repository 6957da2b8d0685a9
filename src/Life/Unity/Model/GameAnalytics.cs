/*
 * Forwards tracking calls to two analytics SDKs behind the ITrackingPurchaseImplementor and
 * ITrackingImplementor interfaces. UnityTrackingGameAnalytics writes its keys into the shared
 * GA_Settings.s object when it is built, then passes design and business events to GA.API.
 * UnityTrackingGoogleAnalytics configures GoogleAnalyticsV3.instance and builds one hit per call,
 * adding optional custom dimensions before logging it. Both report PurchasesTrackingEnabled as
 * false. Members that a service does not support are empty methods that accept the call and ignore
 * it.
 */
using System.Collections.Generic;
using Life.Model;

namespace Life.Unity.Model
{
    public sealed class UnityTrackingGameAnalytics : ITrackingPurchaseImplementor, ITrackingImplementor
    {
        /// <summary>
        /// Settings live on the shared GA_Settings.s object, so building a second instance
        /// overwrites the keys of the first. Editor play-mode sending and debug mode are switched
        /// off each time.
        /// </summary>
        public UnityTrackingGameAnalytics(string gameKey, string secretKey, string apiKey, string build)
        {
            GA_Settings.s.GameKey = gameKey;
            GA_Settings.s.SecretKey = secretKey;
            GA_Settings.s.ApiKey = apiKey;
            GA_Settings.s.Build = build;

            GA_Settings.s.RunInEditorPlayMode = false;
            GA_Settings.s.DebugMode = false;
        }

        public void TrackDesignEvent(string eventId)
        {
            GA.API.Design.NewEvent(eventId);
        }

        public void TrackDesignEvent(string eventId, float eventValue)
        {
            GA.API.Design.NewEvent(eventId, eventValue);
        }

        public void TrackPurchaseEvent(string eventId, string currency, int value)
        {
            GA.API.Business.NewEvent(eventId, currency, value);
        }
        
        #region Utils

        /// <summary>
        /// Cuts fieldValue in place to at most sizeLimit characters; a null string throws on
        /// Length.
        /// </summary>
        private void LimitStringSize(int sizeLimit, ref string fieldValue)
        {
            if (fieldValue.Length > sizeLimit)
            {
                fieldValue = fieldValue.Substring(0, sizeLimit);
            }
        }
        /// <summary>
        /// Shares one length budget across two fields: the first is cut to sizeLimit and the second
        /// gets what is left. With sizeLimit 10, an 8-character first field leaves 2, so "xyz"
        /// becomes "xy". If the first field fills the limit, the second becomes empty.
        /// </summary>
        private void LimitStringSize(int sizeLimit, ref string fieldValue, ref string additionalFieldValue)
        {
            if (fieldValue.Length > sizeLimit) fieldValue = fieldValue.Substring(0, sizeLimit);
            int remainder = sizeLimit - fieldValue.Length;
            if (remainder > 0)
            {
                if (additionalFieldValue.Length > remainder) additionalFieldValue = additionalFieldValue.Substring(0, remainder);
            }
            else additionalFieldValue = string.Empty;
        }
        #endregion
        
        /// <summary>
        /// Only the turned-payer and invoiced-payer payment events are reported as tracked here;
        /// every other id returns false.
        /// </summary>
        public bool HasEventTracking(string eventId)
        {
            return eventId == OpsPayment.EventTurnedPayer || eventId == OpsPayment.EventInvoicedPayer;
        }

        public void TrackBalanceChangedEvent(string accountType, string eventId, long diff, string message,
            string requsetId)
        {
            // diff is scaled by 0.0001 and the int cast truncates toward zero: 25000 gives 2, 9999
            // gives 0 and -25000 gives -2. The account type forms the event id, and eventId is
            // passed as the currency argument.
            int val = (int) (diff*0.0001);
            TrackPurchaseEvent(string.Format("PAYMENT:{0}", accountType), eventId, val);
        }

        public void TrackContactId(string startPoint)
        {
        }

        public void TrackLevel(long duration)
        {
        }

        public bool PurchasesTrackingEnabled
        {
            get { return false; }
        }
    }

    public sealed class UnityTrackinGoogleAnalytics : ITrackingPurchaseImplementor, ITrackingImplementor
    {
        public UnityTrackinGoogleAnalytics(string gaTrackId, string prodName, string bundleId, string bundleVersion)
        {
            GoogleAnalyticsV3.instance.androidTrackingCode = gaTrackId;
            GoogleAnalyticsV3.instance.productName = prodName;
            GoogleAnalyticsV3.instance.bundleIdentifier = bundleId;
            GoogleAnalyticsV3.instance.bundleVersion = bundleVersion;
        }

        /// <summary>
        /// Builds one event hit from the four fields plus any custom dimensions, then logs it
        /// through the shared GoogleAnalyticsV3 instance.
        /// </summary>
        public void TrackDesignEvent(string category, string action, string label, long value,
            Dictionary<int, string> metrics = null)
        {
            var hitBuilder = new EventHitBuilder();

            hitBuilder.SetEventCategory(category);
            hitBuilder.SetEventAction(action);
            hitBuilder.SetEventLabel(label);
            hitBuilder.SetEventValue(value);
            TrackCustomDimension(hitBuilder, metrics);

            GoogleAnalyticsV3.instance.LogEvent(hitBuilder);
        }

        public void TrackSocialEvent(string network, string action, string target,
            Dictionary<int, string> metrics = null)
        {
            var hitBuilder = new SocialHitBuilder();

            hitBuilder.SetSocialNetwork(network);
            hitBuilder.SetSocialAction(action);
            hitBuilder.SetSocialTarget(target);
            TrackCustomDimension(hitBuilder, metrics);

            GoogleAnalyticsV3.instance.LogSocial(hitBuilder);
        }

        public void TrackErrorEvent(string description, bool isFatal, Dictionary<int, string> metrics = null)
        {
            var hitBuilder = new ExceptionHitBuilder();
            hitBuilder.SetExceptionDescription(description);
            hitBuilder.SetFatal(isFatal);
            TrackCustomDimension(hitBuilder, metrics);

            GoogleAnalyticsV3.instance.LogException(hitBuilder);
        }

        /// <summary>
        /// Each dictionary key is used as the custom dimension index and its value as the dimension
        /// value; a null dictionary adds nothing.
        /// </summary>
        private void TrackCustomDimension<T>(HitBuilder<T> builder, Dictionary<int, string> metrics)
        {
            if (metrics != null)
            {
                foreach (var pair in metrics)
                {
                    builder.SetCustomDimension(pair.Key, pair.Value);
                }
            }
        }

        public bool PurchasesTrackingEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Reports every event id as tracked, although TrackBalanceChangedEvent below ignores its
        /// input.
        /// </summary>
        public bool HasEventTracking(string eventId)
        {
            return true;
        }

        public void TrackBalanceChangedEvent(string accountType, string eventId, long diff, string message,
            string requsetId)
        {
        }

        public void TrackContactId(string startPoint)
        {
        }

        public void TrackLevel(long duration)
        {
        }
    }
}
