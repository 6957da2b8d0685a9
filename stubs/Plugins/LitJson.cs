// Stands in for LitJson's JsonWriter, which the game's LitJson delegates name; nothing writes through it.
namespace LitJson
{
    public class JsonWriter { }
}
