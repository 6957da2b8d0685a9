// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// Both notification names equal their identifiers and share the HudTool_On prefix.
    /// </summary>
    public static class HudToolNotificationConstants
    {
        public const string HudTool_OnActivateTutorialMode = "HudTool_OnActivateTutorialMode";
        public const string HudTool_OnBurnEnterTutorialActivation = "HudTool_OnBurnEnterTutorialActivation";
    }
}
