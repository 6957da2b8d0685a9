// constant holder
namespace Life.Unity.Model
{
    public static class Unity3dMaterial
    {
        /// <summary>
        /// The value equals its name, and being const it is copied into callers.
        /// </summary>
        public const string MATERIAL_DICTIONARY_KEY = "MATERIAL_DICTIONARY_KEY";
    }
}
