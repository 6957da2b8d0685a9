// constant holder
namespace Life.Model
{
    public static class TutorialData
    {
        /// <summary>
        /// The value equals the field name and is fixed at compile time.
        /// </summary>
        public const string TutorialMarkerIconSet = "TutorialMarkerIconSet";
    }
}
