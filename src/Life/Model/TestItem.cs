/*
 * Defines a non-persistent test item that holds a list of resource references, one resource
 * reference, a string and a list of strings. References are stored as ids. The resource list is an
 * ItemCollection built on first use from the serialized id array. The single resource is an id
 * that is looked up through Manager.C() on each read. Serializers use the internal properties, and
 * the public setters also report UpdatedValue through Manager.A when a Manager is set. A(owner)
 * follows ProbabilityItem's definition lookup and attach order, using owner.Definitions.Tests.
 */
using System;
using System.Collections.Generic;
using Life.Model.Data;

namespace Life.Model
{
	[ProtoBuf.ProtoContract]
	public sealed class TestItem : RootItem
	{
		private TestDefinition castedDefinition;

		private ItemCollection<ResourceItem> internalTestResourceList;

		/// <summary>
		/// This field holds the ids only until TestResourceList is first built. After that the
		/// collection is the source, and the InternalTestResourceListIds getter rewrites this field
		/// from it.
		/// </summary>
		private uint[] internalTestResourceListIds = new uint[0];

		private uint internalTestResourceId;

		private string internalTestDescriptorValue = string.Empty;

		private ValueCollection<string> internalTestDescriptorListListCollection;

		/// <summary>
		/// The list starts with one empty string. Assigning null through
		/// InternalTestDescriptorListList gives an empty list instead, so the two starting states
		/// differ in count: 1 and 0.
		/// </summary>
		private List<string> internalTestDescriptorListListValues = new List<string>
		{
			string.Empty
		};

		internal TestItem()
		{
		}

		public TestDefinition Definition
		{
			get
			{
				if (null == this.castedDefinition)
				{
					this.castedDefinition = (TestDefinition)base.definition;
				}
				return this.castedDefinition;
			}
		}

		public TestItemGroup TestItemGroup
		{
			get
			{
				return (base.Manager == null) ? null : base.Manager.I();
			}
		}

		internal override Type[] A() => InternalTypes;
		internal Type[] InternalTypes
		{
			get
			{
				return TestItem.types;
			}
		}

		internal override ItemManager.PersistenceType a() => InternalPersistenceType;
		internal ItemManager.PersistenceType InternalPersistenceType
		{
			get
			{
				return ItemManager.PersistenceType.NotPersistent;
			}
		}

		internal override void A(ItemManager owner)
		{
			if (owner != null)
			{
				TestDefinition testDefinition = null;
				if (0u < base.aO)
				{
					testDefinition = owner.Definitions.Tests.A(base.aO);
					if (null == testDefinition)
					{
						return;
					}
				}
				base.a(owner);
				if (0u < base.aO && owner != null)
				{
					base.A(testDefinition);
				}
				this.TestItemGroup.a(this);
				owner.b().a(this);
			}
		}

		public ItemCollection<ResourceItem> TestResourceList
		{
			get
			{
				// The ids must be in place before this first read, because the collection receives
				// them only here, when it is created.
				if (this.internalTestResourceList == null)
				{
					this.internalTestResourceList = new ItemCollection<ResourceItem>(this);
					this.internalTestResourceList.SetIdList(this.internalTestResourceListIds);
				}
				return this.internalTestResourceList;
			}
		}

		[ProtoBuf.ProtoMember(37), System.ComponentModel.DefaultValue(null), Common.Serialization.Property(PropertyName = "P37")]
		internal uint[] InternalTestResourceListIds
		{
			get
			{
				this.internalTestResourceListIds = this.TestResourceList.GetIdList();
				// An empty list returns null, which equals DefaultValue(null), so protobuf-net
				// writes no tag 37 for it. Reading this property also builds TestResourceList if
				// it does not exist yet.
				if (this.internalTestResourceListIds.Length == 0)
				{
					return null;
				}
				return this.internalTestResourceListIds;
			}
			set
			{
				this.internalTestResourceListIds = value;
			}
		}

		public ResourceItem TestResource
		{
			get
			{
				// An id of 0 means no resource. An id that Manager.C() does not contain also reads
				// as null.
				if (0u < this.InternalTestResourceId && base.Manager.C().Contains(this.InternalTestResourceId))
				{
					return base.Manager.C()[this.InternalTestResourceId];
				}
				return null;
			}
			set
			{
				this.InternalTestResourceId = ((null != value) ? value.Id : 0u);
				if (base.Manager != null)
				{
					// Unlike the other setters, this one reports Property.None with a null value,
					// so the event carries no property key or new value.
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.None, null);
				}
			}
		}

		[ProtoBuf.ProtoMember(38), System.ComponentModel.DefaultValue(0u), Common.Serialization.Property(PropertyName = "P38")]
		internal uint InternalTestResourceId
		{
			get
			{
				return this.internalTestResourceId;
			}
			set
			{
				this.internalTestResourceId = value;
			}
		}

		[System.ComponentModel.DefaultValue(""), ProtoBuf.ProtoMember(39), Common.Serialization.Property(PropertyName = "P39")]
		internal string InternalTestDescriptorValue
		{
			get
			{
				return this.internalTestDescriptorValue;
			}
			set
			{
				this.internalTestDescriptorValue = value;
			}
		}

		public string TestDescriptorValue
		{
			get
			{
				return this.InternalTestDescriptorValue;
			}
			set
			{
				this.InternalTestDescriptorValue = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.TestTestDescriptorValue, value);
				}
			}
		}

		public ICollection<string> TestDescriptorListList
		{
			get
			{
				object obj = this.internalTestDescriptorListListValues;
				// The lock is taken on whichever list the field holds when the getter starts. The
				// setter below can replace that list with a different object.
				lock (obj)
				{
					if (this.internalTestDescriptorListListCollection == null)
					{
						this.internalTestDescriptorListListCollection = new ValueCollection<string>(this, this.internalTestDescriptorListListValues);
					}
				}
				return this.internalTestDescriptorListListCollection;
			}
		}

		[Common.Serialization.Property(PropertyName = "P40"), System.ComponentModel.DefaultValue(null), ProtoBuf.ProtoMember(40)]
		internal List<string> InternalTestDescriptorListList
		{
			get
			{
				object obj = this.internalTestDescriptorListListValues;
				lock (obj)
				{
					if (this.internalTestDescriptorListListCollection == null)
					{
						this.internalTestDescriptorListListCollection = new ValueCollection<string>(this, this.internalTestDescriptorListListValues);
					}
				}
				// Every read builds a fresh list holding one empty string and passes it to
				// MovedToIfChanged.
				return this.internalTestDescriptorListListCollection.MovedToIfChanged(new List<string>
				{
					string.Empty
				});
			}
			set
			{
				object obj = this.internalTestDescriptorListListValues;
				lock (obj)
				{
					if (null != value)
					{
						// Only the field is replaced. A collection already in
						// internalTestDescriptorListListCollection was constructed from the
						// earlier list and is not rebuilt here.
						this.internalTestDescriptorListListValues = value;
					}
					else
					{
						this.internalTestDescriptorListListValues = new List<string>();
					}
				}
			}
		}

		private static Type[] types = new Type[]
		{
			typeof(RootItem),
			typeof(TestItem)
		};
	}
}
