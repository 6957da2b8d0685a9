/*
 * Wraps a definition id as an IdBase, built from a uint or a numeric string.
 */
using ProtoBuf;

namespace Life.Model
{
    public sealed class DefinitionId : IdBase
    {
        public DefinitionId(uint value) : base(value)
        {
        }

        public DefinitionId(string value) : base(value)
        {
        }
    }
}
