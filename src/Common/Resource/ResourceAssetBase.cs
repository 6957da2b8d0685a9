namespace Common.Resource {
  /// <summary>
  /// Name and load state of one asset. The Requester is the job whose Touch calls advance the load.
  /// </summary>
  public abstract class ResourceAssetBase {
    protected ResourceAssetBase(string name) {
      Name = name;
    }

    public string Name { get; private set; }

    public bool? IsDone { get; protected set; }

    public IResourceLoaderJob Requester { get; protected set; }

    public int Reference { get; protected set; }
  } // class ResourceAssetBase
} // namespace Common.Resource
