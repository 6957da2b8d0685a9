using System;
using System.Text;
using Life.Model.Data;
using Common.Serialization;
using Common.Linq;

namespace Life.Model
{
	/// <summary>
	/// A demand instance.
	/// </summary>
	[global::ProtoBuf.ProtoContract]
	public sealed class DemandItem : RootItem
	{
		#region Constructors
		
		/// <summary>
		/// Instantiates a new instance of <see cref="Life.Model.DemandItem"/>.
		/// </summary>
		internal DemandItem() { }
		
		#endregion
		
		#region Indexer
		
		#region State
		
		/// <summary>
		/// Field <see cref="Life.Model.DemandItem.State"/>
		/// <para>
		/// Indicates whether the current demand is initializing (calculating offers), started or already finished.
		/// </para>
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private DemandViewState state;
		
		/// <summary>
		/// Gets or sets the value of the field <see cref="Life.Model.DemandItem.State"/>.
		/// </summary>
		public DemandViewState State
		{
			// State has no ProtoMember, so it is not saved. A reloaded demand holds the default
			// DemandViewState until State is set again.
			get { return this.state; }
			internal set { this.state = value; }
		}

		public DemandViewState RunningStatus { get { return this.State; } }

		public long Activated { get { return this.DemandTimeStart; } set { this.DemandTimeStart = value; } }

		public long DurationTicks() { return this.DemandTimeStart; }

		public long ExpirationTime { get { return this.RunningDuration; } set { this.RunningDuration = value; } }

		public long Duration() { return this.RunningDuration; }

		public DemandDefinition c() { return this.Definition; }

		public ItemManager ItemManager { get { return this.Manager; } }
		
		#endregion
		#region ExecutionPossible
		
		/// <summary>
		/// Property <see cref="Life.Model.DemandItem.ExecutionPossible"/>
		/// <para>
		/// Returns true in the case that there are offers, every one of them attached to an offer, and both the planned start and finish time are set.
		/// </para>
		/// </summary>
		public bool ExecutionPossible
		{
			get {
				// This needs at least one offer, every offer linked to a scenario offer, and a
				// nonzero start time. ScenarioOffer is not serialized, so after a reload this
				// stays false until the offers are linked again.
				if (0 != this.Offers.Count && !this.Offers.Any(offer => null == offer.ScenarioOffer) && 0L != this.DemandTimeStart) {
					// A finish time of zero counts as not planned.
					return 0L != this.DemandTimeFinish;
				}
				return false;
			}
		}
		
		#endregion
		#region FinishGuaranteed
		
		/// <summary>
		/// Property <see cref="Life.Model.DemandItem.FinishGuaranteed"/>
		/// <para>
		/// Returns true in the case that every offer has been executed at least once. A demand without offers is always guaranteed.
		/// </para>
		/// </summary>
		public bool FinishGuaranteed
		{
			get {
				// Any on an empty collection is false, so a demand with no offers is guaranteed.
				// Executed.Value throws InvalidOperationException for an offer whose Executed is
				// null, so every offer must hold true or false when this is read.
				return !this.Offers.Any(offer => !offer.Executed.Value);
			}
		}
		
		#endregion
		#region ToString
		
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			// The first line holds the demand's own fields, and each offer follows on a line of
			// its own.
			builder.AppendLine(base.ToString() + string.Format(Strings.DemandItemFormat(), (this).AbsenceTimeStarted, (this).AbsenceDuration, (this).RunningDuration, (this).ExecutedCount, (this).State));
			foreach (var offer in this.Offers) {
				builder.AppendLine(offer.ToString());
			}
			return builder.ToString();
		}
		
		#endregion
		
		#endregion
		
		#region Public Properties
		#region Definition
		
		/// <summary>
		/// Property <see cref="DemandItem.Definition"/>
		/// <para>
		/// Gets the definition of this demand.
		/// </para>
		/// </summary>
		public DemandDefinition Definition
		{
			get {
				// The cast runs only while the cache is null, so the definition must be attached
				// before the first read. A definition of another type throws InvalidCastException
				// here.
				if (null == castedDefinition) {
					this.castedDefinition = (DemandDefinition)this.definition;
				}
				return this.castedDefinition;
			}
		}
		
		#endregion
		#region Group
		
		/// <summary>
		/// Property <see cref="DemandItem.Group"/>
		/// <para>
		/// Gets the item group all demands are held in.
		/// </para>
		/// </summary>
		public DemandItemGroup Group
		{
			// This is null until an item manager is attached.
			get { return this.Manager == null ? null : this.Manager.m(); }
		}
		
		#endregion
		#region TypeStack
		
		/// <summary>
		/// Property <see cref="DemandItem.TypeStack"/>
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
		/// Property <see cref="DemandItem.PersistenceType"/>
		/// <para>
		/// Gets the persistence type which describes how an object shall be persisted.
		/// </para>
		/// </summary>
		internal override ItemManager.PersistenceType a() => PersistenceType;
		internal ItemManager.PersistenceType PersistenceType
		{
			get { return ItemManager.PersistenceType.Archivable; }
		}
		
		#endregion
		#region Deserialize
		
		/// <summary>
		/// Method <see cref="DemandItem.Deserialize"/>
		/// <para>
		/// Called in the process of deserializing this item.
		/// </para>
		/// </summary>
		/// <param name="itemManager">
		/// The <see cref="Life.Model.ItemManager"/> instance this item belongs to.
		/// </param>
		internal override void A(ItemManager itemManager)
		{
			// A null manager leaves the item unattached and unregistered.
			if (null != (itemManager)) {
				DemandDefinition definition = null;
				if (0u < this.aO) {
					definition = (itemManager).Definitions.Demands.A(this.aO);
					// An id with no matching definition returns before anything is attached, so
					// the item is neither grouped nor registered. An id of zero skips the lookup
					// and attaches no definition.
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
		#region AbsenceTimeStarted
		
		/// <summary>
		/// Serialized value of <see cref="DemandItem.AbsenceTimeStarted"/>.
		/// </summary>
		[global::ProtoBuf.ProtoMember(209)]
		[global::System.ComponentModel.DefaultValue(0)]
		[global::Common.Serialization.Property(PropertyName = "P209")]
		internal long AbsenceTimeStartedValue
		{
			// The serializers read and write the *Value properties, which bypass change events so
			// that loading raises none. Tag 209 and name P209 identify the value in saved data and
			// must stay unchanged.
			get { return internalDemandAbsenceTimeStarted; }
			set { internalDemandAbsenceTimeStarted = value; }
		}
		
		/// <summary>
		/// Gets or sets the ticks value when this demands absence timer was started.
		/// </summary>
		public long AbsenceTimeStarted
		{
			get { return AbsenceTimeStartedValue; }
			set {
				// The value is stored before listeners are notified, so they read the new value.
				// An item without a manager raises nothing.
				AbsenceTimeStartedValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandDemandAbsenceTimeStarted, value);
				}
			}
		}
		
		#endregion
		#region DemandTimeFinish
		
		/// <summary>
		/// Serialized value of <see cref="DemandItem.DemandTimeFinish"/>.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(-9223372036854775808L)]
		[global::Common.Serialization.Property(PropertyName = "P210")]
		[global::ProtoBuf.ProtoMember(210)]
		internal long DemandTimeFinishValue
		{
			// protobuf-net omits a value equal to DefaultValue. This attribute must therefore
			// match the long.MinValue field initializer, or an omitted value would reload as a
			// different number.
			get { return internalDemandTimeFinish; }
			set { internalDemandTimeFinish = value; }
		}
		
		/// <summary>
		/// Gets or sets the demands planned finish time.
		/// </summary>
		public long DemandTimeFinish
		{
			get { return DemandTimeFinishValue; }
			set {
				DemandTimeFinishValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandDemandTimeFinish, value);
				}
			}
		}
		
		#endregion
		#region DemandTimeFinished
		
		/// <summary>
		/// Serialized value of <see cref="DemandItem.DemandTimeFinished"/>.
		/// </summary>
		[global::ProtoBuf.ProtoMember(211)]
		[global::Common.Serialization.Property(PropertyName = "P211")]
		[global::System.ComponentModel.DefaultValue(0)]
		internal long DemandTimeFinishedValue
		{
			get { return internalDemandTimeFinished; }
			set { internalDemandTimeFinished = value; }
		}
		
		/// <summary>
		/// Gets or sets the timestamp of when this demand was satisfied (executed).
		/// </summary>
		public long DemandTimeFinished
		{
			get { return DemandTimeFinishedValue; }
			set {
				DemandTimeFinishedValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandDemandTimeFinished, value);
				}
			}
		}
		
		#endregion
		#region Quest
		
		/// <summary>
		/// Gets or sets the quest this demand is attached to.
		/// </summary>
		public QuestItem Quest
		{
			get {
				// A QuestId of zero means no quest and never touches the manager. A nonzero id
				// needs an attached ItemManager, and an id the manager does not know yields null.
				return 0u < this.QuestId && this.Manager.J().Contains(this.QuestId) ? this.Manager.J()[this.QuestId] : null;
			}
			set {
				// Only the id is stored, so every read looks the quest up again. The event carries
				// Property.None and no value, unlike the other setters.
				QuestId = (null != (value)) ? (value).Id : 0u;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.None, null);
				}
			}
		}
		
		#endregion
		#region QuestId
		
		/// <summary>
		/// Gets or sets the id of the quest this demand is attached to.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(0)]
		[global::ProtoBuf.ProtoMember(212)]
		[global::Common.Serialization.Property(PropertyName = "P212")]
		internal uint QuestId
		{
			// Setting the id directly raises no change event; the Quest setter is the one that
			// notifies.
			get { return questId; }
			set { questId = value; }
		}
		
		#endregion
		#region Offers
		
		/// <summary>
		/// Property <see cref="DemandItem.Offers"/>
		/// <para>
		/// Gets a collection of all <see cref="Life.Model.DemandOfferItem"/> instances that have been created for this <see cref="Life.Model.DemandItem"/>.
		/// </para>
		/// </summary>
		public ItemCollection<DemandOfferItem> Offers
		{
			get {
				// The collection is built once from the ids loaded by deserialization. Ids
				// assigned after the first read are not applied to it.
				if (null == internalDemandOffers) {
					internalDemandOffers = new ItemCollection<DemandOfferItem>(this);
					internalDemandOffers.SetIdList(internalDemandOffersIds);
				}
				return this.internalDemandOffers;
			}
		}
		
		/// <summary>
		/// Gets or sets the ids of all items within the <see cref="Life.Model.DemandItem.Offers"/> collection, used during serialization and deserialization.
		/// </summary>
		[global::ProtoBuf.ProtoMember(217)]
		[global::System.ComponentModel.DefaultValue(null)]
		[global::Common.Serialization.Property(PropertyName = "P217")]
		internal uint[] OfferIds
		{
			get {
				// Every read refreshes the stored ids from the live collection, so a save reflects
				// the current offers.
				internalDemandOffersIds = Offers.GetIdList();
				if (internalDemandOffersIds.Length == 0) {
					// Null matches DefaultValue(null), so an empty offer list is left out of the
					// save.
					return null;
				}
				return this.internalDemandOffersIds;
			}
			set { internalDemandOffersIds = value; }
		}
		
		#endregion
		#region DemandTimeStart
		
		/// <summary>
		/// Serialized value of <see cref="DemandItem.DemandTimeStart"/>.
		/// </summary>
		[global::ProtoBuf.ProtoMember(220)]
		[global::Common.Serialization.Property(PropertyName = "P220")]
		[global::System.ComponentModel.DefaultValue(0)]
		internal long DemandTimeStartValue
		{
			get { return internalDemandTimeStart; }
			set { internalDemandTimeStart = value; }
		}
		
		/// <summary>
		/// Gets or sets the demands planned start time.
		/// </summary>
		public long DemandTimeStart
		{
			get { return DemandTimeStartValue; }
			set {
				DemandTimeStartValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandDemandTimeStart, value);
				}
			}
		}
		
		#endregion
		#region ExecutedCount
		
		/// <summary>
		/// Serialized value of <see cref="DemandItem.ExecutedCount"/>.
		/// </summary>
		[global::ProtoBuf.ProtoMember(226)]
		[global::Common.Serialization.Property(PropertyName = "P226")]
		[global::System.ComponentModel.DefaultValue(0)]
		internal uint ExecutedCountValue
		{
			get { return internalDemandExecutedCount; }
			set { internalDemandExecutedCount = value; }
		}
		
		/// <summary>
		/// Gets or sets the amount of times this demand was executed.
		/// </summary>
		public uint ExecutedCount
		{
			get { return ExecutedCountValue; }
			set {
				ExecutedCountValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandDemandExecutedCount, value);
				}
			}
		}
		
		#endregion
		#region AbsenceDuration
		
		/// <summary>
		/// Serialized value of <see cref="DemandItem.AbsenceDuration"/>.
		/// </summary>
		[global::ProtoBuf.ProtoMember(227)]
		[global::Common.Serialization.Property(PropertyName = "P227")]
		[global::System.ComponentModel.DefaultValue(0)]
		internal long AbsenceDurationValue
		{
			get { return internalDemandAbsenceDuration; }
			set { internalDemandAbsenceDuration = value; }
		}
		
		/// <summary>
		/// Gets or sets the amount of ticks the demands absence timer shall take.
		/// </summary>
		public long AbsenceDuration
		{
			get { return AbsenceDurationValue; }
			set {
				AbsenceDurationValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandDemandAbsenceDuration, value);
				}
			}
		}
		
		#endregion
		#region RunningDuration
		
		/// <summary>
		/// Serialized value of <see cref="DemandItem.RunningDuration"/>.
		/// </summary>
		[global::ProtoBuf.ProtoMember(228)]
		[global::Common.Serialization.Property(PropertyName = "P228")]
		[global::System.ComponentModel.DefaultValue(0)]
		internal long RunningDurationValue
		{
			get { return internalDemandRunningDuration; }
			set { internalDemandRunningDuration = value; }
		}
		
		/// <summary>
		/// Gets or sets the amount of ticks the demands running timer shall take.
		/// </summary>
		public long RunningDuration
		{
			get { return RunningDurationValue; }
			set {
				RunningDurationValue = value;
				if (this.Manager != null) {
					this.Manager.A(ItemManager.Event.UpdatedValue, this.TypeStack, this, Property.DemandDemandRunningDuration, value);
				}
			}
		}
		
		#endregion
		#endregion
		#region Internals
		
		private static Type[] types = new Type[] { typeof(RootItem), typeof(DemandItem) };
		private DemandDefinition castedDefinition;
		private long internalDemandAbsenceTimeStarted;
		private long internalDemandTimeFinished;
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private uint questId;
		private global::Life.Model.ItemCollection<DemandOfferItem> internalDemandOffers;
		/// <summary>
		/// The array starts empty rather than null, so Offers can be built before any ids are
		/// loaded.
		/// </summary>
		private uint[] internalDemandOffersIds = new uint[0];
		/// <summary>
		/// An unset finish time is long.MinValue, not zero. Keep this in step with the DefaultValue
		/// on DemandTimeFinishValue.
		/// </summary>
		private long internalDemandTimeFinish = -9223372036854775808L;
		private long internalDemandTimeStart;
		private uint internalDemandExecutedCount;
		private long internalDemandAbsenceDuration;
		private long internalDemandRunningDuration;
		
		#endregion
	}
}
