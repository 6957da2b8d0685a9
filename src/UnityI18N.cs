// hidden string table: every member returns its own name as an opaque key
public static class UnityI18N
{
    public const string DialogFSConfirm = "DialogFSConfirm";
    public const string SettingsReset = "SettingsReset";
}
