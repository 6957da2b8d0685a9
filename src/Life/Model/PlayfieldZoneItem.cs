using System;
using System.ComponentModel;
using ProtoBuf;
using Life.Model.Data;

namespace Life.Model
{
    /// <summary>
    /// Playfield zone items are the instances of <see cref="PlayfieldZoneDefinition"/> placed on the playfield.
    /// </summary>
    [ProtoContract]
    public sealed class PlayfieldZoneItem : RootItem
    {
        #region Construction
        internal PlayfieldZoneItem()
        {
        }
        #endregion

        #region Types support
        /// <summary>
        /// The type chain returned by GetItemTypes, from RootItem down to this type. It is shared
        /// by all instances and must not be changed.
        /// </summary>
        private static Type[] types = new Type[] { typeof(RootItem), typeof(PlayfieldZoneItem) };
        #endregion

        /// <summary>
        /// The IBehaviour container which will be used to handle this zone behaviour
        /// </summary>
        public IBehaviourContainer BehaviourContainer { get; set; }

        /// <summary>
        /// The state of the zone
        /// </summary>
        public PlayfieldZoneState PlayfieldZoneState { get; internal set; }

        #region Methods

        /// <summary>
        /// Gets a playfield zone definition associated to this item. Playfield zone definitions are optional.
        /// </summary>
        public PlayfieldZoneDefinition CastedDefinition
        {
            get
            {
                // The cast result is cached after the first read. A null definition is not cached,
                // so it is cast again on every read until one is set.
                if (null == this.castedDefinition)
                {
                    this.castedDefinition = (PlayfieldZoneDefinition)this.definition;
                }
                return this.castedDefinition;
            }
        }
        private PlayfieldZoneDefinition castedDefinition;
        #endregion

        #region RootItem
        /// <summary>
        /// Gets the group that contains all playfield zone items.
        /// </summary>
        /// <returns>The associated <see cref="PlayfieldZoneItemGroup"/> instance, or null if the current instance is not
        /// bound to any <see cref="ItemManager"/> yet.</returns>
        public PlayfieldZoneItemGroup GetPlayfieldZoneItemGroup()
        {
            return (null == this.Manager) ? null : this.Manager.h();
        }

        /// <summary>
        /// When overridden, gets the the run-time type array of the abstracted <see cref="RootItem"/> describing a hierarchy
        /// of all chained <see cref="RootItem"/> which can be used in higher-interface logic to e.g. gather all <see cref="RootItem"/>
        /// of a specific type along with their respective inheritance parents.
        /// </summary>
        /// <returns>A descending array of <see cref="Type"/> from <see cref="RootItem"/> to this <see cref="RootItem"/>s run-time type.</returns>
        internal override Type[] A() { return PlayfieldZoneItem.types; }

        /// <summary>
        /// When overridden, gets the persistence type for this particular <see cref="RootItem"/> derivate which will  affect how
        /// references to instances of this type are saved whenever <see cref="ItemManager.Save(ProgressChangedEventHandler, bool)"/>
        /// is called.
        /// </summary>
        /// <returns>The persistence type that defines how instances of this run-time type are persisted in items container files.</returns>
        internal override ItemManager.PersistenceType a()
        {
            return ItemManager.PersistenceType.Archivable;
        }

        /// <summary>
        /// When overridden, associates this <see cref="EntityItemBase"/> instance with the specified <see cref="ItemManager"/>
        /// implementing its abstracted methods.
        /// </summary>
        /// <param name="itemManager">The <see cref="ItemManager"/> this entity item belongs to.</param>
        internal override void A(ItemManager itemManager)
        {
            // A null manager leaves the item unassociated.
            if (null != itemManager)
            {
                PlayfieldZoneDefinition definition = null;
                // A DefinitionId of 0 means the item has no definition, which is allowed. A
                // non-zero id that does not resolve aborts the whole association before anything
                // is registered.
                if (0 < this.aO)
                {
                    definition = itemManager.Definitions.PlayfieldZones.A(this.aO);
                    if (null == definition)
                    {
                        return;
                    }
                }

                base.a(itemManager);

                // The base association runs before the definition is attached, and the item joins
                // its groups only after both steps.
                if (0 < this.aO && null != itemManager)
                {
                    this.A(definition);
                }

                // The item is registered in both the zone item group and the shared Roots group.
                this.GetPlayfieldZoneItemGroup().a(this);
                itemManager.b().a(this);
            }
        }
        #endregion

        #region item @ PropertyContainer

        /// <summary>
        /// Gets or sets the rewards chosen when this zone was unlocked.
        /// </summary>
        [Common.Serialization.Property(PropertyName = "P160"),
        DefaultValue(0),
        ProtoMember(160)]
        internal long UnlockRewarded { get; set; }

        /// <summary>
        /// Gets the rewards chosen when this zone was unlocked.
        /// </summary>
        public long GetUnlockRewarded()
        {
            return UnlockRewarded;
        }

        /// <summary>
        /// Sets the rewards chosen when this zone was unlocked and notifies the item manager about the change.
        /// </summary>
        public void SetUnlockRewarded(long unlockRewarded)
        {
            // The value is stored before the notification, so listeners reading the item see the
            // new value.
            this.UnlockRewarded = unlockRewarded;
            // With no manager the value is set without any notification.
            if (null != this.Manager)
            {
                this.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.PlayfieldZoneUnlockRewarded, unlockRewarded);
            }
        }
        #endregion
    }
}
