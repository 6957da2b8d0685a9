// asset-name holder: every member's value is its own name
public static class Controllers
{
    public const string Start = "Start";
}
