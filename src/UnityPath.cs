// hidden string table: every member returns its own name as an opaque key
public static class UnityPath
{
    public const string Hud = "Hud";
    public const string ResetPrompt = "ResetPrompt";
    public const string TutorialIngameIcon = "TutorialIngameIcon";
    public const string TutorialPositiveButtonImage = "TutorialPositiveButtonImage";
    public const string TutorialPrompt = "TutorialPrompt";
}
