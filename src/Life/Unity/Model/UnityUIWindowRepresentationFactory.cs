/*
 * Loads a named UI prefab from an asset bundle, deactivates it and hands it to the shared
 * UnityUIBuilder, then passes the finished object to the caller's callback. Each request is
 * tracked by a LoadJob that first holds the resource-loader job and later the builder job, so
 * Cancel can stop whichever stage is current. A cancelled job destroys the finished object instead
 * of calling back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using Common.Linq;
using Common.Resource;
using Life.Unity.Common.Resource;
using Life.Unity.Utility;
using UnityEngine;
using LoadJob = Life.Unity.Model.UnityUIWindowRepresentationFactory.LoadJob;

namespace Life.Unity.Model
{
    public static class UnityUIWindowRepresentationFactory
    {
        /// <summary>
        /// Jobs in flight; each is removed when its builder callback runs.
        /// </summary>
        private static readonly List<LoadJob> loadJobs = new List<LoadJob>();
        private static long jobIDCounter = 0;

        public static LoadJob Load(string uiName, Action<GameObject, object[]> onLoadWindowRepresentations, object[] args, UnityResourceManager resourceManager)
        {
            // IDs start at 1 and increase by one per request.
            var job = new LoadJob(++jobIDCounter, onLoadWindowRepresentations, args);
            job.UIBuilder = UnityUIBuilder.Create(resourceManager);
            loadJobs.Add(job);
            job.ResourceLoaderJob =
                resourceManager.Unity3dAssetBundleFileLoad<GameObject>(new[] { uiName }, (resources, args_) =>
                {
                    // Only the first loaded object is used, because the loop breaks after it.
                    foreach (GameObject uiGameObject in resources.Values)
                    {
                        UnityUIHelper.SetActive(uiGameObject, false);
                        LoadJob innerJob = args_[0] as LoadJob;
                        // args_ is the array built below that holds this job, and it is forwarded
                        // as the builder's callback args, so args__[0] is the same job.
                        innerJob.ChildJob = innerJob.UIBuilder.Load(uiGameObject, (prefabs, args__) =>
                        {
                            LoadJob innerInnerJob = args__[0] as LoadJob;
                            loadJobs.Remove(innerInnerJob);

                            // The builder passes back its roots array, and the single root handed
                            // to it is the window object.
                            GameObject gameObject = prefabs.FirstOrDefault();
                            if (null != gameObject)
                            {
                                innerInnerJob.OnComplete(gameObject);
                            }
                        }, args_);
                        break;
                    }
                }, new object[] { job }, true);

            return job;
        }
        
        public class LoadJob : IViewLoadJob
        {
            private readonly Action<GameObject, object[]> callback;
            private readonly object[] callbackArgs;
            public long ID { get; private set; }
            public UnityUIBuilder UIBuilder { get; set; }
            public IResourceLoaderJob ResourceLoaderJob { get; set; }
            public UnityUIBuilder.LoadJob ChildJob { get; set; }
            public bool IsLoading { get; private set; }
            public bool IsDone { get; private set; }
            public bool IsCancelled { get; private set; }

            internal LoadJob(long newID, Action<GameObject, object[]> callback, object[] args)
            {
                ID = newID;
                this.callback = callback;
                callbackArgs = args;
                IsLoading = true;
                IsDone = false;
            }

            /// <summary>
            /// IsDone is set only by Cancel, so a cancelled job destroys the finished object
            /// instead of calling back.
            /// </summary>
            public void OnComplete(GameObject gameObject)
            {
                if (!IsDone)
                {
                    IsLoading = false;
                    if (null != callback)
                    {
                        callback(gameObject, callbackArgs);
                    }
                }
                else
                {
                    GameObject.Destroy(gameObject);
                }
            }

            public void Cancel()
            {
                IsLoading = false;
                IsDone = true;
                IsCancelled = true;
                // Once the builder job exists, it is cancelled instead of the resource loader job.
                if (null != ChildJob)
                {
                    ChildJob.Cancel();
                }
                else if (null != ResourceLoaderJob)
                {
                    ResourceLoaderJob.Cancel(true);
                }
            }
        }
    }
}
