/*
 * Loads a set of environment prefabs by name and, in the load callback, places their display
 * objects into the given scene. What happens to each asset depends on which marker its key
 * contains. One kind gets five copies scattered at random, another gets three copies left where
 * they are, and a third is attached to the main camera. Keys that match no marker are ignored.
 */
using System.Collections.Generic;
using Common.Math;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;

namespace CastleLife.View
{
  public sealed class UnityEnvironmentViewComponent : IUnityViewComponent
  {
    private readonly UnityViewProxy facade;
    private readonly IUnityScene scene;
    /// <summary>
    /// Collects every display object handed to the scene, across all copies of all assets.
    /// </summary>
    private List<IDisplayObject> displayObjects = new List<IDisplayObject>();

    public UnityEnvironmentViewComponent(IUnityModuleMediator mediator, IUnityScene scene, string[] assetNames)
    {
      this.facade = mediator.Facade;
      this.scene = scene;
      this.facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(assetNames, new LoadCallback<GameObject>(this.OnAssetsLoaded), (object[]) null, true);
    }

    private void OnAssetsLoaded(Dictionary<string, GameObject> assets, object[] arg)
    {
      foreach (KeyValuePair<string, GameObject> keyValuePair in assets)
      {
        // The branches are checked in order, so a key containing several markers takes the first
        // matching one.
        if (keyValuePair.Key.Contains(za.bhw.Tj()) || keyValuePair.Key.Contains(za.bhw.TK()))
        {
          for (int index = 0; index < 5; ++index)
          {
            GameObject gameObject1 = keyValuePair.Value;
            // Index 0 uses the loaded asset itself and indexes 1 to 4 create clones, giving five
            // instances in total.
            if (0 < index)
              gameObject1 = UnityEngine.Object.Instantiate<GameObject>(keyValuePair.Value);
            // Passing true also finds display objects on inactive children.
            foreach (Component componentsInChild in gameObject1.GetComponentsInChildren(typeof (IDisplayObject), true))
            {
              IDisplayObject displayObject = componentsInChild as IDisplayObject;
              this.displayObjects.Add(displayObject);
              displayObject.SetScene(this.scene);
              // Scatters each object over a square on the ground plane. x is drawn from 0 to 35
              // and z from -35 to -5, with y fixed at 1.5.
              displayObject.SetPosition(new Vector3F(UnityEngine.Random.Range(0.0f, 35f), 1.5f, -UnityEngine.Random.Range(5f, 35f)));
            }
          }
        }
        else if (keyValuePair.Key.Contains(za.bhw.Tk()))
        {
          for (int index = 0; index < 3; ++index)
          {
            GameObject gameObject = keyValuePair.Value;
            // As above, but with three instances, and no position is set, so each keeps the
            // position from its prefab.
            if (0 < index)
              gameObject = UnityEngine.Object.Instantiate<GameObject>(keyValuePair.Value);
            foreach (Component componentsInChild in gameObject.GetComponentsInChildren(typeof (IDisplayObject), true))
            {
              IDisplayObject displayObject = componentsInChild as IDisplayObject;
              this.displayObjects.Add(displayObject);
              displayObject.SetScene(this.scene);
            }
          }
        }
        else if (keyValuePair.Key.Contains(za.bhw.SS()))
        {
          // Parents the asset to the main camera and places it one unit in front along the
          // camera's local forward axis, so it moves with the view.
          keyValuePair.Value.transform.parent = UnityEngine.Camera.main.transform;
          keyValuePair.Value.transform.localPosition = Vector3.forward;
        }
      }
    }
  }
}
