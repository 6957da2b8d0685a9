/*
 * Shows the tile object being placed from an offer and chooses where it first appears. Setting an
 * item starts an asynchronous load of its representation. When the load returns, the display
 * object is registered with the representation manager, positioned, and the listeners are told.
 * The first item goes to the placeable tile nearest the camera's focus. Later items continue from
 * the recorded placements, so each new item lands beside the previous one where possible.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Math;
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectOfferViewComponent
	{
		public class LoadedEventArgs : EventArgs
		{
            public RootItem Item
            {
                get;
                private set;
            }

			public LoadedEventArgs(RootItem item)
			{
				Item = item;
			}
		}

		/// <summary>
		/// The three history lists are appended together, and SetContinued reads the last entry of
		/// each as the previous placement. Deactivating clears the definition and tile lists.
		/// </summary>
		private readonly List<TileObjectDefinition> definitionsHistory = new List<TileObjectDefinition>();
		private readonly List<ViewPlayfieldTile> tilesHistory = new List<ViewPlayfieldTile>();
		private readonly List<float> rotationHistory = new List<float>();
		private readonly PlayfieldProxy playfieldProxy;
		private readonly UnityViewProxy facade;
		private readonly IUnityModuleMediator parentMediator;

		public event EventHandler<LoadedEventArgs> OnRepresentationLoaded;

		private enum ItemPlaceMode
		{
			Centered,
			Continue
		}

		public bool Active { get; private set; }
		private TileObjectItem tileObjectItem;
		private IDisplayObject tileObject;

		public UnityTileObjectOfferViewComponent(IUnityModuleMediator parentMediator)
		{
			this.parentMediator = parentMediator;
			facade = parentMediator.Facade;
			playfieldProxy = parentMediator.GetProxy<PlayfieldProxy>();
		}

		public void SetActiveInternal(bool value)
		{
			Active = value;

			if (!value)
			{
				definitionsHistory.Clear();
				tilesHistory.Clear();
			}
		}

		public void SetTileObjectItem(TileObjectItem newItem, bool destroyCurrentTileObject)
		{
			// The first item, with empty history, is centred. An item that replaces a loaded one,
			// or that arrives while history remains, continues from the last placement.
			var mode = ItemPlaceMode.Centered;

			// Only an item whose display object has loaded is recorded, because its tile is read
			// from the object's position.
			if (null != tileObjectItem && null != tileObject)
			{
				definitionsHistory.Add(tileObjectItem.Definition);
				tilesHistory.Add(UnityConversionHelper.CommonToTile(tileObject.Position));
				rotationHistory.Add(tileObject.Rotation);
				mode = ItemPlaceMode.Continue;
			}
			else if (0 < definitionsHistory.Count)
			{
				mode = ItemPlaceMode.Continue;
			}

			if (null != newItem)
			{
				tileObjectItem = newItem;
				tileObject = null;

				// Loading is asynchronous; the placement mode and the item travel as the callback
				// arguments.
				UnityTileObjectRepresentationFactory.Create(new TileObjectItem[] { newItem }, OnTileObjectRepresentationCreated, new object[] { mode, newItem }, facade.ResourceManager);
			}
			else
			{
				ReleaseTileObject(destroyCurrentTileObject);
			}
		}

		private void OnTileObjectRepresentationCreated(Dictionary<String, GameObject> result, object[] args)
		{
			// Only one item is requested, so the first entry holds its object. A null object means
			// nothing was created, and nothing more happens.
			var item = result.First();
			var mode = (ItemPlaceMode)args[0];

			if (null != item.Value)
			{
				// A load that ends after its item was released or replaced is dropped with its object.
				if (!ReferenceEquals(args[1], tileObjectItem))
				{
					GameObject.Destroy(item.Value);
					return;
				}

				tileObject = item.Value.GetComponent(typeof(IDisplayObject)) as IDisplayObject;

				// The representation has to be registered before placement and before listeners hear
				// the load.
				facade.RepresentationManager.AddRepresentation(tileObjectItem, tileObject);
				SetRepresentationAfterLoad(mode);

				if (null != OnRepresentationLoaded)
				{
					OnRepresentationLoaded(this, new LoadedEventArgs(tileObjectItem));
				}
			}
		}

		private void SetRepresentationAfterLoad(ItemPlaceMode mode)
		{
			switch (mode)
			{
				case ItemPlaceMode.Centered:
					{
						SetInCenter();
						break;
					}
				case ItemPlaceMode.Continue:
					{
						SetContinued();
						break;
					}
			}
		}

		private void SetInCenter()
		{
			var transformation = Life.Unity.Application.UnityConfig.IsometricTransform;
			var commonCamPivot = facade.GetCamera().Position;

			// The camera position is flattened to z = 0, converted to common coordinates and
			// transformed backward through the isometric transform to find the point on the
			// playfield being looked at.
			commonCamPivot.z = 0;

			var isoTile = UnityConversionHelper.CommonToTile(transformation.BackwardTransform(UnityConversionHelper.UnityToCommon(commonCamPivot)));

			isoTile = GetValidTile(transformation.BackwardTransform(UnityConversionHelper.UnityToCommon(commonCamPivot)));

			// The item's tile coordinates and the object's position are both set to the chosen
			// tile.
			tileObjectItem.PositionTileX = isoTile.X;
			tileObjectItem.PositionTileZ = isoTile.Z;

			tileObject.SetPosition(UnityConversionHelper.TileToCommon(isoTile));
		}

		private void SetContinued()
		{
			var tile = tilesHistory.Last();
			var rotation = rotationHistory.Last();
			var def = definitionsHistory.Last();
			var lastxrange = def.Xrange;
			var lastyrange = def.Yrange;

			// With two or more recorded tiles, the step direction between the last two placements
			// is tried first.
			if (1 < tilesHistory.Count)
			{
				var prevTile = tilesHistory[tilesHistory.Count - 2];

				// A gap larger than the current item's footprint on either axis means the last two
				// placements were not neighbours, so the history restarts from the last tile.
				if (Mathf.Abs(prevTile.X - tile.X) > tileObjectItem.Definition.Xrange ||
					Mathf.Abs(prevTile.Z - tile.Z) > tileObjectItem.Definition.Yrange)
				{
					tilesHistory.Clear();
					tilesHistory.Add(tile);
				}
				else
				{
					// Each delta is clamped to -1, 0 or 1. Example: previous tile (10, 4), last
					// tile (8, 4), item 2 wide: the gap of 2 is not greater than 2, deltaX = 1 and
					// deltaY = 0. The tried tile is (8 - 2, 4) = (6, 4), which carries the row on
					// in the same direction.
					var deltaX = Mathf.Max(-1, Mathf.Min(1, prevTile.X - tile.X));
					var deltaY = Mathf.Max(-1, Mathf.Min(1, prevTile.Z - tile.Z));
					var offsetTile = new ViewPlayfieldTile(tile.X - deltaX * (int)tileObjectItem.Definition.Xrange, 0, tile.Z - deltaY * (int)tileObjectItem.Definition.Yrange);

					if (tileObjectItem.IsPlaceable(playfieldProxy.Item, offsetTile.X, offsetTile.Z))
					{
						SetContinue(offsetTile, rotation);
						return;
					}
				}
			}

			// The fallback candidates are tried in order: -X by the last item's width, -Z by the
			// new item's depth, +X by the new item's width, then +Z by the last item's depth.
			// Example: last tile (8, 4), last item 2 by 3, new item 1 by 1 gives (6, 4), (8, 3),
			// (9, 4), (8, 7).
			var tilesX = new[] { tile.X - lastxrange, tile.X, tile.X + tileObjectItem.Definition.Xrange, tile.X };
			var tilesZ = new[] { tile.Z, tile.Z - tileObjectItem.Definition.Yrange, tile.Z, tile.Z + lastyrange };

			for (int i = 0; i < tilesX.Length; ++i)
			{
				if (tileObjectItem.IsPlaceable(playfieldProxy.Item, (int)tilesX[i], (int)tilesZ[i]))
				{
					SetContinue(new ViewPlayfieldTile((int)tilesX[i], 0, (int)tilesZ[i]), rotation);
					return;
				}
			}

			// If no neighbour is placeable, the item is centred instead.
			SetInCenter();
		}

		private void SetContinue(ViewPlayfieldTile tile, float rotation)
		{
			tileObjectItem.PositionTileX = tile.X;
			tileObjectItem.PositionTileZ = tile.Z;

			tileObject.SetPosition(UnityConversionHelper.TileToCommon(tile));
			// The item stores the mirror value derived from the rotation, while the display object
			// gets the raw rotation.
			tileObjectItem.Rotation = LifeViewMonoBehaviour.TileObjectDisplayObjectBase.GetMirrorByRotation(rotation);
			tileObject.SetRotation(rotation);
		}

		/// <summary>
		/// Destroy is only requested for a current item whose display object has loaded; a null item
		/// makes this do nothing.
		/// </summary>
		private void ReleaseTileObject(bool destroy)
		{
			if (null != tileObjectItem)
			{
				if (destroy && null != tileObject)
				{
					tileObject.Destroy();
				}

				// The representation is unregistered even when the object is kept. Clearing the
				// item also makes any pending load destroy its object when it returns.
				facade.RepresentationManager.RemoveRepresentation(tileObjectItem);

				tileObjectItem = null;
			}
		}

		private struct TileDistanceVO
		{
			public ViewPlayfieldTile Tile;
			public float Distance;
		}

		private ViewPlayfieldTile GetValidTile(Vector3F lookAtTile)
		{
			var zones = PlayfieldZoneDefinition.A(facade.ModelProxy);
			// The tile under the looked-at point is returned only if no zone tile passes either
			// check.
			var closestTile = UnityConversionHelper.FloatToTile(lookAtTile.X, 0, lookAtTile.Z);
			var tiles = new List<TileDistanceVO>();

			foreach (var zone in zones)
			{
				// Loops run inclusively up to the zone's end coordinates.
				for (int x = zone.ZoneStartX; x <= zone.ZoneEndX; x++)
				{
					for (int y = zone.ZoneStartZ; y <= zone.ZoneEndZ; y++)
					{
						// Every tile of every zone is scored by its straight-line distance to the
						// looked-at point.
						tiles.Add(new TileDistanceVO() { Tile = new ViewPlayfieldTile(x, 0, y), Distance = (new Vector3F(x, 0, y) - lookAtTile).Magnitude });
					}
				}
			}

			// The list is sorted nearest first. List.Sort is not stable, so tiles at equal
			// distances may come in any order.
			tiles.Sort((a, b) =>
					{
						if (a.Distance < b.Distance) return -1;
						if (a.Distance > b.Distance) return 1;

						return 0;
					});

			// The first pass returns the nearest placeable tile. A second pass over the same order
			// applies the other check.
			foreach (var v in tiles)
			{
				if (tileObjectItem.IsPlaceable(playfieldProxy.Item, v.Tile.X, v.Tile.Z))
				{
					return v.Tile;
				}
			}

			foreach (var v in tiles)
			{
				if (tileObjectItem.B(playfieldProxy.Item, v.Tile.X, v.Tile.Z))
				{
					return v.Tile;
				}
			}

			return closestTile;
		}
	}
}
