// hidden string table: every member returns its own name as an opaque key
namespace Common.Realization.Core
{
    public static class Locale
    {
        public const string ErrorDemandRenew = "ErrorDemandRenew";
        public const string ErrorDemandSetupItem = "ErrorDemandSetupItem";
        public const string ErrorDemandStartup = "ErrorDemandStartup";
    }
}
