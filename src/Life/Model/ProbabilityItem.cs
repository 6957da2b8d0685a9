/*
 * Defines a non-persistent item bound to a ProbabilityDefinition. A(owner) attaches it to an
 * owner. When aO is nonzero, aO is passed to owner.Definitions.Probabilities.A, and a null result
 * ends the attach before any other owner call. Otherwise the method calls base.a, passes the
 * definition to base.A, and then passes the item to ProbabilityItemGroup.a and owner.b().a.
 */
using System;
using Life.Model.Data;

namespace Life.Model
{
	[ProtoBuf.ProtoContract]
	public sealed class ProbabilityItem : RootItem
	{
		private ProbabilityDefinition castedDefinition;

		internal ProbabilityItem()
		{
		}

		public ProbabilityDefinition Definition
		{
			get
			{
				// The cast result is cached. While base.definition is null, nothing is cached, so
				// the next read casts again.
				if (null == this.castedDefinition)
				{
					this.castedDefinition = (ProbabilityDefinition)base.definition;
				}
				return this.castedDefinition;
			}
		}

		public ProbabilityItemGroup ProbabilityItemGroup
		{
			get
			{
				return (base.Manager == null) ? null : base.Manager.M();
			}
		}

		internal override Type[] A() => InternalTypes;
		internal Type[] InternalTypes
		{
			get
			{
				return ProbabilityItem.types;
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
				ProbabilityDefinition probabilityDefinition = null;
				if (0u < base.aO)
				{
					probabilityDefinition = owner.Definitions.Probabilities.A(base.aO);
					if (null == probabilityDefinition)
					{
						return;
					}
				}
				base.a(owner);
				if (0u < base.aO && owner != null)
				{
					base.A(probabilityDefinition);
				}
				this.ProbabilityItemGroup.a(this);
				owner.b().a(this);
			}
		}

		private static Type[] types = new Type[]
		{
			typeof(RootItem),
			typeof(ProbabilityItem)
		};
	}
}
