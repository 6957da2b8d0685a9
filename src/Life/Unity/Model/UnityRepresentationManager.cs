using System;
using System.Collections.Generic;
using Life.Model;
using UnityEngine;

namespace Life.Unity.Model
{
	/// <summary>
	/// Unity display object container.
	/// </summary>
	public class UnityRepresentationManager
	{
		/// <summary>
		/// Display object added callback.
		/// </summary>
        private event Action<RootItem, IDisplayObject>    RepresentationAddedHandler;

		/// <summary>
		/// Display object removed callback.
		/// </summary>
        private event Action<RootItem> RepresentationRemovedHandler;
		
		/// <summary>
		/// Item display entities.
		/// </summary>
		private Dictionary<RootItem, IDisplayObject>	itemRepresentations = new Dictionary<RootItem, IDisplayObject>();

        private Dictionary<RootItem, List<Action<RootItem, IDisplayObject>>> addCallbacks = new Dictionary<RootItem, List<Action<RootItem, IDisplayObject>>>();
		
		/// <summary>
		/// Adds item's display object.
		/// </summary>
		public void AddRepresentation(RootItem item, IDisplayObject representation)
		{
			// Throws if the item already has a representation, so a second add for the same item
			// fails before any callback or event fires.
			this.itemRepresentations.Add(item, representation);

            // One-shot callbacks queued for this item run first, then the list is dropped, so each
            // queued callback fires at most once.
            if (this.addCallbacks.ContainsKey(item))
            {
                foreach (Action<RootItem, IDisplayObject > callback in this.addCallbacks[item])
                {
                    callback(item, representation);
                }
                this.addCallbacks.Remove(item);
            }

            // Global listeners are notified after the per-item callbacks, so they see the
            // representation already stored.
            if (null != this.RepresentationAddedHandler)
			{
				this.RepresentationAddedHandler(item, representation);
			}
		}
		
		/// <summary>
		/// Removes item display object.
		/// </summary>
        public IDisplayObject RemoveRepresentation(RootItem item)
		{
            // Returns null and raises no event when the item has no representation, so removing
            // twice is harmless.
            IDisplayObject representation = HasDisplayObject(item) ? GetDisplayObject(item) : null;

            if (null != representation)
            {
                this.itemRepresentations.Remove(item);
                if (null != this.RepresentationRemovedHandler)
                {
                    this.RepresentationRemovedHandler(item);
                }
            }

            return representation;
		}
		
		/// <summary>
		/// Determines whether this instance has view of item.
		/// </summary>
		public bool HasDisplayObject(RootItem item)
		{
			return this.itemRepresentations.ContainsKey(item);
		}
		
		/// <summary>
		/// Gets the representation of item.
		/// </summary>
        public IDisplayObject GetDisplayObject(RootItem item)
		{
			// Throws KeyNotFoundException when the item is missing; check HasDisplayObject first.
			return this.itemRepresentations[item];
		}
		
		/// <summary>
		/// Adds callback for display object adding.
		/// </summary>
        public void AddRepresentationAddHandler(Action<RootItem, IDisplayObject> handler)
		{
			this.RepresentationAddedHandler += handler;
		}
		
		/// <summary>
		/// Removes callback for display object adding.
		/// </summary>
        public void RemoveRepresentationAddHandler(Action<RootItem, IDisplayObject> handler)
		{
			this.RepresentationAddedHandler -= handler;
		}
		
		/// <summary>
		/// Adds callback for display object removing.
		/// </summary>
        public void AddRepresentationRemoveHandler(Action<RootItem> handler)
		{
			this.RepresentationRemovedHandler += handler;
		}
		
		/// <summary>
		/// Removes callback for display object removing.
		/// </summary>
        public void RemoveRepresentationRemoveHandler(Action<RootItem> handler)
		{
			this.RepresentationRemovedHandler -= handler;
		}

        /// <summary>
        /// Queues a callback that runs once, on the next AddRepresentation for this item. A
        /// callback queued after the item is already present waits for the next add.
        /// </summary>
        public void AddCallbackToRepresentationAdd(RootItem item, Action<RootItem, IDisplayObject> callback)
        {
            if (!this.addCallbacks.ContainsKey(item))
            {
                this.addCallbacks.Add(item, new List<Action<RootItem, IDisplayObject>>() { callback });
            }
            else
            {
                this.addCallbacks[item].Add(callback);
            }
        }

        /// <summary>
        /// Drops every queued callback for the item, not only the one passed in.
        /// </summary>
        public void RemoveCallbackOnRepresentationAdd(RootItem item, Action<RootItem, IDisplayObject> callback)
        {
            if (this.addCallbacks.ContainsKey(item))
            {
                this.addCallbacks.Remove(item);
            }
        }
    }
}
