// constant holder
public static class CustomDataErrorMessages
{
    /// <summary>
    /// Values equal names; as const they are compiled into callers.
    /// </summary>
    public const string PARENT_NOT_FOUND = "PARENT_NOT_FOUND";
    public const string UNITY_PROXY_NOT_FOUND = "UNITY_PROXY_NOT_FOUND";
}
