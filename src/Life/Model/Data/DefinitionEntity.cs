/*
 * Base type for entity definitions. Identity and equality rest only on Id, while ordering rests on
 * SortOrder. A dictionary subclass keyed by DefinitionId returns its values sorted in that order.
 * Several members are aliases that return the same Id, SortOrder, Family or Manager. Subclasses
 * must implement both A overloads, and HasItemType tests the result of A() for null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common.Collection;
using Common.Linq;
using ProtoBuf;

namespace Life.Model.Data
{
    public abstract class EntityDefinitionBase : IEquatable<EntityDefinitionBase>, IComparable
    {
        /// <summary>
        /// A per-instance lock object for subclasses; this class never locks it itself.
        /// </summary>
        protected readonly object SyncRoot = new object();

        #region Serialization

        /// <summary>
        /// Changing a ProtoMember tag stops protobuf data written under the old tag from being read
        /// back into this property.
        /// </summary>
        [ProtoMember(181)]
        [Common.Serialization.Property("i", Required = Common.Serialization.Required.Always)]
        public uint Id { get; internal set; }

        [ProtoMember(182)]
        [Common.Serialization.Property("n")]
        public string Name { get; internal set; }

        [ProtoMember(183)]
        [Common.Serialization.Property("s")]
        public int SortOrder { get; internal set; }

        [ProtoMember(191)]
        [Common.Serialization.Property("f")]
        public Family Family { get; internal set; }

        #endregion

        public bool HasItemType
        {
            get { return !(null == A()); }
        }

        public DefinitionManager Manager { get; protected set; }

        internal DefinitionManager B() { return Manager; }

        internal DefinitionManager Group { get { return Manager; } }

        internal DefinitionManager GetEntityDefinitionGroup() { return Manager; }

        internal uint X { get { return Id; } }

        public int Entry { get { return SortOrder; } }

        public uint DefinitionId { get { return Id; } }

        internal Family y { get { return Family; } }

        /// <summary>
        /// Manager has a protected setter, so this internal method is how code in the assembly
        /// attaches a definition to its manager.
        /// </summary>
        internal void a(DefinitionManager manager) { Manager = manager; }

        public abstract System.Type A();

        internal abstract void A(DefinitionManager manager);

        public static bool operator ==(EntityDefinitionBase left, EntityDefinitionBase right)
        {
            // The casts to object make these null checks compare references, so the overloaded
            // operator does not call itself.
            if (null == (object) (left) && null == (object) (right))
            {
                return true;
            }
            if (null == (object) (left) || null == (object) (right))
            {
                return false;
            }
            return left.Equals(right);
        }

        public static bool operator !=(EntityDefinitionBase left, EntityDefinitionBase right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            EntityDefinitionBase other = obj as EntityDefinitionBase;
            // This calls the overloaded == with a null left side: a null other gives true and
            // returns false here, and a non-null other gives false and falls through, so there is
            // no recursion.
            if ((EntityDefinitionBase) (null) == other)
            {
                return false;
            }
            // Only Id is compared, so two definitions of different subclasses that share an Id are
            // equal.
            return Id.Equals(other.Id);
        }

        public bool Equals(EntityDefinitionBase other)
        {
            if (null == (other))
            {
                return false;
            }
            return Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            EntityDefinitionBase other = obj as EntityDefinitionBase;
            if ((EntityDefinitionBase) (null) != other)
            {
                // Orders by SortOrder, not by Id, so unequal definitions can compare as 0; a null
                // or foreign argument also returns 0 instead of throwing.
                return SortOrder.CompareTo(other.SortOrder);
            }
            return 0;
        }

        public override string ToString()
        {
            return String.Format(za.bhw.FC(), Id, GetType().Name);
        }
    }

    internal class EntityDefinitionDictionary<T> : Dictionary<DefinitionId, T> where T: EntityDefinitionBase
    {
        public EntityDefinitionDictionary()
        {
        }

        /// <summary>
        /// Copies the values, sorts them with CompareTo in ascending SortOrder and wraps the result
        /// read-only; for example, SortOrders 5, 1, 3 come out as 1, 3, 5. Array.Sort is unstable,
        /// so ties have no fixed order.
        /// </summary>
        public IList<T> ToSortedList()
        {
            T[] array = Enumerable.ToArray(Values);
            Array.Sort(array);
            return new ReadOnlyList<T>(Enumerable.ToList(array));
        }
    }
}
