// Stands in for the GameAnalytics Unity SDK (GA, GA_Settings): settings are held, events record nothing.
public static class GA
{
    public static readonly GA_API API = new GA_API();
}

public class GA_API
{
    public readonly GA_Design Design = new GA_Design();
    public readonly GA_Business Business = new GA_Business();
}

public class GA_Design
{
    /// <summary>
    /// Does nothing here, unlike the GameAnalytics SDK, which queues the design event for sending.
    /// </summary>
    public void NewEvent(string eventName) { }
    public void NewEvent(string eventName, float eventValue) { }
}

public class GA_Business
{
    public void NewEvent(string eventName, string currency, int amount) { }
}

public class GA_Settings
{
    public static readonly GA_Settings s = new GA_Settings();

    public string GameKey;
    public string SecretKey;
    public string ApiKey;
    public string Build;
    public bool RunInEditorPlayMode;
    public bool DebugMode;
}
