/*
 * Defines an archivable user item bound to a UserDefinition that holds a username and a tick
 * count. A(owner) passes a nonzero aO to owner.Definitions.Users.A and stops if the result is
 * null. Otherwise it calls base.a, passes the definition to base.A, and then calls UserItemGroup.a
 * and owner.b().a. The public setters write the field and, when a Manager is set, raise
 * UpdatedValue with Property.UserUsername or Property.UserCurrentTick.
 */
using System;
using Life.Model.Data;

namespace Life.Model
{
	[ProtoBuf.ProtoContract]
	public sealed class UserItem : RootItem
	{
		private UserDefinition castedDefinition;

		/// <summary>
		/// The field starts equal to DefaultValue(""), so an unchanged name is not written and
		/// still reads back the same.
		/// </summary>
		private string internalUsername = string.Empty;

		private long internalCurrentTick;

		internal UserItem()
		{
		}

		public UserDefinition Definition
		{
			get
			{
				if (null == this.castedDefinition)
				{
					this.castedDefinition = (UserDefinition)base.definition;
				}
				return this.castedDefinition;
			}
		}

		public UserItemGroup UserItemGroup
		{
			get
			{
				return (base.Manager == null) ? null : base.Manager.H();
			}
		}

		internal override Type[] A() => InternalTypes;
		internal Type[] InternalTypes
		{
			get
			{
				return UserItem.types;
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
				UserDefinition userDefinition = null;
				if (0u < base.aO)
				{
					userDefinition = owner.Definitions.Users.A(base.aO);
					if (null == userDefinition)
					{
						// Returning here skips base.a, so the item never reaches UserItemGroup or
						// owner.b().
						return;
					}
				}
				base.a(owner);
				if (0u < base.aO && owner != null)
				{
					base.A(userDefinition);
				}
				this.UserItemGroup.a(this);
				owner.b().a(this);
			}
		}

		[System.ComponentModel.DefaultValue(""), Common.Serialization.Property(PropertyName = "P29"), ProtoBuf.ProtoMember(29)]
		internal string InternalUsername
		{
			get
			{
				return this.internalUsername;
			}
			set
			{
				this.internalUsername = value;
			}
		}

		public string Username
		{
			get
			{
				return this.InternalUsername;
			}
			set
			{
				// No check runs here: null is stored as given, and only the field initializer
				// supplies the default.
				this.InternalUsername = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.UserUsername, value);
				}
			}
		}

		[ProtoBuf.ProtoMember(138), Common.Serialization.Property(PropertyName = "P138"), System.ComponentModel.DefaultValue(0L)]
		internal long InternalCurrentTick
		{
			get
			{
				return this.internalCurrentTick;
			}
			set
			{
				this.internalCurrentTick = value;
			}
		}

		public long CurrentTick
		{
			get
			{
				return this.InternalCurrentTick;
			}
			set
			{
				// Any long is accepted, negative values included, and the change is reported
				// without any check.
				this.InternalCurrentTick = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.UserCurrentTick, value);
				}
			}
		}

		private static Type[] types = new Type[]
		{
			typeof(RootItem),
			typeof(UserItem)
		};
	}
}
