/*
 * Wraps a group id as an IdBase, built from a uint or a numeric string.
 */
using ProtoBuf;

namespace Life.Model
{
    public sealed class GroupId : IdBase
    {
        public GroupId(uint value) : base(value)
        {
        }

        public GroupId(string value) : base(value)
        {
        }
    }
}
