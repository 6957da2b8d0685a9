// Stands in for the MobileAppTracking (MAT) plugin: measures nothing.
public class MATItem
{
    public string name;
    public double unitPrice;
    public int quantity;
    public double revenue;
    public string attribute1;
    public string attribute2;
}

public static class MATBinding
{
    /// <summary>
    /// Init ignores both ids here, so no later MATBinding call depends on it having run first,
    /// unlike the plugin.
    /// </summary>
    public static void Init(string advertiserId, string conversionKey) { }
    public static void SetSiteId(string siteId) { }
    public static void SetEventAttribute1(string value) { }
    public static void SetEventAttribute2(string value) { }
    public static void MeasureSession() { }
    public static void MeasureAction(string action) { }
    public static void MeasureActionWithRefId(string action, string refId) { }
    public static void MeasureActionWithRevenue(string action, double revenue, string currencyCode, string refId) { }
    public static void MeasureActionWithEventItems(string action, MATItem[] items, int eventItemCount, string refId, double revenue, string currency, int transactionState, string receipt, string receiptSignature) { }
}
