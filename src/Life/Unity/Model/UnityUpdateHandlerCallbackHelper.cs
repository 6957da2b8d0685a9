/*
 * Wraps one UpdateHandler callback so that Register and Unregister can be called any number of
 * times in any order. A private flag lets only the first Register, or the first Register after an
 * Unregister, reach the handler, and only an Unregister that follows a Register reaches it in
 * turn. Dispose just unregisters, so ending a using block stops the callback. The flag only tracks
 * calls made through this helper, not registrations made on the handler directly.
 */
using System;
using Life.Controller;

namespace Life.Unity.Model
{
    /// <summary>
    /// Keeps one callback registered at most once with an update handler.
    /// </summary>
    public sealed class UnityUpdateHandlerCallbackHelper : IDisposable
    {
        private readonly UpdateHandler updateHandler;

        private readonly UpdateHandler.UpdateCallback callback;

        private bool registered;

        public UnityUpdateHandlerCallbackHelper(UpdateHandler updateHandler, UpdateHandler.UpdateCallback callback)
        {
            this.updateHandler = updateHandler;
            this.callback = callback;
        }

        public void Register()
        {
            if (!this.registered)
            {
                // The flag is set before calling the handler, so a nested Register made during
                // that call sees true and adds nothing.
                this.registered = true;
                this.updateHandler.Register(this.callback);
            }
        }

        public void Unregister()
        {
            if (this.registered)
            {
                this.registered = false;
                this.updateHandler.Unregister(this.callback);
            }
        }

        /// <summary>
        /// Calling Dispose a second time does nothing, because the flag is already false.
        /// </summary>
        public void Dispose()
        {
            this.Unregister();
        }
    }
}
