// constant holder
namespace CastleLife.View
{
    // A task's action is the item property it observes (RequirementDefinition.ObservePropertyId).
    public enum ItemAction : uint
    {
        Construct = 75,
        ConstructNew = 174,
        Craft = 55,
        Collect = 82,
        Destruct = 132,
    }
}
