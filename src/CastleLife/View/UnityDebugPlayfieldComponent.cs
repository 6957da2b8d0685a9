/*
 * Draws flat highlight meshes over playfield zones, built from each zone's SVG path and shaded
 * with a ground material loaded from an asset bundle. SetPlayfield starts the material load, and
 * ShowZones builds nothing until OnGroundMaterialLoaded has stored that material. The callback
 * then shows every zone listed by the proxy. Each zone's mesh is created once, cached by its
 * definition, and later only switched on or off by ShowZones and FinishEdit.
 */
using System.Collections.Generic;
using Common.Mvc;
using Common.Utility;
using Life.Model;
using Life.Unity.Model;
using UnityEngine;

namespace CastleLife.View
{
  public sealed class UnityDebugPlayfieldComponent
  {
    private readonly UnityViewProxy facade;
    private static readonly string AssetGroundHighlight = za.bhw.HM();

    private Material groundSelectMaterial;
    /// <summary>
    /// One GameObject per zone definition. Entries are never removed, so a mesh is built only the
    /// first time its zone is shown.
    /// </summary>
    private readonly Dictionary<PlayfieldZoneDefinition, GameObject> playfieldZoneHighlighted = new Dictionary<PlayfieldZoneDefinition, GameObject>();

    public UnityDebugPlayfieldComponent(UnityViewProxy facade)
    {
      this.facade = facade;
    }

    internal void SetPlayfield(PlayfieldItem pItem)
    {
      this.facade.ResourceManager.Unity3dAssetBundleFileLoad<Material>(AssetGroundHighlight, new LoadCallback<Material>(this.OnGroundMaterialLoaded), true);
    }

    internal void FinishEdit()
    {
      // Only deactivates the meshes; they stay cached and are reused when the zones are shown
      // again.
      foreach (KeyValuePair<PlayfieldZoneDefinition, GameObject> keyValuePair in this.playfieldZoneHighlighted)
        keyValuePair.Value.SetActive(false);
    }

    internal void ShowZones(IEnumerable<PlayfieldZoneDefinition> zoneDefinitions, bool visible)
    {
      if (visible)
      {
        // Without the material no mesh can be built, so the request is dropped rather than queued.
        // The load callback makes up for this by showing all the proxy's zones.
        if (!((UnityEngine.Object) null != (UnityEngine.Object) this.groundSelectMaterial))
          return;
        foreach (PlayfieldZoneDefinition key in zoneDefinitions)
        {
          if (this.playfieldZoneHighlighted.ContainsKey(key))
          {
            this.playfieldZoneHighlighted[key].SetActive(visible);
          }
          else
          {
            // The SVG path is parsed into path elements, which are then turned into the corner
            // points of the flat mesh.
            ICollection<Common.Math.Vector3F> svgData = PlayfieldDefinition.A(SvgHelper.ToSvgPathElements(key.SvgPathData));
            GameObject gameObject = Life.Unity.Model.UnityPlayfieldRepresentationFactory.CreateFlatMeshCorners(svgData, new Common.Math.Vector3F(0.0f, 0.0f, 0.0f), this.groundSelectMaterial, Common.Math.Vector3F.One);
            // Keeps the mesh's x and y but forces z to the fixed depth of 3660.25.
            gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 3660.25f);
            this.playfieldZoneHighlighted.Add(key, gameObject);
          }
        }
      }
      else
      {
        // Hiding never creates meshes, and zones that were never shown are skipped.
        foreach (PlayfieldZoneDefinition key in zoneDefinitions)
        {
          if (this.playfieldZoneHighlighted.ContainsKey(key))
            this.playfieldZoneHighlighted[key].SetActive(visible);
        }
      }
    }

    private void OnGroundMaterialLoaded(Dictionary<string, Material> assets, object[] arg)
    {
      Dictionary<string, Material>.Enumerator enumerator = assets.GetEnumerator();
      // An empty asset dictionary leaves the material null, so later ShowZones calls with visible
      // true keep returning early.
      if (!enumerator.MoveNext())
        return;
      // Only the first loaded material is used; any further entries are ignored.
      this.groundSelectMaterial = enumerator.Current.Value;
      // Runs after the material is set, so this call builds meshes for all listed zones that are
      // not cached yet.
      this.ShowZones((IEnumerable<PlayfieldZoneDefinition>) ((ViewProxy) this.facade).c().PlayfieldZones.Entries, true);
      // Reactivates every cached zone, including ones FinishEdit switched off earlier.
      foreach (KeyValuePair<PlayfieldZoneDefinition, GameObject> keyValuePair in this.playfieldZoneHighlighted)
        keyValuePair.Value.SetActive(true);
    }
  }
}
