using System.Collections.Generic;

namespace Common.Resource {
  public delegate void ResourceLoadCallback(Dictionary<string, object> files, object[] args);

  public interface IResourceLoaderJob : Common.Worker.IJob, System.IDisposable {
    long Id { get; }
    bool IsLoaderStacked { get; }
    ResourceLoadCallback LoadCallback { get; set; }
    object[] State { get; }
    IResourceLoader Loader { get; }

    void Request();
    float GetLoadingProgress();
    bool IsCompleted(bool forceLoad = false);
    void Cancel(bool forceLoad);
  }

  public interface IResourceLoader {
    /// <summary>
    /// Called once by the job when its assets are loaded (completed) or the job was forced to end.
    /// </summary>
    void Handle(IResourceLoaderJob job, List<IResourceAsset> assets, bool completed);
  }

  public interface IResourceAsset {
    string Name { get; }
    int Reference { get; }
    bool? IsDone { get; set; }
    float Progress { get; }

    bool AddRef(IResourceLoaderJob job);
    void Touch(IResourceLoaderJob job);
    bool ReleaseRef(IResourceLoaderJob job);
  }
} // namespace Common.Resource
