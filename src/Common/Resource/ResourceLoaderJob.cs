/*
 * A repeatedly run job that loads a fixed set of resource assets and hands them to its loader
 * once. On its first run it registers itself with every asset. On each later run it touches assets
 * in order until one is not done. When all are done, or a forced finish was asked for through
 * IsCompleted or Cancel, it passes the assets to the loader with a success flag and stops running.
 * All access to the asset list and the job's state happens under one lock.
 */
using Common.Serialization;
using Common.Utility;
using Common.Worker;
using System.Collections.Generic;

namespace Common.Resource {
  public sealed class ResourceLoaderJob: InfinityJob, IResourceLoaderJob {
    #region .ctor

    /// <summary>
    /// Jobs are created only through the internal constructor; this one always throws.
    /// </summary>
    private ResourceLoaderJob() {
      throw new System.NotSupportedException();
    }

    internal ResourceLoaderJob(long id, IResourceLoader loader, IResourceAsset[] sourseAssests) {
      this.id = id;
      this.loader = loader;
      lock (syncRoot) {
        loadingAssets.AddRange(sourseAssests);
      }
    }
    #endregion .ctor

    #region IResourceLoaderJob members

    public long Id { get { return id; } }

    public bool IsLoaderStacked { get { return isLoaderStacked; } }

    public ResourceLoadCallback LoadCallback { get; set; }

    public object[] State { get; internal set; }

    public IResourceLoader Loader { get { return loader; } }

    /// <summary>
    /// Отправить запрос на загрузку файлов
    /// </summary>
    public void Request() {
      lock (syncRoot) {
        foreach (IResourceAsset asset in loadingAssets) {
          // A failed AddRef is only logged; the asset stays in the list and still counts toward
          // progress and completion.
          if (!asset.AddRef(this))
            Log.Error(S.tagResourceLoader, S.warnAddResourceToJobFailed, asset.Name);
        }

        // Set even when some AddRef calls failed, so Run never calls Request a second time.
        isLoaderStacked = true;
      }
    }

    /// <summary>
    /// Получить общие прогресс по задаче
    /// </summary>
    public float GetLoadingProgress() {
      lock (syncRoot) {
        // Progress is a plain sum over the assets, not an average: three assets at 0.5 each give
        // 1.5.
        float loadingProgress = 0;

        foreach (IResourceAsset asset in loadingAssets) {
          loadingProgress += asset.Progress;
        }

        return loadingProgress;
      }
    }

    /// <summary>
    /// Получить готовность задачи загрузки ресурсов.
    /// </summary>
    /// <param name="forceLoad">
    /// Принудительно завершить задачу, не дожидаясь готовности всех ресурсов.
    /// </param>
    /// <returns>Выполнена ли задача</returns>
    public bool IsCompleted(bool forceLoad = false) {
      lock (syncRoot) {
        bool assetsCompleted = true;

        foreach (IResourceAsset asset in loadingAssets) {
          if (asset.IsDone != true)
            assetsCompleted = false;
        }

        // The force flag only takes effect on the next Run; the returned value still reflects the
        // real asset state.
        if (forceLoad) {
          NeedForceLoad = true;
        }

        return assetsCompleted;
      }
    }

    /// <summary>
    /// Ends the job on its next run without waiting for its assets; the loader then gets it as
    /// not completed.
    /// </summary>
    public void Cancel(bool forceLoad) {
      IsCompleted(forceLoad);
    }
    #endregion IResourceLoaderJob members

    #region InfinityJob members

    public override void Run() {
      if (CanRun) {
        lock (syncRoot) {
          if (!IsLoaderStacked) {
            Request();
          }

          if (IsLoaderStacked) {
            if (NeedForceLoad) {
              isLoaderStacked = false;
              Loader.Handle(this, loadingAssets, false);
              CanRun = false;
            } else {
              int count = 0;
              // Assets are checked in list order. A pending asset is touched once, and if it is
              // still pending the scan stops, so later assets wait for it. With A done and B
              // pending, count stays at 1 and Handle is not called.
              foreach (IResourceAsset asset in loadingAssets) {
                if (asset.IsDone != true) {
                  asset.Touch(this);
                  if (asset.IsDone != true)
                    break;
                }
                count++;
              }

              if (count == loadingAssets.Count) {
                isLoaderStacked = false;
                Loader.Handle(this, loadingAssets, true);
                CanRun = false;
              }
            }
          }
        }
      }
    }
    #endregion InfinityJob members

    #region IDisposable members

    public void Dispose() { }
    #endregion IDisposable members

    #region Fields

    private readonly List<IResourceAsset> loadingAssets = new List<IResourceAsset>();
    private readonly object syncRoot = new object();
    #endregion Fields

    #region Properties

    private long id;
    private bool isLoaderStacked;
    private bool NeedForceLoad { get; set; }

    private IResourceLoader loader;
    #endregion Properties
  } // class ResourceLoaderJob
} // namespace Common.Resource
