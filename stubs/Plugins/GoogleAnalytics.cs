// Stands in for the Google Analytics V3 plugin: builders and logging record nothing.
public abstract class HitBuilder<T>
{
    /// <summary>
    /// Returns void here, whereas the plugin's builder setters return the builder itself so that
    /// calls can be chained.
    /// </summary>
    public void SetCustomDimension(int dimensionNumber, string value) { }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    public void SetEventCategory(string eventCategory) { }
    public void SetEventAction(string eventAction) { }
    public void SetEventLabel(string eventLabel) { }
    public void SetEventValue(long eventValue) { }
}

public class SocialHitBuilder : HitBuilder<SocialHitBuilder>
{
    public void SetSocialNetwork(string socialNetwork) { }
    public void SetSocialAction(string socialAction) { }
    public void SetSocialTarget(string socialTarget) { }
}

public class ExceptionHitBuilder : HitBuilder<ExceptionHitBuilder>
{
    public void SetExceptionDescription(string exceptionDescription) { }
    public void SetFatal(bool fatal) { }
}

public class GoogleAnalyticsV3
{
    public static readonly GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();

    public string androidTrackingCode;
    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;

    public void LogEvent(EventHitBuilder builder) { }
    public void LogSocial(SocialHitBuilder builder) { }
    public void LogException(ExceptionHitBuilder builder) { }
}
