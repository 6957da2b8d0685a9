using System;
using Life.Model.Data;
using Common.Serialization;

namespace Life.Model
{
	/// <summary>
	/// A demand offer instance.
	/// </summary>
	[global::ProtoBuf.ProtoContract]
	public sealed class DemandOfferItem : RootItem
	{
		#region Constructors
		
		/// <summary>
		/// Instantiates a new instance of <see cref="Life.Model.DemandOfferItem"/>.
		/// </summary>
		internal DemandOfferItem() { }
		
		#endregion
		
		#region Indexer
		#region ScenarioOffer
		
		/// <summary>
		/// Field <see cref="Life.Model.DemandOfferItem.ScenarioOffer"/> holding the attached offer.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private OfferItem scenarioOffer;
		
		/// <summary>
		/// Gets or sets the attached offer.
		/// </summary>
		public OfferItem ScenarioOffer
		{
			// This has no ProtoMember and is not saved. After loading it stays null until linked
			// again, and until then the owning demand's ExecutionPossible is false.
			get { return this.scenarioOffer; }
			set { this.scenarioOffer = value; }
		}
		
		#endregion
		#region ToString
		
		public override string ToString() {
			return base.ToString() + Strings.DemandOfferCountLabel() + (this).Count + Strings.DemandOfferShareLabel() + (this).Share;
		}
		
		#endregion
		
		#endregion
		
		#region Public Properties
		#region Definition
		
		/// <summary>
		/// Property <see cref="DemandOfferItem.Definition"/>
		/// <para>
		/// Gets the definition of this demand offer.
		/// </para>
		/// </summary>
		public DemandOfferDefinition Definition
		{
			get {
				// The cast runs only while the cache is null, so the definition must be attached
				// before the first read. A definition of another type throws InvalidCastException
				// here.
				if (null == castedDefinition) {
					this.castedDefinition = (DemandOfferDefinition)this.definition;
				}
				return this.castedDefinition;
			}
		}
		
		#endregion
		#region Group
		
		/// <summary>
		/// Property <see cref="DemandOfferItem.Group"/>
		/// <para>
		/// Gets the item group all demand offers are held in.
		/// </para>
		/// </summary>
		public DemandOfferItemGroup Group
		{
			// This is null until an item manager is attached.
			get { return this.Manager == null ? null : this.Manager.N(); }
		}
		
		#endregion
		#region TypeStack
		
		/// <summary>
		/// Property <see cref="DemandOfferItem.TypeStack"/>
		/// <para>
		/// Gets the type hierarchy of this item.
		/// </para>
		/// </summary>
		internal override global::System.Type[] A() => TypeStack;
		internal global::System.Type[] TypeStack
		{
			// One static array is shared by every instance, so callers must not modify it.
			get { return types; }
		}
		
		#endregion
		#region PersistenceType
		
		/// <summary>
		/// Property <see cref="DemandOfferItem.PersistenceType"/>
		/// <para>
		/// Gets the persistence type which describes how an object shall be persisted.
		/// </para>
		/// </summary>
		internal override ItemManager.PersistenceType a() => PersistenceType;
		internal ItemManager.PersistenceType PersistenceType
		{
			get { return ItemManager.PersistenceType.Removable; }
		}
		
		#endregion
		#region Deserialize
		
		/// <summary>
		/// Method <see cref="DemandOfferItem.Deserialize"/>
		/// <para>
		/// Called in the process of deserializing this item.
		/// </para>
		/// </summary>
		/// <param name="itemManager">
		/// The <see cref="Life.Model.ItemManager"/> instance this item belongs to.
		/// </param>
		internal override void A(ItemManager itemManager)
		{
			if (null != (itemManager)) {
				DemandOfferDefinition definition = null;
				if (0u < this.aO) {
					definition = (itemManager).Definitions.DemandOffers.A(this.aO);
					// An id with no matching definition returns before anything is attached, so
					// the offer is neither grouped nor registered.
					if (null == definition) {
						return;
					}
				}
				// The manager must be attached first, because Group reads ItemManager and would be
				// null before this call.
				base.a(itemManager);
				if (0u < this.aO && null != (itemManager)) {
					base.A(definition);
				}
				(this).Group.a(this);
				itemManager.b().a(this);
			}
		}
		
		#endregion
		#region DemandOfferDefinitionId
		
		/// <summary>
		/// Serialized value of <see cref="DemandOfferItem.DemandOfferDefinitionId"/>.
		/// </summary>
		[global::ProtoBuf.ProtoMember(213)]
		[global::Common.Serialization.Property(PropertyName = "P213")]
		[global::System.ComponentModel.DefaultValue(0)]
		internal uint DemandOfferDefinitionIdValue
		{
			// Tag 213 and name P213 identify the value in saved data and must stay unchanged. The
			// serializers use this property, so loading raises no change event.
			get { return internalDemandOfferDefinitionId; }
			set { internalDemandOfferDefinitionId = value; }
		}
		
		/// <summary>
		/// Gets or sets the id of the demand offer definition.
		/// </summary>
		public uint DemandOfferDefinitionId
		{
			get { return DemandOfferDefinitionIdValue; }
			set {
				DemandOfferDefinitionIdValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandOfferDemandOfferDefinitionId, value);
				}
			}
		}
		
		#endregion
		#region Count
		
		/// <summary>
		/// Serialized value of <see cref="DemandOfferItem.Count"/>.
		/// </summary>
		[global::ProtoBuf.ProtoMember(214)]
		[global::System.ComponentModel.DefaultValue(1)]
		[global::Common.Serialization.Property(PropertyName = "P214")]
		internal ushort CountValue
		{
			// protobuf-net omits a count of 1. The DefaultValue must stay equal to the initializer
			// of 1, so an omitted count reloads as 1.
			get { return internalDemandOfferCount; }
			set { internalDemandOfferCount = value; }
		}
		
		/// <summary>
		/// Gets or sets the amount of times the result shall be executed simultaneously to fulfill its demand.
		/// </summary>
		public ushort Count
		{
			get { return CountValue; }
			set {
				CountValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandOfferDemandOfferCount, value);
				}
			}
		}
		
		#endregion
		#region Share
		
		/// <summary>
		/// Serialized value of <see cref="DemandOfferItem.Share"/>.
		/// </summary>
		[global::ProtoBuf.ProtoMember(215)]
		[global::Common.Serialization.Property(PropertyName = "P215")]
		[global::System.ComponentModel.DefaultValue(1f)]
		internal float ShareValue
		{
			// A share of 1f is omitted on save, so DefaultValue and the field initializer must
			// both stay 1f.
			get { return internalDemandOfferShare; }
			set { internalDemandOfferShare = value; }
		}
		
		/// <summary>
		/// Gets or sets the share an offer has within its demand.
		/// </summary>
		public float Share
		{
			get { return ShareValue; }
			set {
				ShareValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandOfferDemandOfferShare, value);
				}
			}
		}
		
		#endregion
		#region Executed
		
		/// <summary>
		/// Serialized value of <see cref="DemandOfferItem.Executed"/>.
		/// </summary>
		[global::Common.Serialization.Property(PropertyName = "P216")]
		[global::ProtoBuf.ProtoMember(216)]
		[global::System.ComponentModel.DefaultValue(false)]
		internal bool? ExecutedValue
		{
			// A false value matches the DefaultValue and is omitted on save. A null value is not
			// written either, so both null and false reload as false.
			get { return internalDemandOfferExecuted; }
			set { internalDemandOfferExecuted = value; }
		}
		
		/// <summary>
		/// Gets or sets whether this offer has been executed successfully at least once.
		/// </summary>
		public bool? Executed
		{
			get { return ExecutedValue; }
			set {
				// The value is stored before listeners are notified, so they read the new value.
				ExecutedValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandOfferDemandOfferExecuted, value);
				}
			}
		}
		
		#endregion
		#endregion
		#region Internals
		
		private static Type[] types = new Type[] { typeof(RootItem), typeof(DemandOfferItem) };
		private DemandOfferDefinition castedDefinition;
		private uint internalDemandOfferDefinitionId;
		/// <summary>
		/// The initializers give the values an omitted field reloads to and must match each
		/// DefaultValue attribute.
		/// </summary>
		private ushort internalDemandOfferCount = 1;
		private float internalDemandOfferShare = 1f;
		private bool? internalDemandOfferExecuted = false;
		
		#endregion
	}
}
