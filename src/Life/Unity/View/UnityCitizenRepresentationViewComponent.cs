/*
 * Spawns and animates citizen figures on a street navigation map. Each citizen's prefab is loaded
 * asynchronously; once it arrives, the citizen gets a random two-node path, a ViewCitizenData
 * record and a base behaviour built by its character controller. Each citizen has one base
 * behaviour plus a first-in, first-out queue of one-shot behaviours, and Update ticks the head of
 * the queue when it is non-empty and the base behaviour otherwise. Behaviours receive two
 * callbacks through a custom data set: one reports that they finished, which advances the queue,
 * and one extends their route from the end of the last path. The map is built at construction and,
 * after SetStarted, rebuilt whenever representation creation finishes; citizens whose remaining
 * path no longer fits the new map are re-routed.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Math;
using Common.Navigation;
using Common.Resource;
using Common.Utility;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Life.Unity.Utility;
using UnityEngine;

namespace Life.Unity.View
{
    public sealed class UnityCitizenRepresentationViewComponent : IUnityViewComponent
    {
        private readonly UnityViewProxy facade;

        private readonly IUnityScene scene;

        /// <summary>
        /// Bound to the three-argument CreateRandomPath and handed to every behaviour, so a
        /// behaviour can ask for a continuation route that starts where its last path ended.
        /// </summary>
        private readonly Func<NavigationMapPath, NavigationMapStreet.Node, NavigationMapStreet.Node, NavigationMapPath>
            randomPathCallback;

        /// <summary>
        /// Bound to BehaviourFinishedIntern and handed to every behaviour; calling it pops the
        /// citizen's one-shot queue.
        /// </summary>
        private readonly Action<ICitizenBehaviour> behaviourFinishedCallback;

        /// <summary>
        /// Holds the base behaviour per citizen; an entry exists only for citizens whose loaded
        /// data passed IsValid.
        /// </summary>
        private readonly Dictionary<CharacterItem, ICitizenBehaviour> citizenBehaviours =
            new Dictionary<CharacterItem, ICitizenBehaviour>();

        /// <summary>
        /// Holds pending one-shot behaviours per citizen; the head is the one running, and an empty
        /// queue means the base behaviour is in control. Each queue is created together with the
        /// citizenBehaviours entry, so both dictionaries share their keys.
        /// </summary>
        private readonly Dictionary<CharacterItem, Queue<ICitizenBehaviour>> citizenOneShotBehaviours =
            new Dictionary<CharacterItem, Queue<ICitizenBehaviour>>();

        /// <summary>
        /// Tracks asset loads still in flight, so a citizen removed before its prefab arrives can
        /// have its load cancelled.
        /// </summary>
        private readonly Dictionary<CharacterItem, IResourceLoaderJob> jobByParentItem =
            new Dictionary<CharacterItem, IResourceLoaderJob>();

        private NavigationMapStreet navigationMap;

        private bool isStarted;

        public UnityCitizenRepresentationViewComponent(IUnityModuleMediator mediator, IUnityScene scene)
        {
            this.randomPathCallback += this.CreateRandomPath;
            this.behaviourFinishedCallback += this.BehaviourFinishedIntern;

            this.facade = mediator.Facade;
            this.scene = scene;
            // Runs while citizenBehaviours is still empty, so it only builds the map that the
            // first CreateRandomPath calls read.
            this.RefreshMap();
        }

        internal void SetStarted()
        {
            // Until this is called, CreateCitizenRepresentationsFinishedCallback does nothing, so
            // map refreshes are held back.
            this.isStarted = true;
        }

        internal void AddCitizenIntern(CharacterItem item, string behaviourName)
        {
            // The item and behaviour name travel as custom parameters and are read back in pairs
            // by OnGameObjectLoaded.
            IResourceLoaderJob handle = this.facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(
                new[] { UnityScenePrefabPaths.UnityCitizenPrefabsPrefab + item.Definition.Asset },
                new LoadCallback<GameObject>(
                    this.OnGameObjectLoaded),
                new object[] { item, behaviourName },
                true);

            // Dictionary.Add throws if a load for the same item is still pending; the entry is
            // removed when the prefab arrives or when the citizen is removed.
            this.jobByParentItem.Add(item, handle);
        }

        internal void RemoveCharacterCallback(CharacterItem item)
        {
            // A citizen may be fully loaded, still loading or neither; each state has its own
            // branch below, and a call for an unknown item does nothing.
            if (this.citizenBehaviours.ContainsKey(item))
            {
                ICitizenBehaviour behaviour = this.citizenBehaviours[item];
                this.facade.RepresentationManager.RemoveRepresentation(behaviour.CharacterData.ParentItem);
                behaviour.CharacterData.DisplayObject.Destroy();
                this.citizenBehaviours.Remove(item);
                this.citizenOneShotBehaviours.Remove(item);
            }

            if (this.jobByParentItem.ContainsKey(item))
            {
                IResourceLoaderJob job = this.jobByParentItem[item];
                job.Cancel(true);
                this.jobByParentItem.Remove(item);
            }
        }

        internal void BehaviourChangedCallback(CharacterItem item, string behaviourName)
        {
            if (this.citizenBehaviours.ContainsKey(item))
            {
                ICitizenBehaviour behaviour = this.citizenBehaviours[item];
                behaviour.OnExit();
                // The old base behaviour is exited and replaced, reusing the same ViewCitizenData
                // so that position and path carry over.
                this.citizenBehaviours[item] = this.CreateBehaviour(item, behaviour.CharacterData, behaviourName);
                // While a one-shot is running, the new base behaviour is not entered here;
                // BehaviourFinishedIntern enters it once the queue drains.
                if (this.citizenOneShotBehaviours[item].Count == 0)
                {
                    this.citizenBehaviours[item].OnEnter();
                }
            }
        }

        internal void OneShotBehaviourCallback(CharacterItem item, string behaviourName)
        {
            if (this.citizenBehaviours.ContainsKey(item))
            {
                ICitizenBehaviour currentBehaviour = this.citizenBehaviours[item];
                currentBehaviour.OnExit();
                ICitizenBehaviour newBehaviour = this.CreateBehaviour(item, currentBehaviour.CharacterData, behaviourName);

                // Only the first queued one-shot starts now; later ones wait until
                // BehaviourFinishedIntern dequeues the head. For example, with an empty queue,
                // enqueuing A gives count 1 and A starts; enqueuing B while A runs gives count 2,
                // and B waits.
                this.citizenOneShotBehaviours[item].Enqueue(newBehaviour);
                if (this.citizenOneShotBehaviours[item].Count == 1)
                {
                    this.StartBehaviourInternal(newBehaviour);
                }
            }
        }

        internal void CreateCitizenRepresentationsFinishedCallback()
        {
            // Ignored before SetStarted, so loads that finish early do not rebuild the map.
            if (!this.isStarted)
            {
                return;
            }

            this.RefreshMap();
        }

        private void RefreshMap()
        {
            this.navigationMap = new NavigationMapStreet(this.facade.D());

            foreach (var behaviour in this.citizenBehaviours.Values)
            {
                // A citizen keeps its route if the part of its path still ahead of Delta lies
                // within the new map's nodes. Otherwise it gets a fresh random two-node path and a
                // random Delta in [0, 1].
                bool pathFound = behaviour.CharacterData.NavigationPath.IsRemainingPathInAreas(behaviour.CharacterData.Delta, this.navigationMap.Nodes);
                if (!pathFound)
                {
                    NavigationMapPath path = this.CreateRandomPath();
                    // Path nodes are flattened to points on the ground plane (y = 0), which become
                    // the citizen's movement points.
                    var pathArray = new Vector3F[path.GetNodes().Length];
                    for (int i = 0; i < path.GetNodes().Length; i++)
                    {
                        NavigationMapStreet.Node node = path.GetNodes()[i];
                        pathArray.SetValue(new Vector3F(node.GetX(), 0, node.GetZ()), i);
                    }

                    behaviour.CharacterData.Points = new Vector3FList(pathArray);
                    behaviour.CharacterData.NavigationPath = path;
                    behaviour.CharacterData.Delta = UnityEngine.Random.value;
                }
            }
        }

        private void OnGameObjectLoaded(Dictionary<string, GameObject> parts, object[] customParams)
        {
            // When no map exists, a refresh is requested; it only takes effect after SetStarted.
            if (this.navigationMap == null)
            {
                this.CreateCitizenRepresentationsFinishedCallback();
            }

            // customParams holds item and behaviour-name pairs, one pair per loaded part. The
            // index advances twice per iteration, so part 0 reads entries 0 and 1 and part 1 reads
            // entries 2 and 3.
            int index = 0;
            foreach (GameObject gameObject in parts.Values)
            {
                var item = customParams[index] as CharacterItem;
                var behaviourName = customParams[++index] as string;
                var displayObject = gameObject.GetComponent(typeof(IDisplayObject)) as IDisplayObject;
                this.OnGameObjectLoaded(displayObject, item, behaviourName);
                // The load is done, so RemoveCharacterCallback no longer has a job to cancel for
                // this item.
                this.jobByParentItem.Remove(item);
                index++;
            }
        }

        private void OnGameObjectLoaded(IDisplayObject displayObject, CharacterItem item, string behaviourName)
        {
            // Applies the same flattening as RefreshMap: a two-node random route becomes two
            // ground-plane points.
            NavigationMapPath path = this.CreateRandomPath();
            var pathArray = new Vector3F[path.GetNodes().Length];
            for (int i = 0; i < path.GetNodes().Length; i++)
            {
                NavigationMapStreet.Node node = path.GetNodes()[i];
                pathArray.SetValue(new Vector3F(node.GetX(), 0, node.GetZ()), i);
            }

            // Delta, the progress value that RefreshMap passes to IsRemainingPathInAreas, starts
            // at a random value in [0, 1].
            var data = new ViewCitizenData
            {
                CharacterController =
                    UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.CharacterControllerDefaultBase>(
                        displayObject.GameObject,
                        true),
                ParentItem = item,
                DisplayObject = displayObject,
                Points = new Vector3FList(pathArray),
                NavigationPath = path,
                Delta = UnityEngine.Random.value
            };
            // If IsValid fails, nothing is registered, so the citizen is never updated and cannot
            // be found in citizenBehaviours later.
            if (data.IsValid())
            {
                this.citizenBehaviours.Add(data.ParentItem, this.CreateBehaviour(data.ParentItem, data, behaviourName));
                // The queue is created alongside the base behaviour, so the queue lookups in
                // Update and in the callbacks find one for every citizen in citizenBehaviours.
                this.citizenOneShotBehaviours.Add(data.ParentItem, new Queue<ICitizenBehaviour>());
                this.facade.RepresentationManager.AddRepresentation(data.ParentItem, data.DisplayObject);
                data.DisplayObject.SetScene(this.scene);
                this.citizenBehaviours[data.ParentItem].OnEnter();
            }
        }

        internal ICitizenBehaviour CreateBehaviour(CharacterItem item, ViewCitizenData data, string behaviourType)
        {
            var customDataSet = new ViewCustomDataSet();
            // Every behaviour, base or one-shot, receives the same two callbacks; the controller's
            // Create builds the concrete behaviour for the given type name.
            customDataSet[ViewCustomDataKey.CIT_REP_DATA_BEHAVIOUR_FINISHED_EVENT] = behaviourFinishedCallback;
            customDataSet[ViewCustomDataKey.CIT_REP_DATA_RANDOM_PATH_EVENT] = randomPathCallback;
            return data.CharacterController.Create(data, behaviourType, customDataSet);
        }

        internal void StartBehaviourInternal(ICitizenBehaviour behaviour)
        {
            // Pauses the citizen's base behaviour with OnLeave, then enters the one-shot;
            // BehaviourFinishedIntern re-enters the base with OnEnter once the queue is empty.
            this.citizenBehaviours[behaviour.CharacterData.ParentItem].OnLeave();
            behaviour.OnEnter();
        }

        private NavigationMapPath CreateRandomPath()
        {
            // Random.Range with int bounds excludes the upper bound, so any node index and any
            // connection of the start node can be picked. The result is a two-node path from a
            // random node to one of its neighbours.
            NavigationMapStreet.Node nodeStart =
                this.navigationMap.Nodes[UnityEngine.Random.Range(0, this.navigationMap.Nodes.Length)];
            NavigationMapStreet.Node nodeEnd =
                this.navigationMap.GetNode(nodeStart.Connections[UnityEngine.Random.Range(0, nodeStart.Connections.Length)]);
            return new NavigationMapPath(new[] { nodeStart, nodeEnd });
        }

        private NavigationMapPath CreateRandomPath(
            NavigationMapPath lastPath,
            NavigationMapStreet.Node nodeEnd,
            NavigationMapStreet.Node nodeSecondLast)
        {
            // Continues from the previous path; a path with fewer than two nodes yields null.
            if ((lastPath.GetNodes() != null) && (lastPath.GetNodes().Length > 1))
            {
                NavigationMapStreet.Node nodeLast = this.navigationMap.GetNode(nodeEnd);
                NavigationMapStreet.Node nodeSecondLastType = this.navigationMap.GetNode(nodeSecondLast);

                var path = new List<NavigationMapStreet.Node> { nodeLast };

                // Picks the next node after nodeLast. A dead end (one connection) leads back along
                // that connection; otherwise any connection except the node just left is allowed.
                // For example, if nodeLast connects to ids 5 and 7 and nodeSecondLast is 5, only 7
                // remains.
                Func<NavigationMapStreet.Node> symmetrizedNode = () =>
                {
                    if (nodeLast.Connections.Length == 1)
                    {
                        return this.navigationMap.GetNode(nodeLast.Connections[0]);
                    }

                    int index =
                        RandomHelper.Between(
                            nodeLast.Connections.Where(x => (x != nodeSecondLastType.Id)));

                    return this.navigationMap.GetNode(index);
                };

                // The path grows until it reaches a node with 1, 3 or 4 connections or holds 10
                // nodes, counting the start.
                const int maxCount = 10;
                while (path.Count < maxCount)
                {
                    NavigationMapStreet.Node node = symmetrizedNode.Invoke();
                    path.Add(node);
                    if (NodeIsConsidered(node))
                    {
                        break;
                    }

                    // Shifts the two-node window, so the next step avoids returning to the node
                    // just left.
                    nodeLast = path[path.Count - 1];
                    nodeSecondLastType = path[path.Count - 2];
                }

                return new NavigationMapPath(path.ToArray());
            }

            return null;
        }

        private bool NodeIsConsidered(NavigationMapStreet.Node node)
        {
            // Nodes with 1, 3 or 4 connections end a walk; nodes with 2 connections are passed
            // through.
            return ((node.Connections.Length == 1) || (node.Connections.Length == 3) || (node.Connections.Length == 4));
        }

        internal void Update(float deltaTime)
        {
            foreach (ICitizenBehaviour behaviour in this.citizenBehaviours.Values)
            {
                // Citizens whose data is no longer valid are skipped but not removed.
                if (!behaviour.CharacterData.IsValid())
                {
                    continue;
                }

                // While any one-shot is pending, the head of the queue runs instead of the base
                // behaviour.
                if (this.citizenOneShotBehaviours[behaviour.CharacterData.ParentItem].Count > 0)
                {
                    this.citizenOneShotBehaviours[behaviour.CharacterData.ParentItem].Peek().OnUpdate(deltaTime);
                }
                else
                {
                    behaviour.OnUpdate(deltaTime);
                }
            }
        }

        internal void BehaviourFinishedIntern(ICitizenBehaviour behaviour)
        {
            // Callbacks for citizens that were already removed are ignored.
            if (this.citizenOneShotBehaviours.ContainsKey(behaviour.CharacterData.ParentItem))
            {
                behaviour.OnExit();
                // The finished behaviour is taken to be the head of the queue and is removed. The
                // next one-shot then starts, or the base behaviour is re-entered when none remain.
                this.citizenOneShotBehaviours[behaviour.CharacterData.ParentItem].Dequeue();
                if (this.citizenOneShotBehaviours[behaviour.CharacterData.ParentItem].Count > 0)
                {
                    this.StartBehaviourInternal(this.citizenOneShotBehaviours[behaviour.CharacterData.ParentItem].Peek());
                }
                else
                {
                    this.citizenBehaviours[behaviour.CharacterData.ParentItem].OnEnter();
                }
            }
        }
    }
}
