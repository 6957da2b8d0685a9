/*
 * Holds a deserialized booking record and converts its Unix-seconds expiry into DateTime ticks,
 * cached on the first read of Expire.
 */
namespace Life.Model.Remote {
    using Common.Serialization;
    using Common.Utility;

    public sealed class BookingAsset {
        [Property("tid")]
        public long BookingId { get; private set; }

        [Property("tc")]
        public string ClaimCode { get; private set; }

        [Property("nc")]
        public string NotificationCode { get; private set; }

        [Property("ex")]
        private int expireUnixTimeStamp = 0;

        private long expireTick = 0L;

        public long Expire {
            get {
                // Zero ticks means not yet converted; a timestamp of zero or below is never
                // converted, so Expire then returns 0.
                if(expireTick == 0L && 0 < expireUnixTimeStamp) {
                    expireTick = DateTimeHelper.UnixTimeToDateTime(expireUnixTimeStamp).Ticks;
                }
                return expireTick;
            }
        }
    }
}
