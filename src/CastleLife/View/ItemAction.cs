// constant holder
namespace CastleLife.View;

public enum ItemAction
{
    Construct,
    ConstructNew,
    Craft,
    Collect,
    Destruct,
}
