using System.Collections.Generic;
using System.Threading;

namespace Common.Resource {
  /// <summary>
  /// Keeps the loader's assets by path hash and makes one job per load request. The job is
  /// returned to the caller, which hands it to a worker pool.
  /// </summary>
  public abstract class ResourceLoaderBase : IResourceLoader {
    protected readonly object SyncRoot = new object();
    protected readonly Dictionary<int, IResourceAsset> Assets = new Dictionary<int, IResourceAsset>();
    private long jobCounter;

    public abstract IResourceLoaderJob LoadAsync(string[] path, ResourceLoadCallback loadCallback, params object[] parms);

    public IResourceLoaderJob Load(string[] path) {
      return LoadAsync(path, null);
    }

    public IResourceLoaderJob Load(string[] path, ResourceLoadCallback loadCallback, object[] parms) {
      return LoadAsync(path, loadCallback, parms);
    }

    protected IResourceLoaderJob LoadAsync(IResourceAsset[] assets, ResourceLoadCallback loadCallback, params object[] parms) {
      return new ResourceLoaderJob(Interlocked.Increment(ref jobCounter), this, assets) {
        LoadCallback = loadCallback,
        State = parms
      };
    }

    /// <summary>
    /// Drops the asset kept under the path hash, so the next load of that path starts anew.
    /// </summary>
    public void UnloadBundle(int hashcode) {
      lock (SyncRoot) {
        Assets.Remove(hashcode);
      }
    }

    public void Handle(IResourceLoaderJob job, List<IResourceAsset> assets, bool completed) {
      OnTriggered(job, assets, completed);
    }

    /// <summary>
    /// Releases the job's reference on each of its assets.
    /// </summary>
    public virtual void OnTriggered(IResourceLoaderJob job, List<IResourceAsset> assets, bool completed) {
      lock (SyncRoot) {
        foreach (IResourceAsset asset in assets) {
          asset.ReleaseRef(job);
        }
      }
    }
  } // class ResourceLoaderBase
} // namespace Common.Resource
