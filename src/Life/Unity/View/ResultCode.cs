// constant holder
namespace Life.Unity.View
{
    public static class ResultCode
    {
        /// <summary>
        /// An enum constant equal to RemoteResult.OK, so comparing against either gives the same
        /// result.
        /// </summary>
        public const Life.Model.RemoteResult Success = Life.Model.RemoteResult.OK;
    }
}
