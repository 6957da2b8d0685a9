/*
 * Building item that stores production and repair timestamps and counters, derives progress
 * fractions from them, links to an optional parent building by id, and gathers offers for itself
 * and every descendant building. Each stored value sits in a private field reached through a
 * protobuf-tagged internal property, with a public getter and a public setter; the setter also
 * raises ItemManager.Event.UpdatedValue when the item has a manager. A(ItemManager) attaches the
 * item: it resolves the definition from aO, then registers the item with its group and two manager
 * collections. The parent id cF is resolved through Manager.k() on every p() call, and B() prefers
 * the parent's definition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using ProtoBuf;

namespace Life.Model
{
[ProtoContract]
public sealed class HarvestBuildingItem : TileObjectItem
{
	private static Type[] types = new Type[] { typeof(TileObjectItem), typeof(RootItem), typeof(HarvestBuildingItem) };

	private HarvestBuildingDefinition castedDefinition;
	/// <summary>
	/// Starts at long.MinValue to match the DefaultValue on Cy: protobuf-net skips writing a value
	/// equal to its DefaultValue and leaves the field unassigned when reading, so this initializer
	/// is what a loaded item ends up with; internalRepairTimeFinish and cA follow the same rule.
	/// </summary>
	private long internalProduceTimeFinish = long.MinValue;
	private long internalProduceTimeStart;
	private long internalRepairStartRewarded;
	private long internalRepairTimeFinish = long.MinValue;
	private long internalRepairTimeFinished;
	private long internalProduceTimeFinished;
	private long internalProduceRewarded;
	private uint internalProduceRewardedCount;
	private uint internalProducePartialRewardedCount;
	private uint internalProduceBoostedCount;
	private uint internalRepairBoostedCount;
	private long internalProduceBoosted;
	private uint internalProduceRewardedSinceRepairCount;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private uint internalParentId;

	internal HarvestBuildingItem() { }

	/// <summary>The definition of the parent building if there is one, otherwise the own definition.</summary>
	public HarvestBuildingDefinition B() {
		// When p() finds a parent, the parent's definition wins, so production timing in A(long)
		// follows the parent; p() runs its lookup twice here.
		return null != this.p() ? this.p().b() : this.b();
	}

	/// <summary>
	/// Only forwards to the repair fraction from a(time), which reads state without changing it.
	/// </summary>
	public float UpdateStocks(long time) { return this.a(time); }

	/// <summary>Production progress at the given time, between 0 and 1.</summary>
	public float A(long time) {
		// Returns 1 when B().CN is not positive or D() is at or before time; while D() still holds
		// its initial long.MinValue this is always the case.
		if (0f < this.B().CN && this.D() > time) {
			long duration = (long)(this.B().CN * 1e+07f);
			// E() cancels out, leaving time + duration - D(), so the result is 1 - (D() - time) /
			// duration; for example duration 100, D() 1000 and time 950 give 50 / 100 = 0.5. The
			// result stays within 0..1 only when time is at most one duration before D().
			long elapsed = time - this.E() + (this.E() + duration - this.D());
			return (float)elapsed / (float)duration;
		}
		return 1f;
	}

	/// <summary>Repair progress at the given time, between 0 and 1.</summary>
	public float a(long time) {
		// Same formula as A(long), but it uses this building's own b().CO rather than B(), with
		// G() as the end and F() cancelling out; returns 1 when b().CO is not positive or G() is
		// at or before time.
		if (0f < this.b().CO && this.G() > time) {
			long duration = (long)(this.b().CO * 1e+07f);
			long elapsed = time - this.F() + (this.F() + duration - this.G());
			return (float)elapsed / (float)duration;
		}
		return 1f;
	}

	/// <summary>
	/// Keys this building to its own definition's offers, then recursion adds descendants, so the
	/// result holds this building plus every building reached through the HarvestBuildingItem
	/// entries of T(). Dictionary.Add throws ArgumentException if a building is reached twice,
	/// which also stops a cyclic child chain.
	/// </summary>
	public IDictionary<HarvestBuildingItem, IList<OfferDefinition>> A(Family family) {
		Dictionary<HarvestBuildingItem, IList<OfferDefinition>> offers = new Dictionary<HarvestBuildingItem, IList<OfferDefinition>>();
		offers.Add(this, ((RootDefinition)this.b()).A(family));
		this.A(this, offers, family);
		return offers;
	}

	private void A(HarvestBuildingItem item, IDictionary<HarvestBuildingItem, IList<OfferDefinition>> offers, Family family) {
		// Entries of T() that are not buildings are skipped; each child is added before its own
		// children, depth first.
		foreach (HarvestBuildingItem child in Common.Linq.Enumerable.OfType<HarvestBuildingItem>((System.Collections.IEnumerable)item.T())) {
			offers.Add(child, ((RootDefinition)child.b()).A(family));
			this.A(child, offers, family);
		}
	}

	public HarvestBuildingItem A(OfferDefinition offerDefinition) {
		// Builds the full map for the offer's own Family, then returns the first building whose
		// list contains the offer; the Key of the default pair is null when no building does.
		IDictionary<HarvestBuildingItem, IList<OfferDefinition>> offers = this.A(((Data.EntityDefinitionBase)offerDefinition).Family);
		return Common.Linq.Enumerable.FirstOrDefault<KeyValuePair<HarvestBuildingItem, IList<OfferDefinition>>>(offers, entry => entry.Value.Contains(offerDefinition)).Key;
	}

	public new HarvestBuildingDefinition Definition { get { return b(); } }
	/// <summary>
	/// Casts definition once and caches it. While definition is null nothing is cached and each
	/// call casts again, and a definition that is not a HarvestBuildingDefinition throws
	/// InvalidCastException.
	/// </summary>
	public HarvestBuildingDefinition b() {
		if (null == (Data.EntityDefinitionBase)this.castedDefinition)
			this.castedDefinition = (HarvestBuildingDefinition)this.definition;
		return this.castedDefinition;
	}

	public HarvestBuildingItemGroup C() {
		return null == ((Data.EntityItemBase)this).Manager ? null : ((Data.EntityItemBase)this).Manager.k();
	}

	internal override Type[] A() { return types; }

	internal override ItemManager.PersistenceType a() { return ItemManager.PersistenceType.Archivable; }

	/// <summary>
	/// If aO names a definition the manager cannot find, the method returns before attaching or
	/// registering anything; with aO 0 no definition is looked up or assigned, but the item is
	/// still attached and registered.
	/// </summary>
	internal override void A(ItemManager manager) {
		if (null != manager) {
			HarvestBuildingDefinition definition = null;
			if (0u < this.aO) {
				definition = manager.Definitions.HarvestBuildings.A(this.aO);
				if (null == (Data.EntityDefinitionBase)definition)
					return;
			}
			((Data.EntityItemBase)this).a(manager);
			if (0u < this.aO && null != manager)
				((Data.EntityItemBase)this).A((Data.EntityDefinitionBase)definition);
			// C() is null while Manager is null, so this call depends on the preceding a(manager)
			// having set it.
			this.C().a(this);
			manager.G().a((TileObjectItem)this);
			manager.b().a((RootItem)this);
		}
	}

	/// <summary>
	/// ProtoMember numbers are the wire tags of stored data, so changing or reusing one breaks
	/// reading items saved earlier.
	/// </summary>
	[ProtoMember(60), Common.Serialization.Property(PropertyName = "P60"), DefaultValue(long.MinValue)]
	internal long Cy { get { return this.internalProduceTimeFinish; } set { this.internalProduceTimeFinish = value; } }

	public long D() { return this.Cy; }

	/// <summary>
	/// Every setter below follows this pattern: write through the internal property, then raise
	/// UpdatedValue with the matching Property key only when a manager is attached, so changes made
	/// before attachment raise nothing.
	/// </summary>
	public void b(long value) {
		this.Cy = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingProduceTimeFinish, value);
	}
	
	[ProtoMember(67), Common.Serialization.Property(PropertyName = "P67"), DefaultValue(0)]
	internal long CZ { get { return this.internalProduceTimeStart; } set { this.internalProduceTimeStart = value; } }

	public long E() { return this.CZ; }

	public void c(long value) {
		this.CZ = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingProduceTimeStart, value);
	}
	
	[ProtoMember(69), Common.Serialization.Property(PropertyName = "P69"), DefaultValue(0)]
	internal long Cz { get { return this.internalRepairStartRewarded; } set { this.internalRepairStartRewarded = value; } }

	public long F() { return this.Cz; }

	public void d(long value) {
		this.Cz = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingRepairStartRewarded, value);
	}
	
	[ProtoMember(72), Common.Serialization.Property(PropertyName = "P72"), DefaultValue(long.MinValue)]
	internal long cA { get { return this.internalRepairTimeFinish; } set { this.internalRepairTimeFinish = value; } }

	public long G() { return this.cA; }

	public void e(long value) {
		this.cA = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingRepairTimeFinish, value);
	}
	
	[ProtoMember(76), Common.Serialization.Property(PropertyName = "P76"), DefaultValue(0)]
	internal long ca { get { return this.internalRepairTimeFinished; } set { this.internalRepairTimeFinished = value; } }

	public long H() { return this.ca; }

	public void f(long value) {
		this.ca = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingRepairTimeFinished, value);
	}
	
	[ProtoMember(78), Common.Serialization.Property(PropertyName = "P78"), DefaultValue(0)]
	internal long cB { get { return this.internalProduceTimeFinished; } set { this.internalProduceTimeFinished = value; } }

	public long I() { return this.cB; }

	public void g(long value) {
		this.cB = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingProduceTimeFinished, value);
	}
	
	[ProtoMember(82), Common.Serialization.Property(PropertyName = "P82"), DefaultValue(0)]
	internal long cb { get { return this.internalProduceRewarded; } set { this.internalProduceRewarded = value; } }

	public long J() { return this.cb; }

	public void h(long value) {
		this.cb = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingProduceRewarded, value);
	}
	
	[ProtoMember(98), Common.Serialization.Property(PropertyName = "P98"), DefaultValue(0)]
	internal uint cC { get { return this.internalProduceRewardedCount; } set { this.internalProduceRewardedCount = value; } }

	public uint K() { return this.cC; }

	public void a(uint value) {
		this.cC = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingProduceRewardedCount, value);
	}
	
	[ProtoMember(133), Common.Serialization.Property(PropertyName = "P133"), DefaultValue(0)]
	internal uint cc { get { return this.internalProducePartialRewardedCount; } set { this.internalProducePartialRewardedCount = value; } }

	public uint L() { return this.cc; }

	public void b(uint value) {
		this.cc = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingProducePartialRewardedCount, value);
	}
	
	[ProtoMember(139), Common.Serialization.Property(PropertyName = "P139"), DefaultValue(0)]
	internal uint cD { get { return this.internalProduceBoostedCount; } set { this.internalProduceBoostedCount = value; } }

	public uint M() { return this.cD; }

	public void c(uint value) {
		this.cD = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingProduceBoostedCount, value);
	}
	
	[ProtoMember(142), Common.Serialization.Property(PropertyName = "P142"), DefaultValue(0)]
	internal uint cd { get { return this.internalRepairBoostedCount; } set { this.internalRepairBoostedCount = value; } }

	public uint N() { return this.cd; }

	public void d(uint value) {
		this.cd = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingRepairBoostedCount, value);
	}
	
	[ProtoMember(167), Common.Serialization.Property(PropertyName = "P167"), DefaultValue(0)]
	internal long cE { get { return this.internalProduceBoosted; } set { this.internalProduceBoosted = value; } }

	public long O() { return this.cE; }

	public void i(long value) {
		this.cE = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingProduceBoosted, value);
	}
	
	[ProtoMember(169), Common.Serialization.Property(PropertyName = "P169"), DefaultValue(0)]
	internal uint ce { get { return this.internalProduceRewardedSinceRepairCount; } set { this.internalProduceRewardedSinceRepairCount = value; } }

	public uint P() { return this.ce; }

	public void e(uint value) {
		this.ce = value;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.HarvestBuildingProduceRewardedSinceRepairCount, value);
	}

	/// <summary>The parent building, or null if there is none.</summary>
	public HarvestBuildingItem p() {
		// A cF of 0 means no parent and short-circuits before Manager is read; a nonzero cF on an
		// item with no manager throws NullReferenceException, and an id missing from the group
		// yields null.
		if (0u < this.cF && ((Data.EntityItemBase)this).Manager.k().Contains(this.cF))
			return ((Data.EntityItemBase)this).Manager.k()[this.cF];
		return null;
	}

	public void A(HarvestBuildingItem parent) {
		// Stores the parent's an, or 0 to clear the link; unlike the value setters, the event
		// carries Property.None and a null value.
		this.cF = null != parent ? ((Data.EntityItemBase)parent).an : 0u;
		if (null != ((Data.EntityItemBase)this).Manager)
			((Data.EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.None, null);
	}

	/// <summary>
	/// 0 is the no-parent value and matches DefaultValue, so items without a parent write nothing
	/// for this tag.
	/// </summary>
	[ProtoMember(189), Common.Serialization.Property(PropertyName = "P189"), DefaultValue(0)]
	internal uint cF { get { return this.internalParentId; } set { this.internalParentId = value; } }
}
}
