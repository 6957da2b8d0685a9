#region

using System.Threading;

#endregion

namespace Common.Utility
{
    /// <summary>
    ///     Provides methods for thread synchronization with the use of Compare and Set (CAS) operations.
    /// </summary>
    public sealed class Interlocker
    {
        /// <summary>
        /// Holds 0 when free and 1 when held; TryEnter only succeeds on the transition from 0 to 1.
        /// </summary>
        private int counter;

        /// <summary>
        ///     Make sure only single thread is able to execute the code.
        /// </summary>
        /// <returns>State of the operation (if true means success).</returns>
        public bool TryEnter()
        {
            // If counter is equal to 0, assign 1.
            return 0 == Interlocked.CompareExchange( ref this.counter, 1, 0 );
        }

        /// <summary>
        ///     Releases this lock.
        /// </summary>
        public void Exit()
        {
            // Exit does not check ownership, so any caller clears the flag, even one whose TryEnter
            // call failed.
            Interlocked.Exchange( ref this.counter, 0 );
        }
    }
}
