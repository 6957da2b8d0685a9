/*
 * Wraps an item id as an IdBase, built from a uint or a numeric string.
 */
using ProtoBuf;

namespace Life.Model
{
    public sealed class ItemId : IdBase
    {
        public ItemId(uint value) : base(value)
        {
        }

        public ItemId(string value) : base(value)
        {
        }
    }
}
