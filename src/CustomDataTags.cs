// constant holder
public static class CustomDataTags
{
    public const string PARENT = "PARENT";
    /// <summary>
    /// Shares its value with DefBase.SimulationContextIdentifier, so both always match.
    /// </summary>
    public const string UNITY_FACADE = Life.Unity.View.DefBase.SimulationContextIdentifier;
}
