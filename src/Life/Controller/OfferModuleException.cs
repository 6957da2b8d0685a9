/*
 * Exception raised by the offer commands, which keep the original failure as the inner exception.
 * The private constructor follows the standard pattern for rebuilding an exception from serialized
 * data.
 */
namespace Life.Controller
{
    using Life.Controller.Module;
    using System;
    using System.Runtime.Serialization;

    public sealed class OfferModuleException : Exception
    {
        public OfferModuleException(string message) : base(message)
        {
        }

        public OfferModuleException(string message, Exception inner) : base(message, inner)
        {
        }

        private OfferModuleException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
