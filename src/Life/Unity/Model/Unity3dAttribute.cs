// constant holder
namespace Life.Unity.Model
{
    public static class Unity3dAttribute
    {
        public static class UserAlias
        {
            /// <summary>
            /// This is a method rather than a const, so each call returns the literal at run time.
            /// </summary>
            public static string GetKeyName() { return "UserAlias"; }
        }
    }
}
