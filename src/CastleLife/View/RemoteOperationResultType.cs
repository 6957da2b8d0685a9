// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// Success is the only member, so it is also the default value 0.
    /// </summary>
    public enum RemoteOperationResultType
    {
        Success,
    }
}
