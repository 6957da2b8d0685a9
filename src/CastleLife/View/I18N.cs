// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// Localization keys equal to their member names; FsEnough and TutorialDialogFSEnough are
    /// distinct strings despite the shared Enough ending.
    /// </summary>
    public static class I18N
    {
        public const string CloudSaveStartedHint = "CloudSaveStartedHint";
        public const string FsEnough = "FsEnough";
        public const string FsText = "FsText";
        public const string FsTitle = "FsTitle";
        public const string TutorialDialogFSEnough = "TutorialDialogFSEnough";
        public const string TutorialDialogFSQuestDescriptionName = "TutorialDialogFSQuestDescriptionName";
        public const string TutorialDialogFSTitleName = "TutorialDialogFSTitleName";
    }
}
