namespace Life.Model.Data
{
    /// <summary>
    /// Marks a manager that owns groups (ManagerBase); a group collection is built for one.
    /// </summary>
    public interface IManagerBase
    {
    }
}
