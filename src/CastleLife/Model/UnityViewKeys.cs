// constant holder
namespace CastleLife.Model;

public static class UnityViewKeys
{
    public const string Item = "Item";
    public const string Task = "Task";
}
