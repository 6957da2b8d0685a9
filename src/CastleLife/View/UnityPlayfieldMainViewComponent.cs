/*
 * Draws playfield zones and turns clicks on them into ZoneSelected events. Initialize subscribes
 * to input and builds an invisible, collider-only overlay for every zone definition. It then loads
 * the ground materials asynchronously. When the materials arrive, the visible zone and border
 * meshes are built, the camera's bottom boundary is widened, and the parent mediator is told the
 * component is loaded. Clicks raycast against the overlays. Close removes the overlays of zones
 * already placed, so those zones can no longer be selected. Highlight meshes are created lazily
 * and cached per zone, then toggled on and off.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Common.Linq;
using Common.Math;
using Common.Utility;
using Life.Unity.Common.Mvc;
using Life.Unity.Controller;
using Life.Unity.Model;
using Life.Unity.View;
using Life.Model;
using Life.Model.Data;

namespace CastleLife.View
{
	
	
	public sealed class UnityPlayfieldMainViewComponent : IUnityViewComponent
	{
		
		
		public class ZoneSelectedEventArgs : EventArgs
		{
			
			
			public PlayfieldZoneDefinition Zone
			{
				get;
				private set;
			}
			
			
			public ZoneSelectedEventArgs(PlayfieldZoneDefinition definition)
			{
				Zone = definition;
			}
		}
		
		
		
		
		
		
		private static readonly string AssetGroundPath = "ground/ground_texture";
		
		private static readonly string AssetGroundBorder = "ground/ground_texture_border";

		
		private static readonly string AssetGroundHighlight = "ground/ground_highlight";
		
		
		private readonly IUnityModuleMediator parentMediator;
		
		private readonly Dictionary<PlayfieldZoneDefinition, GameObject>
			playfieldZones = new Dictionary<PlayfieldZoneDefinition, GameObject>();
		
		private readonly Dictionary<PlayfieldZoneDefinition, GameObject>
			playfieldZoneBorders = new Dictionary<PlayfieldZoneDefinition, GameObject>();
		
		/// <summary>
		/// Invisible click targets keyed by definition; OnInputReceived matches raycast hits
		/// against these values only.
		/// </summary>
		private readonly Dictionary<PlayfieldZoneDefinition, GameObject>
			playfieldZoneOverlays = new Dictionary<PlayfieldZoneDefinition, GameObject>();
		
		/// <summary>
		/// Cache of highlight meshes; entries are only deactivated, never destroyed, so each zone
		/// builds its mesh at most once.
		/// </summary>
		private readonly Dictionary<PlayfieldZoneDefinition, GameObject>
			playfieldZoneHighlighted = new Dictionary<PlayfieldZoneDefinition, GameObject>();
		
		private readonly UnityWindowElement[] windowElements;
		
		private readonly FloatRange depthRange;
		
		private event EventHandler<ZoneSelectedEventArgs> OnZoneSelected;
		
		private Material zoneMaterial;
		
		private Material zoneCornerMaterial;
		
		private Material zoneHighlightMaterial;
		
		private PlayfieldItem playfieldItem;
		
		
		public UnityPlayfieldMainViewComponent(
			IUnityModuleMediator mediator,
			UnityWindowElement[] windowElements,
			FloatRange depthRange
		)
		{
			parentMediator = mediator;
			this.windowElements = windowElements;
			this.depthRange = depthRange;
		}
		
		
		public event EventHandler<ZoneSelectedEventArgs> ZoneSelected
		{
			add
			{
				OnZoneSelected += value;
			}
			remove
			{
				OnZoneSelected -= value;
			}
		}

		
		internal void Initialize(PlayfieldItem item)
		{
			playfieldItem = item;
			
			foreach (var element in windowElements) {
				element.AddInputEventListener(OnInputReceived);
			}
			
			// Clear must run before the assets load, because it only needs zone definitions and
			// gives input a target even while the materials are still pending.
			Clear();
			
			// The order of the two paths matters: OnZoneAssetsLoaded takes the first material it
			// enumerates as the fill and the second as the corner material.
			parentMediator.Facade.ResourceManager.Unity3dAssetBundleFileLoad<Material>(
				new string[]
				{ AssetGroundPath, AssetGroundBorder },
				OnZoneAssetsLoaded,
				null,
				true
			);
			parentMediator.Facade.ResourceManager.Unity3dAssetBundleFileLoad<Material>(
				AssetGroundHighlight,
				OnZoneHighlightLoaded,
				true
			);
		}
		
		
		internal void Close()
		{
			UpdateZoneOverlays(
			);
			
			// The query is lazy, so each placed zone is checked against the dictionary when it is
			// reached; a definition that occurs twice is removed once and then skipped by
			// ContainsKey.
			var toDelete = DetermineVisiblePlayfieldZones();
			foreach (var zone in toDelete) {
				UnityEngine.Object.Destroy(playfieldZoneOverlays[zone]);
				playfieldZoneOverlays.Remove(zone);
			} 
		}
		
		
		internal ICollection<PlayfieldZoneDefinition> CheckZoneIsTooThin(
			PlayfieldZoneDefinition playfieldZone
		)
		{
			// NOTE: Another zone is reported when more than one of its points lies within a small
			//       tolerance of a point of the checked zone.
			
			var maxLengthSquared = Mathf.Pow(1.00001f, 2);
			var svgCoordinates = PlayfieldDefinition.A(SvgHelper.ToSvgPathElements(playfieldZone.SvgPathData));
			var overlappingZoneDefinitions = new List<PlayfieldZoneDefinition>();
			var placedZones = parentMediator.Facade.ModelProxy.h();
			
			foreach (var placedZone in placedZones) {
				
				// Identity is by reference equality with the definition passed in.
				if (placedZone.CastedDefinition == playfieldZone) {
					// Don't check self
					continue;
				}
				
				var definedArea = PlayfieldDefinition.A(SvgHelper.ToSvgPathElements(placedZone.CastedDefinition.SvgPathData));
				var pointsNearDefinedArea = definedArea.Where(
					(point) => svgCoordinates.Any(
						(coordinate) => Mathf.Pow((coordinate - point).Magnitude, 2) < maxLengthSquared
					)
				);
				// Example: a placed zone that shares one edge, two corners within about 1.00001
				// units of the checked zone's points, has a count of 2 and is reported; touching
				// at a single corner gives 1 and is not reported.
				if (pointsNearDefinedArea.Count() > 1) {
					overlappingZoneDefinitions.Add(placedZone.CastedDefinition);
				}
			}
			
			return overlappingZoneDefinitions;
		}
		
		
		internal void TriggerHighlightZone(
			PlayfieldZoneDefinition[] zoneDefinitions,
			bool highlight
		)
		{
			if (highlight) {
				// Highlight requests made before the highlight material has loaded are silently
				// dropped.
				if (zoneHighlightMaterial != null) {
					foreach (var zoneDefinition in zoneDefinitions) {
						if (playfieldZoneHighlighted.ContainsKey(zoneDefinition)) {
							playfieldZoneHighlighted[zoneDefinition].SetActive(highlight);
						} else {
							var svgCoordinates = PlayfieldDefinition.A(
								SvgHelper.ToSvgPathElements(zoneDefinition.SvgPathData)
							);
							var highlightZoneObject =
								UnityPlayfieldRepresentationFactory.CreateFlatMesh(
									svgCoordinates,
									new Vector3F(),
									zoneHighlightMaterial,
									Vector3F.One
								);
							highlightZoneObject.transform.position = new Vector3(
								highlightZoneObject.transform.position.x,
								highlightZoneObject.transform.position.y,
								depthRange.Calculate(0.25f));
							// Highlight meshes use scale one and depth factor 0.25, compared with
							// 0.5 for overlays, 0.65 for borders and 0.75 for fills.
							playfieldZoneHighlighted.Add(zoneDefinition, highlightZoneObject);
						}
					}
				}
			} else {
				foreach (var zoneDefinition in zoneDefinitions) {
					if (playfieldZoneHighlighted.ContainsKey(zoneDefinition)) {
						playfieldZoneHighlighted[zoneDefinition].SetActive(highlight);
					}
				}
			}
		}
		
		
		private void OnInputReceived(
			object sender,
			UnityWindowElement.InputEventArgs args
		)
		{
			if (UnityInputHandler.EventTarget.World == args.Input.ClickTarget) {
				var ray = Camera.main.ScreenPointToRay(args.Input.ClickPosition);
				// Every hit is examined, and the first hit that is an overlay wins; hits on other
				// objects are skipped.
				var entries = Physics.RaycastAll(ray);
				
				foreach (var entry in entries) {
					var overlayZones = playfieldZoneOverlays.Where(
						kvp => kvp.Value == entry.transform.gameObject
					);
					var zone = overlayZones.Select(kvp => kvp.Key).FirstOrDefault();
					if (null != zone) {
						if (null != OnZoneSelected) {
							OnZoneSelected(this, new ZoneSelectedEventArgs(zone));
						}
						// Finish is called only when a zone matched, so clicks that miss every
						// zone remain available to other listeners.
						args.Finish();
						break;
					}
				}
			}
			
		}
		
		
		private void OnZoneAssetsLoaded(
			Dictionary<string, Material> materials,
			object[] userData
		)
		{
			// A result with only one material leaves zoneCornerMaterial unset while the fill
			// meshes are still built; with no materials, no meshes are built, but the parent is
			// still notified.
			var materialEnumerator = materials.GetEnumerator();
			
			if (materialEnumerator.MoveNext()) {
				zoneMaterial = materialEnumerator.Current.Value;
				
				if (materialEnumerator.MoveNext()) {
					zoneCornerMaterial = materialEnumerator.Current.Value;
				}
				UpdateZoneOverlays(
				);
			}
			
			parentMediator.OnComponentLoaded(this);
		}
		
		
		private void UpdateZoneOverlays(
		)
		{
			// Does nothing until the fill material has loaded, so a Close before loading leaves
			// the meshes unbuilt.
			if (null == zoneMaterial) {
				return;
			}
			
			// Perform clear-up
			foreach (var kvp in playfieldZones) {
				UnityEngine.Object.Destroy(kvp.Value);
			}
			playfieldZones.Clear();
			
			foreach (var kvp in playfieldZoneBorders) {
				UnityEngine.Object.Destroy(kvp.Value);
			}
			playfieldZoneBorders.Clear();
			
			var zones = parentMediator.Facade.Definitions.PlayfieldZones.Entries;
			foreach (var playfieldZone in zones) {
				
				GameObject playfieldZoneBorderObject = null;
				try {
					var svgCoordinates = PlayfieldDefinition.A(SvgHelper.ToSvgPathElements(playfieldZone.SvgPathData));
					
					var playfieldZoneObject =
						UnityPlayfieldRepresentationFactory.CreateFlatMesh(
							svgCoordinates, new Vector3F(), zoneMaterial, Vector3F.One * 8.0f
						);
					playfieldZoneObject.transform.position = new Vector3(
						playfieldZoneObject.transform.position.x,
						playfieldZoneObject.transform.position.y,
						depthRange.Calculate(0.75f)
					);
					
					// Widens the bottom boundary to cover the zone. Example: bottom 5, zone z 10
					// and centre z 4 give max(5, 10 + 1 - 4) = 7. The boundary only grows across
					// repeated calls.
					parentMediator.Facade.GetCamera().Boundaries.Bottom =
						Mathf.Max(
							parentMediator.Facade.GetCamera().Boundaries.
								Bottom,
							playfieldZoneObject.transform.position.z + 1.0f -
								parentMediator.Facade.GetCamera().
									Boundaries.Center.z
						);
					
					playfieldZones.Add(playfieldZone, playfieldZoneObject);
					
					
					playfieldZoneBorderObject =
						UnityPlayfieldRepresentationFactory.CreateFlatMeshCorners(
							svgCoordinates, new Vector3F(), zoneCornerMaterial, Vector3F.One * 4.0f
						);
					playfieldZoneBorderObject.transform.position = new Vector3(
						playfieldZoneBorderObject.transform.position.x,
						playfieldZoneBorderObject.transform.position.y,
						depthRange.Calculate(0.65f)
					);
					
					playfieldZoneBorders.Add(playfieldZone, playfieldZoneBorderObject);
				} catch (Exception e) {
					Log.Severe(
						"UnityPlayfieldMainViewComponent",
						"Failed to create playfield zone: {0}, {1}, {2}, {3}",
						e,
						playfieldZoneBorderObject,
						CollectionHelper.Join(zones, ", "),
						playfieldZone
					);
					// The error is logged with every zone and then rethrown, so meshes built for
					// earlier zones stay in the dictionaries while later zones are skipped.
					throw;
				}
			}
		}
		
		
		private void OnZoneHighlightLoaded(
			Dictionary<string, Material> materials,
			object[] userData
		)
		{
			var materialEnumerator = materials.GetEnumerator();
			
			if (materialEnumerator.MoveNext()) {
				zoneHighlightMaterial = materialEnumerator.Current.Value;
			}
		}
		
		
		private void Clear()
		{
			foreach (var kvp in playfieldZoneOverlays) {
				UnityEngine.Object.Destroy(kvp.Value);
			}
			playfieldZoneOverlays.Clear();
			
			var definitions = parentMediator.Facade.Definitions.PlayfieldZones.Entries;
			foreach (var definition in definitions) {
				var playfieldZoneOverlay = UnityPlayfieldRepresentationFactory.CreateFlatMesh(
					PlayfieldDefinition.A(SvgHelper.ToSvgPathElements(definition.SvgPathData)),
					new Vector3F(0.0f, 0.0f, 0.0f),
					null,
					Vector3F.One * 32.0f
				);
				// The renderer is removed so the overlay is invisible, while the mesh remains for
				// the MeshCollider added below, which makes it hittable by the raycast.
				UnityEngine.Object.Destroy(playfieldZoneOverlay.GetComponent<Renderer>());
				playfieldZoneOverlay.transform.position = new Vector3(
					playfieldZoneOverlay.transform.position.x,
					playfieldZoneOverlay.transform.position.y,
					depthRange.Calculate(0.5f)
				);
				playfieldZoneOverlay.AddComponent<MeshCollider>();
				playfieldZoneOverlays.Add(definition, playfieldZoneOverlay);
			}
		}
		
		
		/// <summary>
		/// Returns the definitions of zones reported by the model proxy that still have an overlay.
		/// </summary>
		private IEnumerable<PlayfieldZoneDefinition> DetermineVisiblePlayfieldZones()
		{
			var zones = parentMediator.Facade.ModelProxy.h();
			
			var playfieldZones =
				zones.Where((zone) => playfieldZoneOverlays.ContainsKey(zone.CastedDefinition));
			IEnumerable<PlayfieldZoneDefinition> playfieldZoneDefinitions =
				playfieldZones.Select(
					(playfieldZone) => { return playfieldZone.CastedDefinition; }
				);
			
			return playfieldZoneDefinitions;
		}
	}
}
