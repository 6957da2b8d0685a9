/*
 * Tracks the tile-object items on the playfield, loads each item's display object asynchronously
 * and turns world clicks into item selection. ItemChangeRepresentation starts a load job and asks
 * UnityTileObjectRepresentationFactory for the GameObject. A newer load or a removal invalidates
 * the item's previous job, so a stale result is destroyed in RepresentationLoadedCallback instead
 * of being shown. A valid result replaces any earlier display, is snapped to the item's tile and
 * rotation and is announced through RepresentationLoaded.
 */
namespace CastleLife.View
{
	public sealed class UnityTileObjectMainViewComponent
	{
		/// <summary>
		/// Items this component tracks; an item enters in ItemAdd or when its load completes, and
		/// leaves only through the public ItemRemove.
		/// </summary>
		readonly System.Collections.Generic.List<Life.Model.TileObjectItem> items = new System.Collections.Generic.List<Life.Model.TileObjectItem>();
		
		/// <summary>
		/// One load request per call to ItemChangeRepresentation. IsValid turns false once a newer
		/// request or a removal supersedes it, and IsDone turns true when its result arrives.
		/// Bundle and Stage are kept so LoadItems can start the same load again. Entries in
		/// loadJobs are replaced, not removed, so a finished job stays there with IsDone set.
		/// </summary>
		private class LoadJob
		{
			public Life.Model.TileObjectItem Item;
			public bool IsValid;
			public bool IsDone;
			public string Bundle;
			public ushort Stage;
		}
		
		readonly System.Collections.Generic.Dictionary<Life.Model.TileObjectItem, CastleLife.View.UnityTileObjectMainViewComponent.LoadJob> loadJobs = new System.Collections.Generic.Dictionary<Life.Model.TileObjectItem, CastleLife.View.UnityTileObjectMainViewComponent.LoadJob>();
		readonly CastleLife.View.UnityTileObjectMainMediator mediator;
		readonly Life.Unity.Model.UnityViewProxy facade;
		readonly Life.Unity.Model.IUnityScene scene;
		readonly System.Collections.Generic.IEnumerable<Life.Unity.Model.UnityWindowElement> windowElements;
		public event System.EventHandler<CastleLife.View.UnityTileObjectMainViewComponent.LoadedEventArgs> RepresentationLoaded;
		
		public class LoadedEventArgs : System.EventArgs
		{
			public LoadedEventArgs(Life.Model.RootItem item, Life.Unity.Model.IDisplayObject display)
			{
				this.Item = item;
				this.Display = display;
			}
			
			public Life.Model.RootItem Item { get; private set; }
			public Life.Unity.Model.IDisplayObject Display { get; private set; }
		}
		
		public UnityTileObjectMainViewComponent(CastleLife.View.UnityTileObjectMainMediator mediator, Life.Unity.Model.IUnityScene scene, System.Collections.Generic.IEnumerable<Life.Unity.Model.UnityWindowElement> windowElements)
		{
			this.mediator = mediator;
			this.facade = mediator.Facade;
			this.scene = scene;
			this.windowElements = windowElements;
			foreach (Life.Unity.Model.UnityWindowElement item in this.windowElements)
			{
				item.AddInputEventListener(this.Input);
			}
		}
		
		internal void ItemAdd(Life.Model.TileObjectItem item)
		{
			// When item.T() has entries, the tracked item contained in it hands its display object
			// to the new item through ItemChildAdd; the new item is tracked either way.
			if ((0 < item.T().Count))
			{
				Life.Model.TileObjectItem parent = Common.Linq.Enumerable.SingleOrDefault<Life.Model.TileObjectItem>(this.items, ((Life.Model.TileObjectItem item1) => 
        item.T().Contains(item1)
        ));
				if ((null != parent))
				{
					this.ItemChildAdd(parent, item);
				}
			}
			this.items.Add(item);
		}
		
		internal void ItemRemove(Life.Model.TileObjectItem item)
		{
			this.ItemRemove(item, true);
			this.items.Remove(item);
		}
		
		internal void ItemsRemove(System.Collections.Generic.IEnumerable<Life.Model.TileObjectItem> items)
		{
			foreach (Life.Model.TileObjectItem item in items)
			{
				this.ItemRemove(item);
			}
		}
		
		/// <summary>
		/// Places an existing display at the item's tile at height zero, with the rotation derived
		/// from item.Rotation; an item with no display object is left alone.
		/// </summary>
		internal void ItemRemoveRequest(Life.Model.TileObjectItem item)
		{
			if (this.facade.RepresentationManager.HasDisplayObject(item))
			{
				Life.Unity.Model.IDisplayObject display = this.facade.RepresentationManager.GetDisplayObject(item);
				display.SetPosition(new Common.Math.Vector3F(item.PositionTileX, 0.0f, item.PositionTileZ));
				display.SetRotation(LifeViewMonoBehaviour.TileObjectDisplayObjectBase.GetRotationByMirror(item.Rotation));
			}
		}
		
		internal bool ItemsContains(Life.Model.TileObjectItem item)
		{
			return this.items.Contains(item);
		}
		
		internal Life.Unity.Model.IDisplayObject ItemGetDisplay(Life.Model.TileObjectItem item)
		{
			return this.facade.RepresentationManager.GetDisplayObject(item);
		}
		
		internal void ItemChangeRepresentation(Life.Model.TileObjectItem item, string bundle, ushort stage)
		{
			// Creating the job invalidates any earlier one for this item, so only this request's
			// result will be shown.
			CastleLife.View.UnityTileObjectMainViewComponent.LoadJob job = this.GetLoadJobForItem(item);
			job.Bundle = bundle;
			job.Stage = stage;
			// One-element arrays: the job travels in the data array so the callback can pair the
			// result with its job.
			Life.Unity.Model.UnityTileObjectRepresentationFactory.Create(new Life.Model.TileObjectItem[] {
        item
      }, new string[] {
        bundle
      }, new ushort[] {
        stage
      }, this.RepresentationLoadedCallback, new object[] {
        job
      }, this.facade.ResourceManager);
		}
		
		/// <summary>
		/// True while the load of this item's type asset, started for this item, has not come back
		/// (an item placed again before its view arrived).
		/// </summary>
		internal bool IsTypeItemBeingLoaded(Life.Model.TileObjectItem item)
		{
			return null != this.GetRunningLoadJob(item);
		}
		
		/// <summary>
		/// Each item's running load is started again with the same bundle and stage; items with no
		/// running load are left as they are.
		/// </summary>
		internal void LoadItems(System.Collections.Generic.IEnumerable<Life.Model.TileObjectItem> items)
		{
			foreach (Life.Model.TileObjectItem item in items)
			{
				CastleLife.View.UnityTileObjectMainViewComponent.LoadJob running = this.GetRunningLoadJob(item);
				if (null != running)
				{
					// This creates a new job and invalidates the running one, so the first load's
					// result is destroyed when it returns.
					this.ItemChangeRepresentation(item, running.Bundle, running.Stage);
				}
			}
		}
		
		CastleLife.View.UnityTileObjectMainViewComponent.LoadJob GetRunningLoadJob(Life.Model.TileObjectItem item)
		{
			CastleLife.View.UnityTileObjectMainViewComponent.LoadJob job;
			if (this.loadJobs.TryGetValue(item, out job) && job.IsValid && !job.IsDone)
			{
				return job;
			}
			return null;
		}
		
		void ItemChangeRepresentation(Life.Model.TileObjectItem item, Life.Unity.Model.IDisplayObject display)
		{
			display.SetScene(this.scene);
			this.facade.RepresentationManager.AddRepresentation(item, display);
		}
		
		void ItemRemove(Life.Model.TileObjectItem item, bool remove)
		{
			// Invalidating first means a load still on its way for this item is discarded when it
			// arrives. With remove false the display is only unregistered, not destroyed, so the
			// caller can reuse it.
			this.invalidateLoadJob(item);
			if (this.facade.RepresentationManager.HasDisplayObject(item))
			{
				Life.Unity.Model.IDisplayObject display = this.facade.RepresentationManager.RemoveRepresentation(item);
				if (remove)
				{
					display.Destroy();
				}
			}
		}
		
		void ItemChildAdd(Life.Model.TileObjectItem item, Life.Model.TileObjectItem itemNew)
		{
			if (this.facade.RepresentationManager.HasDisplayObject(item))
			{
				Life.Unity.Model.IDisplayObject display = this.facade.RepresentationManager.GetDisplayObject(item);
				// The parent's display is unregistered without being destroyed and registered
				// again under the new item; the parent itself stays in the items list.
				this.ItemRemove(item, false);
				this.ItemChangeRepresentation(itemNew, display);
			}
		}
		
		void RepresentationLoadedCallback(System.Collections.Generic.Dictionary<string, UnityEngine.GameObject> results, object[] data)
		{
			// Results are paired with jobs by position, which relies on the results being
			// enumerated in the order the data array was built; each call from
			// ItemChangeRepresentation carries one of each.
			int dataIndex = 0;
			foreach (System.Collections.Generic.KeyValuePair<string, UnityEngine.GameObject> pair in results)
			{
				CastleLife.View.UnityTileObjectMainViewComponent.LoadJob job = data[dataIndex++] as CastleLife.View.UnityTileObjectMainViewComponent.LoadJob;
				// Marked done before the validity check, so even a discarded job no longer counts
				// as running.
				job.IsDone = true;
				if (job.IsValid)
				{
					LifeViewMonoBehaviour.TileObjectDisplayObjectBase display = Life.Unity.Utility.UnityGameObjectHelper.FindComponent<LifeViewMonoBehaviour.TileObjectDisplayObjectBase>(pair.Value, true);
					Life.Model.TileObjectItem item = display.Item;
					if (this.facade.RepresentationManager.HasDisplayObject(item))
					{
						// The older display is destroyed and the item is dropped from the list,
						// then added back below. This also invalidates the job being handled,
						// whose IsValid has already been read.
						this.ItemRemove(item);
					}
					this.ItemChangeRepresentation(item, display);
					if ((false == this.items.Contains(item)))
					{
						this.items.Add(item);
					}
					this.ItemRemoveRequest(item);
					if ((null != this.RepresentationLoaded))
					{
						this.RepresentationLoaded(this, new CastleLife.View.UnityTileObjectMainViewComponent.LoadedEventArgs(item, display));
					}
				}
				else
				{
					// A superseded load's GameObject is destroyed, so it never appears in the
					// scene.
					UnityEngine.Object.Destroy(pair.Value);
				}
			}
		}
		
		void Input(object sender, Life.Unity.Model.UnityWindowElement.InputEventArgs eventArgs)
		{
			if ((eventArgs.Input.ClickTarget == Life.Unity.Controller.UnityInputHandler.EventTarget.World))
			{
				UnityEngine.Ray ray = this.facade.GetCamera().ScreenPointToRay(eventArgs.Input.ClickPosition);
				System.Collections.Generic.IEnumerable<Life.Unity.Common.Collision.UnityRaycastHit> result = Life.Unity.Common.Collision.UnityCollision.Raycast(ray, this.facade.GetCamera().CullingMask);
				Life.Model.PlayfieldItem playfield = this.mediator.GetProxy<Life.Model.PlayfieldProxy>().Playfield;
				foreach (Life.Unity.Common.Collision.UnityRaycastHit hit in result)
				{
					LifeViewMonoBehaviour.TileObjectDisplayObjectBase display = Life.Unity.Utility.UnityComponentHelper.FindComponent<LifeViewMonoBehaviour.TileObjectDisplayObjectBase>(hit.Transform, true);
					if ((null == display))
					{
						display = Life.Unity.Utility.UnityComponentHelper.FindComponent<LifeViewMonoBehaviour.TileObjectDisplayObjectBase>(hit.Transform.parent, true);
					}
					// A hit on a tile object outside the playfield stock is skipped and the search
					// goes on; the first hit with no tile object, or with one that has no item,
					// ends it.
					if (((null != display) && (null != display.Item)))
					{
						if (playfield.EnumerateStock().Contains(display.Item))
						{
							// Only an item on the current playfield takes the click. Blocking
							// stops other handlers from receiving it.
							eventArgs.Finish();
							UnityEngine.Vector3 v = ray.origin;
							// The ray origin with z set to zero is mapped back through the
							// isometric transform. Subtracting the display's position gives the
							// click's offset from the item, which is passed with the item to
							// SelectTileObjectItem.
							v.z = 0f;
							Common.Math.Vector3F newPosition = Life.Unity.Application.UnityConfig.IsometricTransform.BackwardTransform(Life.Unity.Utility.UnityConversionHelper.UnityToCommon(v));
							this.mediator.SelectTileObjectItem(display.Item, (newPosition - display.Position));
							return;
						}
					}
					else
					{
						break;
					}
				}
			}
		}
		
		CastleLife.View.UnityTileObjectMainViewComponent.LoadJob GetLoadJobForItem(Life.Model.TileObjectItem item)
		{
			// The old job is invalidated before its entry is replaced, because a pending factory
			// call still holds it and must see it as stale.
			CastleLife.View.UnityTileObjectMainViewComponent.LoadJob job = new CastleLife.View.UnityTileObjectMainViewComponent.LoadJob();
			job.Item = item;
			job.IsValid = true;
			this.invalidateLoadJob(item);
			if ((false == this.loadJobs.ContainsKey(item)))
			{
				this.loadJobs.Add(item, job);
			}
			else
			{
				this.loadJobs[item] = job;
			}
			return job;
		}
		
		void invalidateLoadJob(Life.Model.TileObjectItem item)
		{
			if (this.loadJobs.ContainsKey(item))
			{
				this.loadJobs[item].IsValid = false;
			}
		}
	}
}
