// constant holder
public static class Key
{
    public const string AssociatedFacade = "AssociatedFacade";
    public const string AssociatedRewards = "AssociatedRewards";
}
