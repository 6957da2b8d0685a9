namespace Life.Model
{
    public sealed partial class DefinitionManager
    {
        /// <summary>
        /// Object held only to be used as a lock.
        /// </summary>
        private readonly object entryLock = new object();
    }
}
