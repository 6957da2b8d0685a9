using System;
using Common.Linq;
using Common.MetaData;
using Common.Runtime.CompilerServices;
using Common.Serialization;
using System.ComponentModel;
using Life.Model.Data;
using ProtoBuf;

namespace Life.Model {
    /// <summary>
    /// Defines resources as items which natives are typically floating point numbers which will be represented internally as integer numbers typically by an multiplication with 1000000 (millionfold).
    /// </summary>
    [ProtoContract]
    public sealed class ResourceItem : RootItem {
        private ResourceDefinition castedDefinition;

        /// <summary>
        /// This array is shared by all instances and returned as is by GetItemType, so it must not
        /// be modified.
        /// </summary>
        private static Type[] types = new Type[]{typeof(RootItem), typeof(ResourceItem)}; 
        /// <summary>
        /// The value contains the stock amount in millionth units expressed with integer numbers. Use float values with the extension methods 'FromMillionths' and 'ToMillionthUnits'.
        /// </summary>
        private long internalStockAmount;

        /// <summary>
        /// The value contains the peak amount in millionth units expressed with integer numbers. Use float values with the extension methods 'FromMillionths' and 'ToMillionthUnits'.
        /// </summary>
        private long internalStockPeakAmount;

        /// <summary>
        /// The value contains the total increased amount in millionth units expressed with integer numbers. Use float values with the extension methods 'FromMillionths' and 'ToMillionthUnits'.
        /// </summary>
        private long internalStockTotalIncreasedAmount;

        /// <summary>
        /// The value contains the total decreased amount in millionth units expressed with integer numbers. Use float values with the extension methods 'FromMillionths' and 'ToMillionthUnits'.
        /// </summary>
        private long internalStockTotalDecreasedAmount;

        internal ResourceItem() { }

        /// <summary>
        /// Returns the value of the possible maximum stock limit.
        /// The returned amount is expressed in millionths units.
        /// </summary>
        /// <returns></returns>
        public long GetStockMaximumLimit() {
            return this.GetDefinition().GetMaximumStockLimit();
        }

        public new ResourceDefinition Definition { get { return GetDefinition(); } }
        /// <summary>
        /// Returns the instance of the value of the definition.
        /// </summary>
        /// <returns></returns>
        public ResourceDefinition GetDefinition() {
            // The cast is cached on first call, so a definition changed later through
            // SetDefinition is not reflected here.
            if (null == castedDefinition) {
                castedDefinition = (ResourceDefinition)definition;
            }
            return castedDefinition;
        }

        /// <summary>
        /// Returns the ItemGroup the item is assigned.
        /// </summary>
        /// <returns></returns>
        public ResourceItemGroup GetItemGroup() {
            return this.Manager == null ? null : this.Manager.C();
        }

        /// <summary>
        /// Returns the type this item has.
        /// </summary>
        /// <returns></returns>
        internal override Type[] A() => GetItemType();
        internal Type[] GetItemType() {
            return types;
        }

        /// <summary>
        /// Returns the supported persistence type.
        /// </summary>
        /// <returns></returns>
        internal override ItemManager.PersistenceType a() {
            return ItemManager.PersistenceType.UniqueRemovable;
        }

        internal override void A(ItemManager itemManager) {
            // A null manager leaves the item detached, and so does a non-zero definition id that
            // cannot be resolved; the item is then not added to any collection.
            if (itemManager == null) return;

            ResourceDefinition itemDefinition = null;
            if (this.aO > 0) {
                itemDefinition = itemManager.Definitions.Resources.GetDefinition(this.aO);
                if (null == itemDefinition)
                    return;
            }
            // The master is set before SetDefinition and GetItemGroup, which depends on it. An
            // item with id 0 keeps its current definition.
            base.a(itemManager);
            if (this.aO > 0 && null != itemManager) {
                A(itemDefinition);
            }
            // The item is registered in both the resource collection and the general item
            // collection.
            this.GetItemGroup().a(this);
            this.Manager.b().a(this);
        }

        internal long Amount { get { return StockAmount; } set { SetStockAmount(value); } }

        public long Quantity { get { return GetStockAmount(); } }

        internal long PeakAmount { get { return StockPeakAmount; } set { SetStockPeakAmount(value); } }

        /// <summary>
        /// Defines the amount in millinonths. Use GetStockAmount() and SetStockAmount() of the module FinderModule_Resources.
        /// </summary>
        [ProtoMember(33)]
        [DefaultValue(0)]
        [Common.Serialization.Property(PropertyName = "P33")]
        internal long StockAmount {
            get { return this.internalStockAmount; }
            set { this.internalStockAmount = value; }
        }

        /// <summary>
        /// Returns the stock amount of the resources. The stock value is an integer and is defined in millionth units (1000000 = 1 whole unit). Use SetAmount() to modify the value. Use methods from Extensions_Resource to convert the value to human-readable formats.
        /// </summary>
        /// <returns></returns>
        public long GetStockAmount() {
            return this.StockAmount;
        }

        /// <summary>
        /// Sets the stock amount of the resources. The stock value is an integer and has to be defined in millionth units (1000000 = 1 whole unit). Use GetAmount() to read the value. Use methods from Extensions_Resource to convert the value to human-readable formats.
        /// </summary>
        /// <param name="value"></param>
        internal void SetStockAmount(long value) {
            // The value is stored before notifying, so listeners read the new amount. Without a
            // manager there is no notification. For example, 2500000 means 2.5 units.
            this.StockAmount = value;
            if (null != this.Manager)
                this.Manager.A(ItemManager.Event.UpdatedValue, this.GetItemType(), this, Property.ResourceStockAmount, value);
        }

        /// <summary>
        /// The value contains the peak amount in millionth units expressed with integer numbers. Use float values with the extension methods 'FromMillionths' and 'ToMillionthUnits'.
        /// </summary>
        [ProtoMember(97)]
        [DefaultValue(0)]
        [Common.Serialization.Property(PropertyName = "P97")]
        internal long StockPeakAmount {
            get { return this.internalStockPeakAmount; }
            set { this.internalStockPeakAmount = value; }
        }

        /// <summary>
        /// Returns the amount in millionths units (1000000 = 1 whole unit).
        /// </summary>
        /// <returns></returns>
        public long GetStockPeakAmount() {
            return this.StockPeakAmount;
        }

        /// <summary>
        /// Sets the amount in millionths units (1000000 = 1 whole unit).
        /// </summary>
        /// <param name="value"></param>
        internal void SetStockPeakAmount(long value) {
            // This follows the same order as SetStockAmount. The peak is not compared against the
            // current stock here.
            this.StockPeakAmount = value;
            if (null != this.Manager) this.Manager.A(ItemManager.Event.UpdatedValue, this.GetItemType(), this, Property.ResourceStockPeakAmount, value);
        }

        /// <summary>
        /// The value contains the total increased amount in millionth units expressed with integer numbers. Use float values with the extension methods 'FromMillionths' and 'ToMillionthUnits'.
        /// </summary>
        [ProtoMember(178)]
        [DefaultValue(0)]
        [Common.Serialization.Property(PropertyName = "P178")]
        internal long StockTotalIncreasedAmount {
            get { return this.internalStockTotalIncreasedAmount; }
            set { this.internalStockTotalIncreasedAmount = value; }
        }

        /// <summary>
        /// Returns the amount in millionths units (1000000 = 1 whole unit).
        /// </summary>
        /// <returns></returns>
        public long GetStockTotalIncreasedAmount() {
            return this.StockTotalIncreasedAmount;
        }

        /// <summary>
        /// Sets the amount in millionths units (1000000 = 1 whole unit).
        /// </summary>
        /// <param name="value"></param>
        internal void SetStockTotalIncreasedAmount(long value) {
            // The total is stored as given rather than accumulated, so the caller must pass the
            // new running total.
            this.StockTotalIncreasedAmount = value;
            if (null != this.Manager) this.Manager.A(ItemManager.Event.UpdatedValue, this.GetItemType(), this, Property.ResourceStockTotalIncreasedAmount, value);
        }

        /// <summary>
        /// The value contains the total decreased amount in millionth units expressed with integer numbers. Use float values with the extension methods 'FromMillionths' and 'ToMillionthUnits'.
        /// </summary>
        [ProtoMember(179)]
        [DefaultValue(0)]
        [Common.Serialization.Property(PropertyName = "P179")]
        internal long StockTotalDecreasedAmount {
            get { return this.internalStockTotalDecreasedAmount; }
            set { this.internalStockTotalDecreasedAmount = value; }
        }

        /// <summary>
        /// Returns the amount in millionths units (1000000 = 1 whole unit).
        /// </summary>
        /// <returns></returns>
        public long GetStockTotalDecreasedAmount() {
            return this.StockTotalDecreasedAmount;
        }

        /// <summary>
        /// Sets the amount in millionths units (1000000 = 1 whole unit).
        /// </summary>
        /// <param name="value"></param>
        internal void SetStockTotalDecreasedAmount(long value) {
            // As with the increase total, the caller supplies the full running total in
            // millionths.
            this.StockTotalDecreasedAmount = value;
            if (null != this.Manager) this.Manager.A(ItemManager.Event.UpdatedValue, this.GetItemType(), this, Property.ResourceStockTotalDecreasedAmount, value);
        }
    }
}
