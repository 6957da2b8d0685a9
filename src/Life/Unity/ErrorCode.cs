// constant holder
namespace Life.Unity
{
    public static class ErrorCode
    {
        /// <summary>
        /// The keys are const strings equal to their names, and the underscore inside one key is
        /// just part of its text.
        /// </summary>
        public static class Keys
        {
            public const string CacheQueueFull = "CacheQueueFull";
            public const string UnityMediatorMustImplement_IUnityModuleMediator = "UnityMediatorMustImplement_IUnityModuleMediator";
            public const string UnityViewLoadFinishComplexHandleFail = "UnityViewLoadFinishComplexHandleFail";
        }
    }
}
