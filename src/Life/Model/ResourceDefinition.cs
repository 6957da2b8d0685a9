using System;
using System.Diagnostics;
using Common.Collection;
using Common.Linq;
using Common.MetaData;
using Common.Runtime.CompilerServices;
using Common.Serialization;
using System.Linq.Expressions;
using System.Collections.Generic;
using Life.Model.Data;
using ProtoBuf;
using ProtoBuf.Meta;
using System.ComponentModel;
using Common.Helper;

namespace Life.Model {
    /// <summary>
    /// Defines resources as items which natives are typically floating point numbers which will be represented internally as integer numbers typically by an multiplication with 1000000 (millionfold).
    /// </summary>
    [ProtoContract]
    public sealed class ResourceDefinition : RootDefinition {
        /// <summary>
        /// See NumeratorResource.
        /// </summary>
        private ResourceDefinition internalNumeratorResource;

        /// <summary>
        /// See NumeratorResourceId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint internalNumeratorResourceId;

        /// <summary>
        /// See DenominatorResource.
        /// </summary>
        private ResourceDefinition internalDenominatorResource;

        /// <summary>
        /// See DenominatorResourceId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint internalDenominatorResourceId;

        /// <summary>
        /// The list of definitions of the categories this resource belongs to.
        /// </summary>
        private ICollection<CategoryDefinition> internalResourceCategoryDefinitionsList;

        /// <summary>
        /// For internal use only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalResourceCategoryDefinitionsIds;

        /// <summary>
        /// Defines a natural maximum stock limit for the resource.
        /// </summary>
        private long internalStockMaxLimit = Int64.MaxValue;
        
        /// <summary>
        /// Defines a natural minimum stock limit for the resource.
        /// </summary>
        private long internalStockMinLimit = Int64.MinValue;

        internal ResourceDefinition() { }

        /// <summary>
        /// Returns if there's a natural minimum stock limit of this resource definition.
        /// </summary>
        public bool HasMinimumStockLimit() {
            // Int64.MinValue is the sentinel for "no limit", so a limit explicitly set to that
            // value reads as absent.
            return Int64.MinValue != internalStockMinLimit;
        }

        /// <summary>
        /// Returns the natural minimum stock limit of this resource definition.
        /// The returned amount is expressed in millionths units.
        /// </summary>
        /// <returns></returns>
        public long GetMinimumStockLimit() {
            return internalStockMinLimit;
        }

        /// <summary>
        /// Returns if there's a natural maximum stock limit of this resource definition.
        /// </summary>
        public bool HasMaximumStockLimit() {
            // Int64.MaxValue is the sentinel for "no limit". For example, 5000000 (5 units)
            // reports a limit, while the default reports none.
            return Int64.MaxValue != internalStockMaxLimit;
        }

        /// <summary>
        /// Returns the natural maximum stock limit of this resource definition.
        /// The returned amount is expressed in millionths units.
        /// </summary>
        /// <returns></returns>
        public long GetMaximumStockLimit() {
            return internalStockMaxLimit;
        }

        public Family GetResourceType() { return Family; }

        public bool IsQuestItem() { return Manager.Tasks.Entries.Any(task => task.ObserveDefinitions.Contains(this)); }

        public string GuiResourceKeyName { get { return Name; } }

        /// <summary>
        /// Returns always typeof(ResourceItem).
        /// </summary>
        /// <returns></returns>
        public override Type A() {
            return typeof(ResourceItem);
        }

        /// <summary>
        /// Returns the ResourceDefinitionGroup the definition is assigned.
        /// </summary>
        /// <returns></returns>
        public ResourceDefinitionGroup GetDefinitionResourceGroup() {
            // The group is reached through the master, so this returns null before SetManager has
            // run.
            return this.Manager == null ? null : this.Manager.Resources;
        }

        internal override void A(DefinitionManager definitionManager) {
            // SetMaster must precede the group lookup, which returns null without a master.
            if (null != definitionManager) {
                base.a(definitionManager);
                this.GetDefinitionResourceGroup().A(this);
                this.Manager.Roots.Add(this);
            }
        }

        /// <summary>
        /// Returns the resource definition of the numerator.
        /// </summary>
        public ResourceDefinition NumeratorResource {
            get {
                // The lookup runs only for a non-zero id. An id that resolves to null is retried
                // on every access, because the cache test is for null.
                if(this.NumeratorResourceId > 0 && null == this.internalNumeratorResource)
                    this.internalNumeratorResource = this.GetDefinitionResourceGroup().GetDefinition(this.NumeratorResourceId);
                return this.internalNumeratorResource;
            }
        }

        [ProtoMember(95)]
        [Common.Serialization.Property(PropertyName = "P95")]
        [DefaultValue(0)]
        internal uint NumeratorResourceId {
            get { return this.internalNumeratorResourceId; }
            set { this.internalNumeratorResourceId = value; }
        }

        /// <summary>
        /// Returns the resource definition of the denominator.
        /// </summary>
        public ResourceDefinition DenominatorResource {
            get {
                // This has the same lazy resolution as NumeratorResource, with 0 meaning no
                // denominator.
                if (this.DenominatorResourceId > 0 && null == this.internalDenominatorResource) {
                    this.internalDenominatorResource = this.GetDefinitionResourceGroup().GetDefinition(this.DenominatorResourceId);
                }
                return this.internalDenominatorResource;
            }
        }

        [ProtoMember(96)]
        [Common.Serialization.Property(PropertyName = "P96")]
        [DefaultValue(0)]
        internal uint DenominatorResourceId {
            get { return this.internalDenominatorResourceId; }
            set { this.internalDenominatorResourceId = value; }
        }

        [ProtoMember(187)]
        [Common.Serialization.Property(PropertyName = "P187")]
        [DefaultValue(Int64.MaxValue)]
        internal long StockMaxLimit {
            get { return this.internalStockMaxLimit; }
            set { this.internalStockMaxLimit = value; }
        }

        [ProtoMember(188)]
        [Common.Serialization.Property(PropertyName = "P188")]
        [DefaultValue(Int64.MinValue)]
        internal long StockMinLimit {
            get { return this.internalStockMinLimit; }
            set { this.internalStockMinLimit = value; }
        }

        /// <summary>
        /// Returns the list of definitions of the categories this resource belongs to.
        /// </summary>
        public ICollection<CategoryDefinition> ResourceCategoryDefinitions {
            get {
                // Categories resolve lazily under SyncRoot. Unknown ids are skipped, and the
                // result is cached read-only.
                if (null == this.internalResourceCategoryDefinitionsList) {
                    lock (SyncRoot) {
                        if (null == this.internalResourceCategoryDefinitionsList) {
                            var length = null == this.internalResourceCategoryDefinitionsIds ? 0 : this.internalResourceCategoryDefinitionsIds.Length;

                            var createdResources = new EnhancedHashSet<CategoryDefinition>(length);
                            for (var i = 0; i < length; i++) {
                                var contained = this.Manager.Categories.GetDefinition(this.internalResourceCategoryDefinitionsIds[i]);
                                if (null != contained) createdResources.Add(contained);
                            }
                            this.internalResourceCategoryDefinitionsList = new ReadOnlyEnhancedHashSet<CategoryDefinition>(createdResources);
                        }
                    }
                }

                return this.internalResourceCategoryDefinitionsList;
            }
        }

        [ProtoMember(190)]
        [Common.Serialization.Property(PropertyName = "P190")]
        internal uint[] ResourceCategoryDefinitionIds {
            private get { return this.internalResourceCategoryDefinitionsIds; }
            set { this.internalResourceCategoryDefinitionsIds = value; }
        }
    }
}
