// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// Four generic text keys, Caption, Close, Text and Timer, each equal to its name.
    /// </summary>
    public static class I18TextKey
    {
        public const string Caption = "Caption";
        public const string Close = "Close";
        public const string Text = "Text";
        public const string Timer = "Timer";
    }
}
