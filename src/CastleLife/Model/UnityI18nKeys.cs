// constant holder
namespace CastleLife.Model
{
    /// <summary>
    /// Keys equal their member names; Placeholder0 contains no {0} placeholder in its value, so
    /// string.Format returns it unchanged.
    /// </summary>
    public static class UnityI18nKeys
    {
        public const string Placeholder0 = "Placeholder0";
        public const string SocialGroupmateCaption = "SocialGroupmateCaption";
        public const string SocialHaveAchievementMsg = "SocialHaveAchievementMsg";
        public const string SocialLevelProgressMsg = "SocialLevelProgressMsg";
        public const string SocialLinkAchievementName = "SocialLinkAchievementName";
        public const string SocialLinkLevelProgressName = "SocialLinkLevelProgressName";
    }
}
