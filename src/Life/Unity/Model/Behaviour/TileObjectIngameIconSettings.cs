// constant holder
namespace Life.Unity.Model.Behaviour
{
    /// <summary>
    /// Every value equals its name. The numbers inside the progress keys are only text, and nothing
    /// here maps a progress value to a key.
    /// </summary>
    public static class TileObjectIngameIconSettings
    {
        public const string EFFECT_CONSTRUCT = "EFFECT_CONSTRUCT";
        public const string EFFECT_CONSTRUCTED = "EFFECT_CONSTRUCTED";
        public const string HARVEST_HALF_PROGRESS_25 = "HARVEST_HALF_PROGRESS_25";
        public const string HARVEST_PROGRESS_25 = "HARVEST_PROGRESS_25";
        public const string HARVEST_PROGRESS_50 = "HARVEST_PROGRESS_50";
        public const string HARVEST_PROGRESS_75 = "HARVEST_PROGRESS_75";
        /// <summary>
        /// This is a format for string.Format: the argument fills {0}, so 2 gives
        /// "REWARD_FORMAT_2". It is the only entry in this class that takes an argument.
        /// </summary>
        public const string REWARD_FORMAT = "REWARD_FORMAT_{0}";
        public const string STARTER_REPAIR = "STARTER_REPAIR";
        public const string STARTER_SELECT = "STARTER_SELECT";
        public const string WORKBENCH_DESTRUCT_PROGRESS = "WORKBENCH_DESTRUCT_PROGRESS";
        public const string WORKBENCH_READY = "WORKBENCH_READY";
        public const string WORKBENCH_REFRESH = "WORKBENCH_REFRESH";
        public const string WORKBENCH_REPAIR_PROGRESS = "WORKBENCH_REPAIR_PROGRESS";
        public const string WORKBENCH_REPAIR_START = "WORKBENCH_REPAIR_START";
    }
}
