// constant holder
public class LifeHostBase
{
    public static readonly LifeHostBase Instance = new LifeHostBase();
    public readonly AssetBundleKeys AssetBundles = new AssetBundleKeys();

    public sealed class AssetBundleKeys
    {
        public readonly string AdminFolderIcon = "AdminFolderIcon_{0}";
        public readonly string Description = "Description";
        public readonly string I18nArg1 = "I18nArg1";
        public readonly string I18nMainCategory = "I18nMainCategory";
        public readonly string ItemIconPrefix = "ItemIconPrefix";
        public readonly string Level = "Level";
        public readonly string QuestDescription = "QuestDescription";
        public readonly string QuestItem = CastleLife.View.UnityConstants.QuestItem;
        public readonly string QuestTitle = "QuestTitle";
        public readonly string TaskDefinition = CastleLife.View.UnityConstants.Task;
        public readonly string TimeLimit = "TimeLimit";
        public readonly string Title = "Title";
    }
}
