/*
 * Abstract base for runtime items kept by an ItemManager. Each item holds an instance Id and a
 * definition id. Two items are equal only when both the Id and the owning manager match, and an
 * item can be shallow-copied. Subclasses supply a manager hook, a type list and a persistence type
 * through the abstract members. Manager, scope and definition are set through internal methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common.Collection;
using Common.Utility;
using ProtoBuf;

namespace Life.Model.Data
{
    /// <summary>
    /// Registers RootItem as a protobuf subtype under field 10000, so no ProtoMember in this class
    /// may use that number.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10000, typeof (RootItem))]
    public abstract class EntityItemBase : IEquatable<EntityItemBase>, ICloneable, IBehaviourActor
    {
        #region Serialization

        /// <summary>
        /// Id uses tag 182 and the definition id uses 181, the reverse of EntityDefinitionBase;
        /// changing either breaks reading data written earlier.
        /// </summary>
        [ProtoMember(182)]
        [Common.Serialization.Property("i")]
        public uint Id { get; internal set; }

        [ProtoMember(181)]
        [Common.Serialization.Property("d", Required = Common.Serialization.Required.Always)]
        public uint aO { get; internal set; }

        internal uint DefinitionId { get { return aO; } set { aO = value; } }

        #endregion

        public ItemManager Manager { get; protected set; }

        internal uint an { get { return Id; } set { Id = value; } }

        internal ItemManager B() { return Manager; }

        internal void A(ItemManager.Scope scope) { Scope = scope; }

        /// <summary>
        /// The registration every item runs first: it joins the manager.
        /// </summary>
        internal void a(ItemManager manager) { Manager = manager; }

        public ItemManager.Scope Scope { get; set; }

        internal abstract void A(ItemManager manager);

        internal abstract System.Type[] A();

        internal abstract ItemManager.PersistenceType a();

        internal void A(EntityDefinitionBase value)
        {
            // Stores the definition in the protected field that subclasses read.
            definition = value;
        }

        protected EntityDefinitionBase definition;

        public static bool operator ==(EntityItemBase left, EntityItemBase right)
        {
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

        public static bool operator !=(EntityItemBase left, EntityItemBase right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            EntityItemBase other = obj as EntityItemBase;
            if ((EntityItemBase) (null) == other)
            {
                return false;
            }
            return Equals(other);
        }

        public bool Equals(EntityItemBase other)
        {
            // The manager is compared by reference, so items with equal Ids from two managers are
            // different; two items that both lack a manager count as the same manager.
            return ((EntityItemBase) (null) != other && Id.Equals(other.Id)) && ReferenceEquals(Manager, other.Manager);
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // Hashing starts at 0, so this step gives just the Id's hash: Id 5 gives 5, and the
            // next line gives 5*397 = 1985 XOR the manager's hash, or 0 when there is no manager.
            hash = (hash*397) ^ Id.GetHashCode();
            hash = (hash*397) ^ ((null == (Manager)) ? (0) : Manager.GetHashCode());
            return hash;
        }

        public override string ToString()
        {
            return String.Format(za.bhw.RO(), Id, GetType().Name, aO);
        }

        public string ToDetailedString()
        {
            StringBuilder builder = new StringBuilder(ToString());

            // After the ToString prefix, one formatted entry is appended for each key and value
            // pair that ReflectionHelper produces from this object.
            IDictionary<string, object> values = ReflectionHelper.ObjectToDictionary(this);
            foreach (KeyValuePair<string, object> value in values)
            {
                builder.AppendFormat(za.bhw.Ro(), value.Key, value.Value);
            }

            return builder.ToString();
        }

        public object Clone()
        {
            // MemberwiseClone is shallow: the copy shares Manager, Scope and the definition with
            // the original and keeps the same Id, so it compares equal to it.
            return MemberwiseClone();
        }
    }
}
