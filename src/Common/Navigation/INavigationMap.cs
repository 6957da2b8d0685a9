namespace Common.Navigation {
    /// <summary>
    /// A graph of AStarNode that paths are searched on.
    /// </summary>
    public interface INavigationMap {
    }
}
