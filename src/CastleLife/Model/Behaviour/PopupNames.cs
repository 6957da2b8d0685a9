// constant holder
namespace CastleLife.Model.Behaviour
{
    /// <summary>
    /// Building is the only popup name, and its value equals its member name.
    /// </summary>
    public static class PopupNames
    {
        public static class Names
        {
            public const string Building = "Building";
        }
    }
}
