// constant holder
namespace Life.Controller
{
    public static class UpdateCmdException
    {
        /// <summary>
        /// Same text as ProcessCmdException.MESSAGE; both strings compare equal.
        /// </summary>
        public const string MESSAGE = "MESSAGE";
    }
}
