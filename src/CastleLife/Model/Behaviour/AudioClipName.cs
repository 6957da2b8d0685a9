// constant holder
namespace CastleLife.Model.Behaviour
{
    public static class AudioClipName
    {
        public static class Convert
        {
            // the construction popup id, which the other construction trees send as za.bhw.SW()
            public static readonly string MonsterHouseConstruction = za.bhw.SW();
        }
    }
}
