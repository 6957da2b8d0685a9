// constant holder
namespace Life.Unity.Model.Behaviour
{
    /// <summary>
    /// Both values equal their names and are inlined into callers at compile time.
    /// </summary>
    public static class AudioCollectionSettings
    {
        public const string AUDIO_UPGRADING = "AUDIO_UPGRADING";
        public const string AUDIO_WORK_IN_PROGRESS = "AUDIO_WORK_IN_PROGRESS";
    }
}
