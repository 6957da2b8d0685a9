/*
 * Wraps a family id as an IdBase, built from the numeric form of a Family value or from a uint,
 * and lets a Family be compared with it directly.
 */
using System;
using ProtoBuf;

namespace Life.Model
{
    public sealed class FamilyId : IdBase
    {
        public FamilyId(Family family) : base((uint) family)
        {
        }

        public FamilyId(uint value) : base(value)
        {
        }

        public static bool operator ==(Family family, FamilyId id)
        {
            // A null id equals no family, so family == null is false and family != null is true.
            if (null == ((IdBase) id))
            {
                return false;
            }

            return (uint) family == id.Value;
        }

        public static bool operator !=(Family family, FamilyId id)
        {
            return !(family == id);
        }

        public override bool Equals(Object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
