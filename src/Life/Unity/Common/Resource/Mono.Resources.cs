/*
 * Downloads asset bundles from a platform-specific local path and shares each loaded bundle's main
 * asset among the loader jobs that request it. UnityLocalAssetBundleLoader turns each requested
 * path into a url, keeps one UnityWWWResourceAsset per path hash in the shared Assets table, and
 * passes the array to the base loader to build a job. Each asset starts its WWW on the first
 * AddRef. Only its current Requester job advances it through Touch, which stores the main asset or
 * retries on failure. When a job is triggered its references are removed, and ReleaseRef unloads
 * the asset once no job refers to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Common.Resource;
using Object = UnityEngine.Object;
using UnityEngine;

namespace Life.Unity.Common.Resource
{
    /// <summary>
    /// WWW 리소스 에셋
    /// </summary>
    public class UnityWWWResourceAsset : ResourceAssetBase, IResourceAsset
    {
        private string url;

        /// <summary>
        /// Null before the first AddRef and after every Dispose.
        /// </summary>
        private WWW www;

        /// <summary>
        /// Stays null when all attempts fail, so the load still ends as done, but with no asset.
        /// </summary>
        private Object asset;

        /// <summary>
        /// With retryCount 1, the first failure retries and the second one gives up.
        /// </summary>
        private int currentRetryCount;

        /// <summary>
        /// 자원을 참조하고 있는 잡리스트
        /// </summary>
        private readonly List<IResourceLoaderJob> referenceJob = new List<IResourceLoaderJob>();


        /// <summary>
        /// 재시도 카운트 , 0이면 단한번, 1이면 2회
        /// </summary>
        private readonly int retryCount;

        /// <summary>
        /// 생성자
        /// </summary>
        public UnityWWWResourceAsset(string name, string url, int retryCount)
            : base(name)
        {
            this.url = url;
            this.retryCount = retryCount;
        }

        /// <summary>
        /// 로드된 에셋입니다.
        /// </summary>
        /// <value>The asset.</value>
        internal Object Asset => asset;

        /// <summary>
        /// 진행율을 확인합니다. 0~1.0f의 값을 갖습니다.
        /// </summary>
        public float Progress
        {
            get
            {
                // Checked before the WWW because Dispose clears www after a successful load; a
                // failed load ends with both null and reports 0.
                if (null != asset)
                    return 1.0f;
                if (www != null)
                    return www.progress;
                return 0.0f;
            }
        }

        /// <summary>
        /// 엔진 내부 구현 IResourceAsset
        /// </summary>
        bool? IResourceAsset.IsDone
        {
            get => IsDone;
            set => IsDone = value;
        }

        /// <summary>
        /// 에셋에 잡을 참조를 추가합니다.
        /// </summary>
        /// <param name="job">Job.</param>
        public bool AddRef(IResourceLoaderJob job)
        {
            if (Requester == null)
            {
                IsDone = false;

                // MoveNext runs the iterator only up to its yield, so it just creates the WWW;
                // completion is then polled in Touch.
                StartCoroutine().MoveNext();

                // The first job becomes the only one whose Touch calls advance the load.
                Requester = job;
            }

            // Duplicate adds stay as separate entries; List.Remove drops one at a time.
            referenceJob.Add(job);

            return true;
        }

        private IEnumerator StartCoroutine()
        {
            www = new WWW(url);
            yield return www;
        }

        /// <summary>
        /// 잡이 풀릴 때 까지 주기적으로 호출하세요.
        /// </summary>
        /// <param name="job">Job.</param>
        public void Touch(IResourceLoaderJob job)
        {
            // A job touching an asset with no requester, for example after the requester was
            // released, takes over driving it.
            if (Requester == null)
            {
                Requester = job;
            }

            // Other jobs return at once, so only one job does the polling work however many jobs
            // refer to the asset.
            if (Requester != job)
            {
                return;
            }

            // IsDone is a nullable bool, so this branch runs only while it is exactly false, as
            // AddRef sets it.
            if (false == IsDone)
            {
                if (www != null && www.isDone)
                {
                    if (null != www.assetBundle && null != www.assetBundle.mainAsset)
                    {
                        // Loads the contents before the Unload(false) in Dispose, which keeps
                        // loaded objects while freeing the bundle data.
                        www.assetBundle.LoadAllAssets();
                        IsDone = true;
                        asset = www.assetBundle.mainAsset;
                        Dispose(false);
                    }
                    else
                    {
                        // Covers both a failed download and a bundle without a main asset.
                        if (CanRetry())
                        {
                            // Unload(true) discards whatever the failed attempt loaded before the
                            // new WWW starts.
                            Dispose(true);
                            Retry();
                        }
                        else
                        {
                            // Marked done with a null asset so waiting jobs finish instead of
                            // polling forever.
                            IsDone = true;
                            Log.Error(DBG.ASSET, tr.REQUEST_RESOURCE, www.url, www.error, www.bytesDownloaded, www.size, retryCount);
                            asset = null;
                            Dispose(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 에셋이 로드되어 있고 모든 잡이 끝나면 메모리에서 해제합니다.
        /// </summary>
        /// <returns><c>true</c>, if all done was ised, <c>false</c> otherwise.</returns>
        public bool IsAllDone()
        {
            // Needs a loaded asset, so a failed asset is not released here.
            if (null != asset && referenceJob.Count == 0)
            {
                Dispose(false);
                asset = null;

                // IsDone goes back to false, so a later AddRef starts a new WWW for the same url.
                IsDone = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// In either mode www is cleared, so Progress and Touch see no active request afterwards.
        /// </summary>
        private void Dispose(bool force)
        {
            if (www != null)
            {
                if (www.assetBundle)
                    www.assetBundle.Unload(force);

                www.Dispose();
                www = null;
            }
        }

        /// <summary>
        /// 잡에서 에셋의 참조를 해제합니다. 
        /// 참조숫자가 0 이면 실제 메모리에서 해제됩니다.
        /// </summary>
        /// <param name="job">Job.</param>
        public bool ReleaseRef(IResourceLoaderJob job)
        {
            if (Requester == job)
            {
                RemoveRef(job);
                if (0 < referenceJob.Count)
                {
                    // Hands driving to the oldest remaining job so loading continues: if jobs A
                    // and B are attached and A is released, B becomes the requester.
                    Requester = referenceJob[0];
                }
                else
                {
                    Requester = null;
                }
            }

            // True only when this call actually freed the asset.
            return IsAllDone();
        }

        /// <summary>
        /// Removes the reference 
        /// </summary>
        /// <param name="job">Job.</param>
        public void RemoveRef(IResourceLoaderJob job)
        {
            referenceJob.Remove(job);
        }

        bool CanRetry()
        {
            return currentRetryCount < retryCount;
        }

        void Retry()
        {
            ++currentRetryCount;
            StartCoroutine().MoveNext();
        }

        /// <summary>
        /// 엔진 내부 구현 IResourceAsset
        /// </summary>
        string IResourceAsset.Name => Name;

        /// <summary>
        /// 엔진 내부 구현 IResourceAsset
        /// </summary>
        int IResourceAsset.Reference => Reference;
    }



    /// <summary>
    /// 플랫폼에 따라 시트리밍 경로를 지정해서 Asset Bundle을 불러오도록 합니다.
    /// </summary>
    public class UnityLocalAssetBundleLoader : ResourceLoaderBase
    {
        private const string EXTENSION = ".pak";

        readonly string subPath = string.Empty;

        /// <summary>
        /// subPath 경로를 지정해서 자원을 로드합니다.
        /// 예) Local/01 , Local/02 ...
        /// </summary>
        /// <param name="subPath">Sub path.</param>
        public UnityLocalAssetBundleLoader(string subPath)
        {
            this.subPath = subPath;
        }

        /// <summary>
        /// 자원을 비동기적으로 로드합니다.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="loadCallback">Load callback.</param>
        /// <param name="parms">Parms.</param>
        public override IResourceLoaderJob LoadAsync(string[] path, ResourceLoadCallback loadCallback,
            params object[] parms)
        {
            // One slot per requested path, in the same order, so each asset matches its path
            // index.
            var resArray = new IResourceAsset[path.Length];

            // Locked so two callers asking for the same path cannot both add an entry.
            lock (SyncRoot)
            {
                for (var i = 0; i < path.Length; ++i)
                {
                    var p = path[i];
                    // Keyed by the string hash, so repeated requests for one path share one asset
                    // and one download.
                    var hashcode = p.GetHashCode();
                    var url = ResPathGetUrl(p);

                    if (Assets.ContainsKey(hashcode) == false)
                    {
                        // retryCount 1 allows two download attempts per asset.
                        Assets.Add(hashcode, new UnityWWWResourceAsset(p, url, 1));
                    }

                    resArray[i] = Assets[hashcode];
                }

                var job = base.LoadAsync(resArray, loadCallback, parms);

                return job;
            }
        }

        public override void OnTriggered(IResourceLoaderJob job, List<IResourceAsset> asset, bool arg3)
        {
            if (null != job.LoadCallback)
            {
                // The callback runs only when this flag is set; the base handling below runs
                // either way.
                if (arg3)
                {
                    var resArray = new Dictionary<string, object>(asset.Count);
                    foreach (UnityWWWResourceAsset a in asset)
                    {
                        Object obj = null;
                        // Removes only the reference entry; Requester stays this job until
                        // ReleaseRef reassigns it.
                        a.RemoveRef(job);
                        obj = a.Asset;

                        // Failed assets are left out, so the dictionary can hold fewer entries
                        // than were requested; a repeated name would make Add throw.
                        if (null != obj)
                        {
                            resArray.Add(a.Name, obj);
                        }
                    }

                    job.LoadCallback(resArray, job.State);
                }
            }

            base.OnTriggered(job, asset, arg3);
        }

        /// <summary>
        /// Urls the name of the get.
        /// </summary>
        /// <returns>The get.</returns>
        /// <param name="n">N.</param>
        public static StringBuilder UrlGetName(string n)
        {
            // Turns both slash forms into one separator and appends the bundle suffix, giving the
            // file-name part of the url.
            var str = new StringBuilder(n);
            str
                .Replace(r.SLASH_, r.BACKSLASH)
                .Replace(r.SLASH, r.BACKSLASH)
                .Append(r.HG_PAK);
            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                str.Replace(r.COLON_, r._h1);
            }

            return str;
        }

        string ResPathGetUrl(string path)
        {
            string root;

            // Android and iOS wrap dataPath in their own prefix and suffix, web players use
            // dataPath with no file prefix, and every other platform uses a file prefix plus the
            // streaming folder.
            switch (UnityEngine.Application.platform)
            {
                case RuntimePlatform.Android:
                    root = r.ANDROID_ROOT + UnityEngine.Application.dataPath + r.ANDROID_SUB;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    root = r.file_PATH + UnityEngine.Application.dataPath + r.apk;
                    break;
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                    root = UnityEngine.Application.dataPath + r.STREAMING_SUB;
                    break;
                default:
                    root = r.file_PATH + UnityEngine.Application.dataPath + r.STREAMING_SUB;
                    break;
            }

            // subPath is placed as is between root and file name, with no separator added here.
            return (root + subPath + UrlGetName(path));
        }
    }
}
