// hidden string table: every member returns its own name as an opaque key (a format: followed by the items the code fills)
public static class Logs
{
    /// <summary>
    /// Has one format item: string.Format(Quest_BookExecuteNotification, 5) gives
    /// "Quest_BookExecuteNotification5", and string.Format throws a FormatException if no argument
    /// is passed.
    /// </summary>
    public const string Quest_BookExecuteNotification = "Quest_BookExecuteNotification{0}";
    /// <summary>
    /// This key and the ones after it have no format items, so string.Format ignores any arguments
    /// passed with them.
    /// </summary>
    public const string Quest_CreateBehavioursNotification = "Quest_CreateBehavioursNotification";
    public const string Quest_CreateExecuteNotification = "Quest_CreateExecuteNotification";
    public const string Quest_OfferExecuteNotification = "Quest_OfferExecuteNotification";
    public const string Quest_OfferExecuteTaskNotification = "Quest_OfferExecuteTaskNotification";
    public const string Quest_SetViewStatusNotification = "Quest_SetViewStatusNotification";
    /// <summary>
    /// Needs two arguments: "x" and "y" give "Quest_TaskDefinitionNotFoundInOfferxy", and passing
    /// only one throws a FormatException.
    /// </summary>
    public const string Quest_TaskDefinitionNotFoundInOffer = "Quest_TaskDefinitionNotFoundInOffer{0}{1}";
    /// <summary>
    /// The Remote_ entries are plain names with nothing to fill in.
    /// </summary>
    public const string Remote_EnqueueRequestCommand = "Remote_EnqueueRequestCommand";
    public const string Remote_FriendRequestCommand = "Remote_FriendRequestCommand";
    public const string Remote_PromoRequestCommand = "Remote_PromoRequestCommand";
    public const string Remote_PurchaseRequestCommand = "Remote_PurchaseRequestCommand";
    public const string Remote_RequestCommand = "Remote_RequestCommand";
    public const string Remote_SessionRequestCommand = "Remote_SessionRequestCommand";
    public const string Remote_StartupCommand = "Remote_StartupCommand";
    public const string Remote_SupportRequestCommand = "Remote_SupportRequestCommand";
}
