// constant holder
namespace Life.Unity.View
{
    public static class UnityScenePrefabPaths
    {
        /// <summary>
        /// The value equals its name and is a compile-time constant.
        /// </summary>
        public const string UnityCitizenPrefabsPrefab = "UnityCitizenPrefabsPrefab";
    }
}
