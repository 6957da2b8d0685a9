/*
 * Runs the on-playfield edit overlay for one tile object: while active it outlines every playfield
 * zone, moves the object's representation into a highlight scene with a substitute material, and
 * marks each footprint tile as free (yellow) or blocked (red). Configure chooses the item and the
 * allowed actions; SetupTileObjectInfo relies on OnMaterialsLoaded and OnLoadComplete having
 * already filled the materials and the button map. OnInput drags the representation in whole-tile
 * steps, checks each step against the playfield, and pans or zooms the camera. Button clicks go
 * through OnTriggerEvent to the mediator, and Reset undoes every visual change. All drag state
 * lives in the single dragData struct.
 */
namespace CastleLife.View
{
	using Common.Linq;
	using Common.Math;
	using Common.Utility;
	using Life.Model;
	using Life.Model.Data;
	using Life.Unity.Application;
	using Life.Unity.Common.Mvc;
	using Life.Unity.Controller;
	using Life.Unity.Model;
	using Life.Unity.Utility;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using za;
	/// <summary>Provides common functionality to assemble a designer window element.</summary>
	public sealed class UnityTileObjectEditViewComponent : Life.Unity.View.UnityUIViewComponentBase
	{
		/// <summary>
		/// OnMaterialsLoaded matches loaded assets against these names in a switch, so a material
		/// whose key differs from its constant here is never assigned.
		/// </summary>
		private const string AssetNameGridMaterial = "Misc/playfield_grid_material";

		private const string AssetNameTileGridMaterial = "Misc/playfield_tilegrid_material";

		private const string AssetNameTileMaterial = "Misc/playfield_tileobject_material";

		private const string AssetNameUIMoveInteractFunctions = "UI/hud_move_interact_functions";

		/// <summary>
		/// Only Min is read: the zone outlines are placed at world z = depthRange.Min + 1.
		/// </summary>
		private readonly FloatRange depthRange;

		private readonly UnityTileObjectEditMediator parentMediator;

		private readonly string parentWindowElement;

		/// <summary>
		/// RGBA (1, 1, 0, 1) is yellow; it becomes every vertex color of the marker used for free
		/// tiles.
		/// </summary>
		private readonly Color colorAvailable = new Color(1f, 1f, 0f, 1f);

		/// <summary>
		/// Red vertex color for markers on tiles already taken by another item.
		/// </summary>
		private readonly Color colorUnavailable = new Color(1f, 0f, 0f, 1f);

		/// <summary>
		/// While edited, the representation is moved into this scene; its former scene is kept in
		/// dragData.InitialScene so that Reset can move it back.
		/// </summary>
		private readonly IUnityScene highlightScene;

		/// <summary>
		/// World z that UpdatePosition gives every footprint marker once its x and y have been
		/// placed.
		/// </summary>
		private readonly float depthOffsetTileObjectGrid = -0.25f;

		private readonly UnityWindowElement windowElement;

		/// <summary>
		/// Marker pool. Entry 0 is the prototype built on the first SetOperationStatus call, and
		/// later entries are clones of it. The pool only grows; unused entries are just
		/// deactivated.
		/// </summary>
		private readonly List<GameObject> availableTiles = new List<GameObject>();

		private readonly List<GameObject> unavailableTiles = new List<GameObject>();

		/// <summary>
		/// One outline object per zone item. It is built once and afterwards only shown or hidden,
		/// so opening the editor again does not build duplicates.
		/// </summary>
		private Dictionary<PlayfieldZoneItem, GameObject> playfieldZoneGrids = new Dictionary<PlayfieldZoneItem, GameObject>();

		/// <summary>
		/// Maps each click action to the buttons that share that button's Event value. Filled once
		/// in OnLoadComplete, then used to show or hide whole button groups.
		/// </summary>
		private Dictionary<ViewEventAction, IEnumerable<LifeViewMonoBehaviour.ButtonCustomEventBase>> windowElementOptions = new Dictionary<ViewEventAction, IEnumerable<LifeViewMonoBehaviour.ButtonCustomEventBase>>();

		private bool isActive;

		private Material gridMaterial;

		private Material tileGridMaterial;

		private Material tileObjectMaterial;

		/// <summary>
		/// Actions allowed for the current item. They decide which buttons are visible and, through
		/// IsRotationSupported, whether the item can be dragged at all.
		/// </summary>
		private ViewEventAction[] editOptions;

		private TileObjectItem tileObjectItem;

		/// <summary>
		/// dragData is a mutable struct field, so its members are changed in place; passing it to
		/// SetOperationStatus hands over a copy.
		/// </summary>
		private DragData dragData;

		/// <summary>
		/// Two loads start here. The three materials arrive through the OnMaterialsLoaded callback
		/// and stay null until then. The UI asset load is also begun, and the OnLoadComplete
		/// override below wires up its buttons.
		/// </summary>
		public UnityTileObjectEditViewComponent(UnityTileObjectEditMediator mediator, UnityWindowElement windowElement, string parentWindowElement, IUnityScene highlightScene, FloatRange depthRange)
			: base(mediator.Facade)
		{
			this.parentMediator = mediator;
			this.windowElement = windowElement;
			this.parentWindowElement = parentWindowElement;
			this.highlightScene = highlightScene;
			this.depthRange = depthRange;

			// load necessary assets
			Facade.ResourceManager.Unity3dAssetBundleFileLoad<Material>(new[] { AssetNameGridMaterial, AssetNameTileGridMaterial, AssetNameTileMaterial }, OnMaterialsLoaded, null, true);
			base.LoadAsset(AssetNameUIMoveInteractFunctions);
		}

		internal bool IsActive
		{
			get
			{
				return isActive;
			}
		}

		/// <summary>
		/// true builds outlines for zones not yet drawn and shows all of them. false hides them and
		/// calls Reset, which puts the edited item back the way it was. isActive is updated only
		/// after that work.
		/// </summary>
		internal void Status(bool value)
		{
			if (value)
			{
				CreatePlayfieldZoneGrids(true);
			}
			else
			{
				CreatePlayfieldZoneGrids(false);
				Reset();
			}
			isActive = value;
		}

		internal TileObjectItem TileObjectItem
		{
			get
			{
				return tileObjectItem;
			}
		}

		/// <summary>
		/// Three cases. With a null item, Reset runs. With an item of the same definition as the
		/// current one, only the item reference and the markers are refreshed, and the
		/// representation stays as it is. With a different definition, or no current item, the old
		/// item is reset and the new one is set up.
		/// </summary>
		internal void Configure(TileObjectItem itemToManipulate, ViewEventAction[] options)
		{
			// not used in a drag operation
			dragData.IsUsed = false;

			// if all values are set
			if (null != itemToManipulate)
			{
				// This must be set before SetupTileObjectInfo runs, because that method reads it
				// to pick which buttons to show.
				editOptions = options;
				// if the item was not null yet but shall be updated
				if (null != tileObjectItem && tileObjectItem.TileObjectDefinition == itemToManipulate.TileObjectDefinition)
				{
					// After this assignment the definitions are equal, so the different-definition
					// branch below is skipped. The two branches never both run on one call.
					tileObjectItem = itemToManipulate;
					// update the operation status of the item
					SetOperationStatus(tileObjectItem, dragData);
				}
				// if the item to show differs from the item currently operated with
				if ((null == tileObjectItem || tileObjectItem.TileObjectDefinition != itemToManipulate.TileObjectDefinition))
				{
					// restore the display of the item edited so far
					if (null != tileObjectItem)
					{
						// Restores the previous representation's material and scene. Reset also
						// nulls tileObjectItem, and the next line assigns it again.
						Reset();
					}
					tileObjectItem = itemToManipulate;
					// create a display for the item - if necessary
					if (Facade.RepresentationManager.HasDisplayObject(itemToManipulate))
					{
						// Setup needs an existing display object. Without one, the item is stored
						// but nothing is highlighted or dragged, because dragData.Representation
						// stays null.
						SetupTileObjectInfo(Facade.RepresentationManager.GetDisplayObject(itemToManipulate));
					}
				}
			}
			else
			{
				Reset();
			}
		}

		/// <summary>
		/// The true argument also collects buttons on inactive children, so buttons hidden at the
		/// time are still subscribed and mapped.
		/// </summary>
		protected override void OnLoadComplete()
		{
			// register on the events to catch created messages
			LifeViewMonoBehaviour.ButtonCustomEventBase[] allEntries = base.DisplayElement.Collection.GetComponentsInChildren<LifeViewMonoBehaviour.ButtonCustomEventBase>(true);
			foreach (LifeViewMonoBehaviour.ButtonCustomEventBase entry in allEntries)
			{
				entry.OnTriggerEvent += OnTriggerEvent;
			}

			// build a list of all buttons per message group
			foreach (LifeViewMonoBehaviour.ButtonCustomEventBase entry in allEntries)
			{
				// The first button seen for a click action fixes that action's group, and later
				// buttons with the same action are skipped. A group holds every button whose Event
				// equals that first button's Event.
				if (!windowElementOptions.ContainsKey(entry.OnClickEvent))
				{
					// collect all elements of the same event
					var foundElements = (from someEntry in allEntries where someEntry.Event == entry.Event select someEntry).ToList().AsReadOnly();

					// add an entry
					windowElementOptions.Add(entry.OnClickEvent, foundElements);
				}
			}

			// Tells the mediator the UI is ready. Configure should not set up an item before this
			// point, since the button map would still be empty.
			parentMediator.OnComponentLoaded(this);
		}

		/// <summary>
		/// Assets with other keys fall into the default case and are ignored.
		/// </summary>
		private void OnMaterialsLoaded(Dictionary<string, Material> assets, object[] optionalParameters)
		{
			foreach (KeyValuePair<string, Material> entry in assets)
			{
				switch (entry.Key)
				{
					case AssetNameGridMaterial:
						{
							gridMaterial = entry.Value;
							break;
						}
					case AssetNameTileGridMaterial:
						{
							tileGridMaterial = entry.Value;
							break;
						}
					case AssetNameTileMaterial:
						{
							tileObjectMaterial = entry.Value;
							break;
						}
					default:
						{
							break;
						}
				}
			}
		}

		/// <summary>
		/// targetView must be a TileObjectDisplayObjectBase, because its transform supplies the
		/// starting world position.
		/// </summary>
		private void SetupTileObjectInfo(IDisplayObject targetView)
		{
			LifeViewMonoBehaviour.TileObjectDisplayObjectBase tileObjectView = targetView as LifeViewMonoBehaviour.TileObjectDisplayObjectBase;
			
			// CurrentPosition is the unsnapped world position that collects drag deltas, while
			// CurrentTile is the snapped tile actually shown.
			dragData.CurrentPosition = tileObjectView.transform.position;
			dragData.CurrentRotation = tileObjectItem.Rotation;
			dragData.CurrentTile = UnityConversionHelper.CommonToTile(new Vector3F(tileObjectItem.PositionTileX, 0f, tileObjectItem.PositionTileZ));
			dragData.Representation = targetView;
			// In Unity, reading Renderer.material gives the renderer's own material instance. It
			// is kept here so Reset can put it back.
			dragData.Material = targetView.Transform.gameObject.GetComponent<Renderer>().material;
			dragData.Representation.Transform.gameObject.GetComponent<Renderer>().material = tileObjectMaterial;
			// The substitute material keeps the object's original texture, so only the shading
			// changes while editing.
			dragData.Representation.Transform.gameObject.GetComponent<Renderer>().material.mainTexture = dragData.Material.mainTexture;
			dragData.InitialScene = targetView.CurrentScene;
			dragData.Representation.SetScene(highlightScene);
			SetOperationStatus(tileObjectItem, dragData);

			// Both windows are attached and activated before the buttons are filtered and
			// positioned.
			Facade.WindowManager.PriorAppend(windowElement, parentWindowElement);
			Facade.WindowManager.PriorAppend(base.DisplayElement, base.DisplayElement.Collection.TargetParent);
			windowElement.SetActiveInSelf(true);
			base.DisplayElement.SetActiveInSelf(true);

			// set the button to inactive
			var allowedEventButtons = from entry in windowElementOptions where !editOptions.Contains(entry.Key) select entry;
			// First pass: hide every button group whose action is not in editOptions. The second
			// pass then shows the groups whose action is.
			var inactiveEventButtons = from entry in allowedEventButtons select entry.Value;
			foreach (var eventButton in inactiveEventButtons)
			{
				foreach (var entry in eventButton)
				{
					UnityUIHelper.SetActive(entry.gameObject, false);
				}
			}

			// set the used button to active
			var elementsToActivate = from entry in windowElementOptions where editOptions.Contains(entry.Key) select entry;
			var activeButtons = from entry in elementsToActivate select entry.Value;
			foreach (var eventButton in activeButtons)
			{
				foreach (var entry in eventButton)
				{
					UnityUIHelper.SetActive(entry.gameObject, true);
				}
			}
			// Places the button panel over the object right away instead of waiting for the next
			// input frame.
			UpdateGuiPosition();
		}

		private void OnTriggerEvent(object sender, ViewEventArguments eventArguments)
		{
			switch (eventArguments.Action)
			{
				// The object is placed only when dragData.IsUsed is false and the check on the
				// line below returns true. Otherwise Apply does nothing, and editing continues.
				case ViewEventAction.Apply:
					{
						// only finish operation if definition reports success
						bool isSuccess = tileObjectItem.b(parentMediator.GetProxy<PlayfieldProxy>().c(), dragData.CurrentTile.X, dragData.CurrentTile.Z);
						
						if (!dragData.IsUsed)
						{
							if (isSuccess)
							{
								// fire the event according to the sent values
								parentMediator.Finish(dragData.CurrentTile, dragData.CurrentRotation);
							}
						}
						
					}
					break;

				case ViewEventAction.Cancel:
					{
						// fire the event according to the sent values
						parentMediator.FinishCancel();
					}
					break;

				case ViewEventAction.Destruct:
					{
						// fire the event according to the sent values
						parentMediator.FinishDestruct();
					}
					break;

				case ViewEventAction.Inventory:
					{
						// fire the event according to the sent values
						parentMediator.FinishInventory();
					}
					break;

				case ViewEventAction.Rotate:
					{
						// Rotation flips between 0 and 1: 0 becomes 1 and 1 becomes 0. The
						// representation is then turned to the matching mirrored orientation.
						dragData.CurrentRotation = (byte)((dragData.CurrentRotation + 1) % 2);
						dragData.Representation.SetRotation(LifeViewMonoBehaviour.TileObjectDisplayObjectBase.GetRotationByMirror(dragData.CurrentRotation));
					}
					break;

				// Any other action is ignored.
				default:
					break;
			}
		}

		/// <summary>
		/// Each frame with a representation does three things: drag when allowed, move the camera,
		/// then place the GUI. Dragging also needs Rotate in editOptions; camera moves and GUI
		/// placement happen either way.
		/// </summary>
		protected override void OnInput(object sender, UnityWindowElement.InputEventArgs eventArguments)
		{
			// move the item if any exists
			if (dragData.Representation != null)
			{
				// transform the item only if it may rotate
				if(IsRotationSupported())
				{
				var transformComponent = UnityConfig.IsometricTransform;
				// move the representation
				if (IsDraggingAllowed(eventArguments.Input))
				{
					// Drag step: the negated frame delta is added to the unsnapped world position.
					// That is mapped back to playfield coordinates and snapped to a tile. The
					// markers are redrawn only if the tile actually changed.
					var formerPosition = dragData.CurrentTile;
					dragData.CurrentPosition += GetDragIntensity(eventArguments.Input);
					var newPosition = transformComponent.BackwardTransform(UnityConversionHelper.UnityToCommon(dragData.CurrentPosition));
					var newTile = UnityConversionHelper.FloatToTile(newPosition.X, 0, newPosition.Z);
					// show the representation in the new position only of the movement is valid
					if (IsOperationValid(newTile.X, newTile.Z))
					{
						dragData.CurrentTile = newTile;
						dragData.Representation.SetPosition(UnityConversionHelper.TileToCommon(dragData.CurrentTile));
						dragData.Representation.SetScene(highlightScene);
						if (formerPosition != dragData.CurrentTile)
						{
							SetOperationStatus(tileObjectItem, dragData);
						}
					}
					else
					{
						// When the full move is blocked, AnalyzeExtendedPosition tries moving
						// along only one axis, so the object slides along an obstacle instead of
						// stopping.
						var extendedPosition = AnalyzeExtendedPosition();
						dragData.CurrentTile = extendedPosition;
						dragData.Representation.SetPosition(UnityConversionHelper.TileToCommon(dragData.CurrentTile));
						dragData.Representation.SetScene(highlightScene);
						if (formerPosition != dragData.CurrentTile)
						{
							SetOperationStatus(tileObjectItem, dragData);
						}
					}
				}
				else
				{
					// When not dragging, the unsnapped position is set back to the snapped
					// representation. The next drag then starts from the visible spot, with no
					// leftover offset.
					var backwardTransformedPosition = transformComponent.Transform(dragData.Representation.Position);
					dragData.CurrentPosition = UnityConversionHelper.CommonToUnity(backwardTransformedPosition);
				}
				}
				// touch or mouse processing
				HandleScreenNavigationUserInput(eventArguments.Input, eventArguments.DeltaTime);
				// update the ui when the representation has changed its position
				UpdateGuiPosition();
			}
		}

		/// <summary>
		/// Builds outlines only for zone items with no outline yet, using gridMaterial.
		/// gridMaterial is null if the materials have not loaded yet.
		/// </summary>
		private void CreatePlayfieldZoneGrids()
		{
			var zoneItems = from entry in Facade.ModelProxy.h() where !playfieldZoneGrids.ContainsKey(entry) select entry;
			foreach (var zoneItem in zoneItems)
			{
				var points = PlayfieldDefinition.A(SvgHelper.ToSvgPathElements(zoneItem.CastedDefinition.SvgPathData));
				GameObject lineBox = UnityPlayfieldRepresentationFactory.CreateLineBox(points, Vector3F.Zero, gridMaterial, Vector3F.One);
				UpdatePosition(lineBox.transform, depthRange.Min + 1f);
				playfieldZoneGrids.Add(zoneItem, lineBox);
			}
		}

		/// <summary>
		/// The overlap query uses the tileObjectItem field, while the footprint size comes from
		/// itemToManipulate. Both are the same object at every call in this class.
		/// </summary>
		private void SetOperationStatus(TileObjectItem itemToManipulate, DragData status)
		{
			// get thee playfield definition
			PlayfieldItem playfield = parentMediator.GetProxy<PlayfieldProxy>().c();

			// find the items on the playfield which footprints are overlayed and any validation related
			IEnumerable<TileObjectItem> toBeOverlayedItems = tileObjectItem.a(playfield.EnumerateStock().OfType<TileObjectItem>(), status.CurrentTile.X, status.CurrentTile.Z);

			// create all available and unavailable tiles if needed - they will be recycled to be displayed in red or green 
			if (this.availableTiles.Count == 0)
			{
				// define a common line box
				Vector3F pivotPoint = new Vector3F(-1f, 0, 0);
				Vector3F scaling = new Vector3F(0, 0, 1);

				// create a green prototype
				List<Color> greenColors = new List<Color>();
				greenColors.Add(colorAvailable);
				greenColors.Add(colorAvailable);
				greenColors.Add(colorAvailable);
				greenColors.Add(colorAvailable);
				GameObject availableTile = UnityPlayfieldRepresentationFactory.CreateLineBox(pivotPoint, scaling, Vector3F.Zero, tileGridMaterial, Vector3F.One);
				availableTile.GetComponent<MeshFilter>().mesh.colors = greenColors.ToArray();
				availableTiles.Add(availableTile);

				// create a red prototype
				List<Color> redColors = new List<Color>();
				redColors.Add(colorUnavailable);
				redColors.Add(colorUnavailable);
				redColors.Add(colorUnavailable);
				redColors.Add(colorUnavailable);
				GameObject unavailableTile = UnityPlayfieldRepresentationFactory.CreateLineBox(pivotPoint, scaling, Vector3F.Zero, tileGridMaterial, Vector3F.One);
				unavailableTile.GetComponent<MeshFilter>().mesh.colors = redColors.ToArray();
				unavailableTiles.Add(unavailableTile);
			}

			// all position and tiles representations shall be disabled so attach a red or green tile if none is found
			foreach (var entry in availableTiles)
			{
				// Every pooled marker is turned off first; the loops below turn back on only as
				// many as the footprint needs.
				entry.SetActive(false);
			}

			// all former positions of red tiles are discarded
			foreach (var entry in unavailableTiles)
			{
				entry.SetActive(false);
			}

			// attach green and red tiles for all positions
			int currentAvailableTileIndex = 0;
			int currentUnavailableTileIndex = 0;
			// The footprint runs from CurrentTile.Z over TileLength rows, and from CurrentTile.X -
			// (TileWidth - 1) up to CurrentTile.X. Example: tile (5,3), width 3, length 2 gives x
			// 3..5 and z 3..4, six markers. A width of 0 is clamped to a single column.
			for (long tileZ = status.CurrentTile.Z; tileZ < status.CurrentTile.Z + (long)itemToManipulate.TileObjectDefinition.TileLength; tileZ++)
			{
				for (long tileX = (status.CurrentTile.X - System.Math.Max(0, (int)itemToManipulate.TileObjectDefinition.TileWidth - 1)); tileX <= status.CurrentTile.X; tileX++)
				{
					// A tile is blocked if an overlapping item covers it: x in (PositionTileX -
					// TileWidth, PositionTileX] and z in [PositionTileZ, PositionTileZ +
					// TileLength). Example: an item at (4,3) with width 2 and length 1 covers x
					// 3..4 at z 3.
					bool isPositionAvailable = !toBeOverlayedItems.Any(entry => ((tileX > entry.PositionTileX - entry.TileObjectDefinition.TileWidth) && tileX <= entry.PositionTileX) && (tileZ >= entry.PositionTileZ && tileZ < entry.PositionTileZ + entry.TileObjectDefinition.TileLength));
					// set the position here
					var newPosition = UnityConversionHelper.CommonToUnity(UnityConfig.IsometricTransform.Transform(new Vector3F(tileX, 0, tileZ)));
					// position the tiles
					if (isPositionAvailable)
					{
						// create a usable tile
						if (currentAvailableTileIndex == availableTiles.Count)
						{
							// The pool grows only when the next index equals its count, by cloning
							// the prototype at index 0.
							availableTiles.Add(GameObject.Instantiate(availableTiles[0]) as GameObject);
						}
						availableTiles[currentAvailableTileIndex].transform.position = newPosition;
						availableTiles[currentAvailableTileIndex].SetActive(true);
						// The z coordinate is overwritten after the position is set, so all
						// markers share depthOffsetTileObjectGrid, whatever z the transform
						// produced.
						UpdatePosition(availableTiles[currentAvailableTileIndex++].transform, depthOffsetTileObjectGrid);
					}
					else
					{
						// create a unusable tile
						if (currentUnavailableTileIndex == unavailableTiles.Count)
						{
							unavailableTiles.Add(GameObject.Instantiate(unavailableTiles[0]) as GameObject);
						}
						unavailableTiles[currentUnavailableTileIndex].transform.position = newPosition;
						unavailableTiles[currentUnavailableTileIndex].SetActive(true);
						UpdatePosition(unavailableTiles[currentUnavailableTileIndex++].transform, depthOffsetTileObjectGrid);
					}
				}
			}
		}

		/// <summary>
		/// On iOS and Android, a one-finger drag near the screen edge pans the camera, and two
		/// fingers pinch-zoom. Otherwise, a held left button near the edge pans, and the scroll
		/// axis zooms every frame.
		/// </summary>
		private void HandleScreenNavigationUserInput(UnityInputHandler inputHandler, float deltaInSec)
		{
			// for touch screens
			if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
			{
				if (IsDraggingAllowed(inputHandler))
				{
					float viewportOffset = 0.1f;
					var touch = Input.GetTouch(0);

					// get the relative position to the screen borders
					Vector3 movementPerFrame = Vector3.zero;
					// The edge band is 10% of each screen dimension. Example: on a 1000-pixel-wide
					// screen, a touch at x = 50 is below 100, so x moves by -1, and the camera
					// pans 10 units per second on that axis.
					movementPerFrame.x += touch.position.x < Screen.width * viewportOffset ? -1 : 0;
					movementPerFrame.x += touch.position.x > Screen.width * (1.0f - viewportOffset) ? 1 : 0f;
					movementPerFrame.y += touch.position.y < Screen.height * viewportOffset ? -1 : 0f;
					movementPerFrame.y += touch.position.y > Screen.height * (1.0f - viewportOffset) ? 1 : 0;

					// adjust the camera by use of touch
					Camera.main.transform.position += movementPerFrame * 10 * Time.deltaTime;
				}
				else if (Input.touchCount == 2)
				{
					// The zoom changes by how much the finger span grew in this frame. Example:
					// spreading the fingers 20 pixels over 0.016 s lowers the zoom by 20 * 3 *
					// 0.016 = 0.96.
					var touchSpan = Input.touches[0].position - Input.touches[1].position;
					var previousTouchSpan = Input.touches[0].position - Input.touches[0].deltaPosition - (Input.touches[1].position - Input.touches[1].deltaPosition);
					var distanceModifier = touchSpan.magnitude - previousTouchSpan.magnitude;
					Facade.GetCamera().GetViewTransform().SetZoom(Facade.GetCamera().GetViewTransform().GetZoom() - distanceModifier * 3 * deltaInSec);
				}
			}
			// for mouse
			else
			{
				if (IsDraggingAllowed(inputHandler))
				{
					float viewportOffset = 0.1f;
					var mousePosition = Input.mousePosition;

					// get the relative position to the screen borders
					Vector3 movementPerFrame = Vector3.zero;
					movementPerFrame.x += mousePosition.x < Screen.width * viewportOffset ? -1 : 0;
					movementPerFrame.x += mousePosition.x > Screen.width * (1.0f - viewportOffset) ? 1 : 0;
					movementPerFrame.y += mousePosition.y < Screen.height * viewportOffset ? -1 : 0;
					movementPerFrame.y += mousePosition.y > Screen.height * (1.0f - viewportOffset) ? 1 : 0;

					// adjust the camera by use of mouse
					Camera.main.transform.position += movementPerFrame * 10 * Time.deltaTime;
				}
				float scroll = Input.GetAxis(bhw.Kj());
				// Scroll input is added to the zoom at 500 units per axis unit per second, scaled
				// by deltaInSec.
				Facade.GetCamera().GetViewTransform().SetZoom(Facade.GetCamera().GetViewTransform().GetZoom() + scroll * 500 * deltaInSec);
			}
		}

		/// <summary>
		/// The anchor is the renderer's world bounds center, raised by the world height and lowered
		/// by half the local mesh height. It is projected to screen space, shifted so the screen
		/// center is 0, and scaled by the orthographic size. Example: on a 1000x800 screen, point
		/// (600,500) becomes (100,100) before scaling.
		/// </summary>
		private void UpdateGuiPosition()
		{
			if (dragData.Representation != null)
			{
				if (dragData.Representation.IsValid)
				{
					// calculate the desired position - the top of the item, lowered by half of its mesh height
					var anchor = dragData.Representation.Transform.gameObject.GetComponent<Renderer>().bounds.center;
					anchor.y += dragData.Representation.Transform.gameObject.GetComponent<Renderer>().bounds.size.y;
					anchor.y -= dragData.Representation.Transform.gameObject.GetComponent<MeshFilter>().mesh.bounds.size.y * 0.5f;
					var vector = Facade.GetCamera().WorldToScreenPoint(anchor);
					vector.x -= Screen.width * 0.5f;
					vector.y -= Screen.height * 0.5f;
					vector *= UnityConfig.GetOrtographicSize();

					// Only x and y of the panel's local position change; its z is kept.
					base.DisplayElement.Collection.transform.localPosition = new Vector3(vector.x, vector.y, base.DisplayElement.Collection.transform.localPosition.z);
				}
			}
		}

		/// <summary>
		/// Replaces only the world z of the transform; x and y stay unchanged.
		/// </summary>
		private void UpdatePosition(Transform targetTransform, float position)
		{
			Vector3 newPosition = targetTransform.position;
			newPosition.z = position;
			targetTransform.position = newPosition;
		}

		/// <summary>
		/// Can be called with no representation set: then only the windows and markers are reset.
		/// editOptions is not cleared here.
		/// </summary>
		private void Reset()
		{
			// deactivate the move element
			Facade.WindowManager.Detach(base.DisplayElement);
			Facade.WindowManager.Detach(windowElement);
			base.DisplayElement.SetActiveInSelf(false);
			windowElement.SetActiveInSelf(false);

			// dispose the current material - it will be regained every time a new representation is created
			if (dragData.Representation != null)
			{
				// This is the substitute instance made in SetupTileObjectInfo. It is destroyed
				// only after the original material is back, so the renderer never refers to a
				// destroyed material.
				Material currentMaterial = dragData.Representation.Transform.gameObject.GetComponent<Renderer>().material;
				dragData.Representation.Transform.gameObject.GetComponent<Renderer>().material = dragData.Material;
				dragData.Representation.SetScene(dragData.InitialScene);
				dragData.Representation = null;
				UnityEngine.Object.Destroy(currentMaterial);
			}

			// all position and tiles representations shall be disabled
			foreach (var entry in availableTiles)
			{
				entry.SetActive(false);
			}

			// all former positions of red tiles are discarded
			foreach (var entry in unavailableTiles)
			{
				entry.SetActive(false);
			}

			this.tileObjectItem = null;
		}

		/// <summary>
		/// With false, nothing is built and the existing outlines are only hidden.
		/// </summary>
		private void CreatePlayfieldZoneGrids(bool isActive)
		{
			if (isActive)
			{
				CreatePlayfieldZoneGrids();
			}
			// be sure that all playfield grids are disabled so the zone grids are only seen here
			foreach (var entry in playfieldZoneGrids)
			{
				entry.Value.SetActive(isActive);
			}
		}

		/// <summary>
		/// False until Configure has supplied options.
		/// </summary>
		private bool IsRotationSupported()
		{
			return (editOptions != null && editOptions.Contains(ViewEventAction.Rotate));
		}

		/// <summary>
		/// The frame delta is negated, so the object moves opposite to the raw pointer delta. On
		/// desktop, movement happens only while the left button is held.
		/// </summary>
		private Vector3 GetDragIntensity(UnityInputHandler inputRelation)
		{
			if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
			{
				return -inputRelation.FrameDelta;
			}
			return Input.GetMouseButton(0) ? -inputRelation.FrameDelta : Vector3.zero;
		}

		/// <summary>
		/// Dragging needs exactly one touch, or a held left button, and the press must not be on a
		/// UI target. Otherwise the input is left to the camera.
		/// </summary>
		private bool IsDraggingAllowed(UnityInputHandler inputRelation)
		{
			if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
			{
				return Input.touchCount == 1 && inputRelation.ClickTarget == UnityInputHandler.EventTarget.None;
			}
			return Input.GetMouseButton(0) && inputRelation.ClickTarget == UnityInputHandler.EventTarget.None;
		}

		/// <summary>
		/// Fallback order: keep the snapped X with the new Z, then the new X with the snapped Z,
		/// else stay put. Example: the snapped tile is (4,4) and the target is (5,5), which is
		/// blocked. If (4,5) is valid, it is returned.
		/// </summary>
		private ViewPlayfieldTile AnalyzeExtendedPosition()
		{
			var playfield = parentMediator.GetProxy<PlayfieldProxy>().c();
			var playfieldTransform = UnityConfig.IsometricTransform;
			var tilePosition = UnityConversionHelper.CommonToTile(dragData.Representation.Position);
			var tilePositionInFloat = playfieldTransform.BackwardTransform(UnityConversionHelper.UnityToCommon(dragData.CurrentPosition));
			var tileCoordinatesInFloat = UnityConversionHelper.FloatToTile(tilePositionInFloat.X, 0, tilePositionInFloat.Z);
			if (this.TileObjectItem.IsFootprintWithCollisionDetectionValid(playfield, tilePosition.X, tileCoordinatesInFloat.Z))
			{
				return UnityConversionHelper.FloatToTile(tilePosition.X, 0, tileCoordinatesInFloat.Z);
			}
			else if (this.TileObjectItem.IsFootprintWithCollisionDetectionValid(playfield, tileCoordinatesInFloat.X, tilePosition.Z))
			{
				return UnityConversionHelper.FloatToTile(tileCoordinatesInFloat.X, 0, tilePosition.Z);
			}
			else
			{
				return UnityConversionHelper.FloatToTile(tilePosition.X, 0, tilePosition.Z);
			}
		}

		/// <summary>
		/// Checks the current item's footprint with collision detection at the given tile.
		/// </summary>
		private bool IsOperationValid(int tileX, int tileZ)
		{
			var playfield = parentMediator.GetProxy<PlayfieldProxy>().c();
			return this.TileObjectItem.IsFootprintWithCollisionDetectionValid(playfield, tileX, tileZ);
		}

		/// <summary>
		/// A value type kept in one field. Its members are changed directly on that field, never
		/// through a local copy, so the changes persist between frames.
		/// </summary>
		private struct DragData
		{
			/// <summary>
			/// Configure clears this flag, and Apply places the object only while it is false.
			/// </summary>
			public bool IsUsed;

			public IDisplayObject Representation;

			public Material Material;

			public Vector3 CurrentPosition;

			public ViewPlayfieldTile CurrentTile;

			public byte CurrentRotation;

			public IUnityScene InitialScene;
		}
	}
}
