/*
 * Loads witch display objects and moves them along random street paths of a navigation map built
 * from facade.D(). Each loaded object gets a DisplayObjectData holding a two-node starting path
 * and a random Delta. It is paired with a HalloweenEventCharacterBehavior that Update ticks and
 * that receives CreateRandomNavigationPath. After spawning, RequestUpdatePaths rebuilds the map,
 * and objects whose remaining path leaves it get a new one. Dispose destroys every display object.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Math;
using Common.Navigation;
using Common.Utility;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;

namespace Life.Unity.View
{
	public sealed class UnityHalloweenEventViewComponent : IUnityViewComponent, IDisposable
	{
		public class DisplayObjectData
		{
			public IDisplayObject DisplayObject;

			public NavigationMapPath NavigationPath;

			public Vector3FList Points;

			/// <summary>
			/// Random value from Random.value, passed with the path to IsRemainingPathInAreas when
			/// the map is rebuilt.
			/// </summary>
			public float Delta;

			public bool IsValid()
			{
				// Objects lacking points or a path are never stored by SetupDisplayObject and are
				// skipped by Update.
				return Points != null && 0f < Points.Length && NavigationPath != null;
			}
		}

		private readonly UnityViewProxy facade;

		private readonly IUnityModuleMediator mediator;

		private readonly IUnityScene scene;

		private NavigationMapStreet navigationMap;

		/// <summary>
		/// DisplayObjectData does not override equality, so keys compare by reference and each
		/// loaded object has its own entry.
		/// </summary>
		private readonly Dictionary<DisplayObjectData, HalloweenEventCharacterBehavior> displayObjects = new Dictionary<DisplayObjectData, HalloweenEventCharacterBehavior>();

		public UnityHalloweenEventViewComponent(IUnityModuleMediator mediator, IUnityScene scene)
		{
			facade = mediator.Facade;
			this.mediator = mediator;
			this.scene = scene;
			// The first map is built here while displayObjects is still empty, so no paths are
			// replaced yet.
			CreateNavigationMap();
		}

		public bool IsCharactersSpawned { get; private set; }

		internal void CreateItems()
		{
			// The flag is set before loading so that later RequestUpdatePaths calls rebuild the
			// map. Each of the two load requests adds the objects it returns.
			IsCharactersSpawned = true;
			CreateSpawnPoints();
			CreateSpawnPoints();
		}

		public void Dispose()
		{
			Cleanup();
		}

		internal void CreateSpawnPoints()
		{
			// Loading finishes in OnSpawnObjectCreated, where each returned object becomes one
			// walking display object.
			facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(new string[1] { "halloween_witch_1" }, OnSpawnObjectCreated, null, true);
		}

		internal void Cleanup()
		{
			foreach (KeyValuePair<DisplayObjectData, HalloweenEventCharacterBehavior> displayObject in displayObjects)
			{
				displayObject.Key.DisplayObject.Destroy();
			}
			// Clearing after destroying leaves Update nothing to tick.
			displayObjects.Clear();
		}

		internal void RequestUpdatePaths()
		{
			if (IsCharactersSpawned)
			{
				// Before spawning, path update requests are ignored.
				CreateNavigationMap();
			}
		}

		private void CreateNavigationMap()
		{
			navigationMap = new NavigationMapStreet(facade.D());
			foreach (DisplayObjectData key in displayObjects.Keys)
			{
				// Objects whose remaining path still lies in the new map keep it; others get a new
				// two-node path and a new random Delta.
				bool pathInMap = key.NavigationPath.IsRemainingPathInAreas(key.Delta, navigationMap.Nodes);
				if (!pathInMap)
				{
					NavigationMapPath navigationMapPath = CreateNavigationPath();
					Vector3F[] points = new Vector3F[navigationMapPath.GetNodes().Length];
					for (int i = 0; i < navigationMapPath.GetNodes().Length; i++)
					{
						NavigationMapStreet.Node node = navigationMapPath.GetNodes()[i];
						// Each node's X and Z become a point at height 0.
						points.SetValue(new Vector3F(node.GetX(), 0f, node.GetZ()), i);
					}
					key.Points = new Vector3FList(points);
					key.NavigationPath = navigationMapPath;
					key.Delta = Random.value;
				}
			}
		}

		private void OnSpawnObjectCreated(Dictionary<string, GameObject> gameObjects, object[] objects)
		{
			if (navigationMap == null)
			{
				RequestUpdatePaths();
			}
			foreach (GameObject value in gameObjects.Values)
			{
				IDisplayObject displayObject = value.GetComponent(typeof(IDisplayObject)) as IDisplayObject;
				displayObject.SetScene(scene);
				SetupDisplayObject(displayObject);
			}
		}

		private void SetupDisplayObject(IDisplayObject displayObject)
		{
			NavigationMapPath navigationMapPath = CreateNavigationPath();
			Vector3F[] points = new Vector3F[navigationMapPath.GetNodes().Length];
			for (int i = 0; i < navigationMapPath.GetNodes().Length; i++)
			{
				NavigationMapStreet.Node node = navigationMapPath.GetNodes()[i];
				points.SetValue(new Vector3F(node.GetX(), 0f, node.GetZ()), i);
			}
			DisplayObjectData key = new DisplayObjectData
			{
				DisplayObject = displayObject,
				Points = new Vector3FList(points),
				NavigationPath = navigationMapPath,
				Delta = Random.value
			};
			if (key.IsValid())
			{
				// The behaviour is given CreateRandomNavigationPath to produce further paths.
				displayObjects.Add(key, new HalloweenEventCharacterBehavior(key, CreateRandomNavigationPath));
			}
		}

		private NavigationMapPath CreateNavigationPath()
		{
			// Int Random.Range excludes its upper bound, so both indices are valid; for example,
			// four connections give an index from 0 to 3.
			NavigationMapStreet.Node node = navigationMap.Nodes[Random.Range(0, navigationMap.Nodes.Length)];
			NavigationMapStreet.Node neighbourNode = navigationMap.GetNode(node.Connections[Random.Range(0, node.Connections.Length)]);
			return new NavigationMapPath(new NavigationMapStreet.Node[2] { node, neighbourNode });
		}

		private NavigationMapPath CreateRandomNavigationPath(NavigationMapPath path, NavigationMapStreet.Node lastNode, NavigationMapStreet.Node secondLastNode)
		{
			// A null path or one with fewer than two nodes yields null.
			if (path.GetNodes() != null && 1 < path.GetNodes().Length)
			{
				NavigationMapStreet.Node nodeLast = navigationMap.GetNode(lastNode);
				NavigationMapStreet.Node nodeSecondLast = navigationMap.GetNode(secondLastNode);
				List<NavigationMapStreet.Node> walkNodes = new List<NavigationMapStreet.Node>();
				walkNodes.Add(nodeLast);
				Func<NavigationMapStreet.Node> pickNextNode = delegate
				{
					// A dead end can only lead back. Otherwise the previous node is excluded so
					// the walk does not turn around, and Between is applied to the remaining ids.
					if (nodeLast.Connections.Length == 1)
					{
						return navigationMap.GetNode(nodeLast.Connections[0]);
					}
					int nodeId = nodeLast.Connections.Where((int n) => n != nodeSecondLast.Id).Between();
					return navigationMap.GetNode(nodeId);
				};
				// A walk holds at most 10 nodes including its start and stops early at a crossing;
				// for example, a street of two-connection nodes yields all 10.
				int maxNodeCount = 10;
				while (walkNodes.Count < maxNodeCount)
				{
					NavigationMapStreet.Node node = pickNextNode.Invoke();
					walkNodes.Add(node);
					if (IsCrossing(node))
					{
						break;
					}
					// Shifts the last-two window so the next pick excludes the node just left.
					nodeLast = walkNodes[walkNodes.Count - 1];
					nodeSecondLast = walkNodes[walkNodes.Count - 2];
				}
				return new NavigationMapPath(walkNodes.ToArray());
			}
			return null;
		}

		private bool IsCrossing(NavigationMapStreet.Node node)
		{
			// Dead ends and junctions end a walk, while a node with exactly two connections does
			// not.
			return node.Connections.Length == 1 || node.Connections.Length == 3 || node.Connections.Length == 4;
		}

		internal void Update(float delta)
		{
			foreach (KeyValuePair<DisplayObjectData, HalloweenEventCharacterBehavior> displayObject in displayObjects)
			{
				// Invalid entries are skipped rather than ticked.
				if (!displayObject.Key.IsValid())
				{
					continue;
				}
				displayObject.Value.updateBehaviour(delta);
			}
		}
	}
}
