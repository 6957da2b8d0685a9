#region

using System.Threading;

#endregion

namespace Common.Utility
{
    /// <summary>
    ///     Threading helper methods.
    /// </summary>
    public static class ThreadingHelper
    {
        /// <summary>
        ///     Tries to release the lock thread.
        /// </summary>
        /// <param name="locker">The locker</param>
        public static void TryReleaseLock( object locker )
        {
            try
            {
                // Exiting a monitor this thread does not hold throws SynchronizationLockException,
                // which is ignored, so this can be called whether or not the lock is held.
                Monitor.Exit( locker );
            }
            catch ( SynchronizationLockException )
            {
            }
        }
    }
}
