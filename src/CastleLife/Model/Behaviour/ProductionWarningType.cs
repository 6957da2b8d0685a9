// constant holder
namespace CastleLife.Model.Behaviour
{
    /// <summary>
    /// Only one warning type exists, and its value equals its name.
    /// </summary>
    public static class ProductionWarningType
    {
        public const string Normal = "Normal";
    }
}
