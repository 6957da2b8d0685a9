// constant holder
namespace Life.Controller
{
    public static class ProcessCmdException
    {
        /// <summary>
        /// Being const, the value is compiled into each referencing assembly.
        /// </summary>
        public const string MESSAGE = "MESSAGE";
    }
}
