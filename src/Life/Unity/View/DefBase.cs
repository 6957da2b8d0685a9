// constant holder
namespace Life.Unity.View
{
    public static class DefBase
    {
        /// <summary>
        /// The value equals its name and is inlined into callers.
        /// </summary>
        public const string SimulationContextIdentifier = "SimulationContextIdentifier";
    }
}
