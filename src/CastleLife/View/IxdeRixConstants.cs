// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// OPERATION_LOGIN is the only entry, and its value equals its name.
    /// </summary>
    public static class IxdeRixConstants
    {
        public const string OPERATION_LOGIN = "OPERATION_LOGIN";
    }
}
