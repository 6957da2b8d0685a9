namespace CastleLife.View
{
    /// <summary>
    /// The page the SMS payment dialogue shows (PixtelSmsPaymentViewComponent).
    /// </summary>
    public enum PixtelSmsPaymentState
    {
        UNDEFINED,
        CONFIRM,
        SENDING,
        PENDING,
        FAILED,
        CODE,
        CODE_RETRY
    }
}
