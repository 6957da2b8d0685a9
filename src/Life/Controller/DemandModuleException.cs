/*
 * Exception type that carries a message and an inner exception and is marked with
 * IModuleException.
 */
namespace Life.Controller
{
    using Life.Controller.Module;
    using System;

    public sealed class DemandModuleException : Exception, IModuleException
    {
        public DemandModuleException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
