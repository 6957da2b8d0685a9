// constant holder
namespace CastleLife.Model.Behaviour
{
    /// <summary>
    /// Both open types, FixBuilding and QuestOffer, are strings equal to their member names.
    /// </summary>
    public static class PopupOpenType
    {
        public static class PopupOpenTypes
        {
            public const string FixBuilding = "FixBuilding";
            public const string QuestOffer = "QuestOffer";
        }
    }
}
