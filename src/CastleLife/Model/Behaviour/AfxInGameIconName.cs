// constant holder
namespace CastleLife.Model.Behaviour
{
    /// <summary>
    /// Icon names under Convert equal their member names, so
    /// nameof(AfxInGameIconName.Convert.Construction) and the constant give the same string.
    /// </summary>
    public static class AfxInGameIconName
    {
        public static class Convert
        {
            public const string Construction = "Construction";
            public const string ConstructionMonster = "ConstructionMonster";
            public const string ConstructionPatch = "ConstructionPatch";
            public const string ConstructionPlant = "ConstructionPlant";
        }
    }
}
