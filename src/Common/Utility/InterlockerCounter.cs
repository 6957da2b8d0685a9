#region

using System.Threading;

#endregion

namespace Common.Utility
{
    /// <summary>
    ///     Provides methods for thread syncronization with the use of Compare and Set (CAS) operations.
    /// </summary>
    public sealed class InterlockerCounter
    {
        private int counter;

        private object syncRoot = new object();

        /// <summary>
        ///     Initializes a new instance of the <see cref="InterlockerCounter" /> class.
        /// </summary>
        /// <param name="waitingThreadCount">The waiting thread count.</param>
        public InterlockerCounter( int waitingThreadCount = 0 )
        {
            // The count is how many Lock calls must happen before one of them returns true.
            this.counter = waitingThreadCount;
        }

        /// <summary>
        ///     Atomic count down operation used to make sure the target thread run after the supplied thread count.
        /// </summary>
        /// <returns>True if the target thread can run.</returns>
        public bool Lock()
        {
            // Only the call that brings the counter exactly to 0 returns true; later calls go
            // negative and return false.
            return 0 == Interlocked.Decrement( ref this.counter );
        }

        /// <summary>
        ///     Adds the thread count for waiting.
        /// </summary>
        public void Add()
        {
            // Each Add requires one more Lock call before the counter reaches 0.
            Interlocked.Increment( ref this.counter );
        }
    }
}
