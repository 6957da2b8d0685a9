// constant holder
namespace CastleLife.Model.Behaviour
{
    /// <summary>
    /// Each name under Names equals its member name; the three popup button keys share the
    /// UiPopupButton prefix, and all four end in Active.
    /// </summary>
    public static class GfxAssetName
    {
        public static class Names
        {
            public const string UiPopupButtonMagicActive = "UiPopupButtonMagicActive";
            public const string UiPopupButtonTutorialActive = "UiPopupButtonTutorialActive";
            public const string UiPopupButtonUpgradeActive = "UiPopupButtonUpgradeActive";
            public const string UiPopupMainPromptBackgroundTutorialActive = "UiPopupMainPromptBackgroundTutorialActive";
        }
    }
}
