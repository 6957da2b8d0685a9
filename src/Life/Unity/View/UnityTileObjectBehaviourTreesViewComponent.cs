/*
 * Maps each tile object item to a shared behaviour composite and forwards behaviour tree events to
 * the composite of the item they concern. Setting a composite replaces any earlier one for that
 * item. Events for items without a composite are ignored.
 */
using System.Collections.Generic;
using Life.Model;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectBehaviourTreesViewComponent
	{
		private readonly IDictionary<TileObjectItem, SharedComposite> sharedBehaviour = new Dictionary<TileObjectItem, SharedComposite>();

		public UnityTileObjectBehaviourTreesViewComponent() { }

		/// <summary>
		/// Replaces the tree the item had, as a placed item that was moved comes back to it.
		/// </summary>
		public void SetComposite(TileObjectItem item, SharedComposite sharedComposite)
		{
			sharedBehaviour[item] = sharedComposite;
		}

		public void RemoveComposite(TileObjectItem item)
		{
			sharedBehaviour.Remove(item);
		}

		public bool HasComposite(TileObjectItem item)
		{
			return sharedBehaviour.ContainsKey(item);
		}

		public void FireEvent(TileObjectItem item, IBehaviourTreeEvent evt)
		{
			if (null == item)
			{
				var destructEvent = evt as ViewDestructEvent;

				// The log names the event type. For a destruct event it names that event's offer
				// item, or notes that the item is null.
				Log.Error("Item for event {0} can not be null;\n{1}", null == destructEvent ? evt.GetType().ToString() : "ViewDestructEvent", null == destructEvent || destructEvent.OfferItem == null ? "Item: NULL" : destructEvent.OfferItem.ToString());
			}

			SharedComposite composite;

			if (sharedBehaviour.TryGetValue(item, out composite))
			{
				composite.Execute(item, evt);
			}
		}
	}
}
