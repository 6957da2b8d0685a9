// constant holder
namespace CastleLife.Model.Behaviour
{
    public static class AudioClipName
    {
        public static class Convert
        {
            public const string MonsterHouseConstruction = "MonsterHouseConstruction";
        }
    }
}
