// constant holder
public static class Key
{
    public const string AssociatedFacade = Life.Unity.View.DefBase.SimulationContextIdentifier;
    /// <summary>
    /// Static readonly because its value comes from a method call, evaluated once.
    /// </summary>
    public static readonly string AssociatedRewards = Life.Unity.Model.Behaviour.StringResources.RewardedDataKey();
}
