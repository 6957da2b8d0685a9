/*
 * Exception type for playfield module errors, with message and inner-exception constructors plus
 * the private serialization constructor used when an instance is deserialized.
 */
using System;
using System.Runtime.Serialization;
namespace Life.Controller
{
    public sealed class PlayfieldModuleException : Exception
    {
        public PlayfieldModuleException(String message) : base(message)
        {

        }

        public PlayfieldModuleException(String message, Exception innerException) : base(message, innerException)
        {

        }

        private PlayfieldModuleException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }
    }
}
