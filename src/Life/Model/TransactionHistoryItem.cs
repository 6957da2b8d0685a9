/*
 * Defines an archivable item that records a transaction id, a booked value and an item count, and
 * has no definition. Each value pairs an internal attributed property for serializers (tags 50, 89
 * and 90) with a public property. The public property also reports UpdatedValue through Manager.A
 * when a Manager is set. A(owner) has no aO lookup and no early return once owner is non-null. It
 * calls base.a, TransactionHistoryItemGroup.a and owner.b().a, in that order.
 */
using System;
using Life.Model.Data;

namespace Life.Model
{
	[ProtoBuf.ProtoContract]
	public sealed class TransactionHistoryItem : RootItem
	{
		private long internalTransactionId;

		private long internalTransactionBooked;

		private uint internalTransactionItemCount;

		internal TransactionHistoryItem()
		{
		}

		public object Definition
		{
			get
			{
				// Reading Definition always throws, so code that handles items generically must
				// not read it for this type.
				throw new InvalidOperationException("TransactionHistoryItem type \"TransactionHistoryItem\" has no definition.");
			}
		}

		public TransactionHistoryItemGroup TransactionHistoryItemGroup
		{
			get
			{
				return (base.Manager == null) ? null : base.Manager.i();
			}
		}

		internal override Type[] A() => InternalTypes;
		internal Type[] InternalTypes
		{
			get
			{
				return TransactionHistoryItem.types;
			}
		}

		internal override ItemManager.PersistenceType a() => InternalPersistenceType;
		internal ItemManager.PersistenceType InternalPersistenceType
		{
			get
			{
				return ItemManager.PersistenceType.Archivable;
			}
		}

		internal override void A(ItemManager owner)
		{
			if (owner != null)
			{
				base.a(owner);
				this.TransactionHistoryItemGroup.a(this);
				owner.b().a(this);
			}
		}

		/// <summary>
		/// A zero id equals DefaultValue(0L), so an unset transaction id is left out of the
		/// serialized data.
		/// </summary>
		[ProtoBuf.ProtoMember(50), System.ComponentModel.DefaultValue(0L), Common.Serialization.Property(PropertyName = "P50")]
		internal long InternalTransactionId
		{
			get
			{
				return this.internalTransactionId;
			}
			set
			{
				this.internalTransactionId = value;
			}
		}

		public long TransactionId
		{
			get
			{
				return this.InternalTransactionId;
			}
			set
			{
				this.InternalTransactionId = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.TransactionHistoryTransactionId, value);
				}
			}
		}

		[ProtoBuf.ProtoMember(89), Common.Serialization.Property(PropertyName = "P89"), System.ComponentModel.DefaultValue(0L)]
		internal long InternalTransactionBooked
		{
			get
			{
				return this.internalTransactionBooked;
			}
			set
			{
				this.internalTransactionBooked = value;
			}
		}

		public long TransactionBooked
		{
			get
			{
				return this.InternalTransactionBooked;
			}
			set
			{
				this.InternalTransactionBooked = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.TransactionHistoryTransactionBooked, value);
				}
			}
		}

		[System.ComponentModel.DefaultValue(0u), ProtoBuf.ProtoMember(90), Common.Serialization.Property(PropertyName = "P90")]
		internal uint InternalTransactionItemCount
		{
			get
			{
				return this.internalTransactionItemCount;
			}
			set
			{
				this.internalTransactionItemCount = value;
			}
		}

		public uint TransactionItemCount
		{
			get
			{
				return this.InternalTransactionItemCount;
			}
			set
			{
				// The event fires on every assignment, including one that repeats the current
				// count.
				this.InternalTransactionItemCount = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.TransactionHistoryTransactionItemCount, value);
				}
			}
		}

		/// <summary>
		/// A single array is shared by every TransactionHistoryItem and passed with each change
		/// event, so editing it affects all of them.
		/// </summary>
		private static Type[] types = new Type[]
		{
			typeof(RootItem),
			typeof(TransactionHistoryItem)
		};
	}
}
