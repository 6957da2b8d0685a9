// hidden string table: every member returns its own name as an opaque key
public static class Lbl
{
    /// <summary>
    /// Each constant's value is exactly its own name, so the text a lookup receives traces straight
    /// back to the identifier; being const, the text is copied into every caller at compile time.
    /// </summary>
    public const string PlatformPeldadorAppUrl_Get_Error = "PlatformPeldadorAppUrl_Get_Error";
    public const string Platform_Peldador_Class = "Platform_Peldador_Class";
    public const string Platform_Peldador_Event_Key = "Platform_Peldador_Event_Key";
    public const string Platform_Peldador_StaticMethod = "Platform_Peldador_StaticMethod";
    /// <summary>
    /// Reminder keys come as a Title and Body pair for each of NextHarvest and PlopPlop, four keys
    /// in all.
    /// </summary>
    public const string UnityAppReminder_NextHarvest_Body = "UnityAppReminder_NextHarvest_Body";
    public const string UnityAppReminder_NextHarvest_Title = "UnityAppReminder_NextHarvest_Title";
    public const string UnityAppReminder_PlopPlop_Body = "UnityAppReminder_PlopPlop_Body";
    public const string UnityAppReminder_PlopPlop_Title = "UnityAppReminder_PlopPlop_Title";
    public const string UnityPromptConfirm_Name = "UnityPromptConfirm_Name";
    /// <summary>
    /// The Confirm keys No, Text, Title and Yes each have a plain and a _1 form, two distinct
    /// strings with distinct values.
    /// </summary>
    public const string UnityPromptConfirm_No = "UnityPromptConfirm_No";
    public const string UnityPromptConfirm_No_1 = "UnityPromptConfirm_No_1";
    public const string UnityPromptConfirm_Text = "UnityPromptConfirm_Text";
    public const string UnityPromptConfirm_Text_1 = "UnityPromptConfirm_Text_1";
    public const string UnityPromptConfirm_Title = "UnityPromptConfirm_Title";
    public const string UnityPromptConfirm_Title_1 = "UnityPromptConfirm_Title_1";
    public const string UnityPromptConfirm_Yes = "UnityPromptConfirm_Yes";
    public const string UnityPromptConfirm_Yes_1 = "UnityPromptConfirm_Yes_1";
    /// <summary>
    /// Update has only a Name key here, unlike the full Confirm set.
    /// </summary>
    public const string UnityPromptUpdate_Name = "UnityPromptUpdate_Name";
    public const string UnityRatePollComment_Label = "UnityRatePollComment_Label";
    public const string UnityRatePollMessage_Clsoing = "UnityRatePollMessage_Clsoing";
    public const string UnityRatePoll_Name = "UnityRatePoll_Name";
    public const string UnityRatePoll_Preference = "UnityRatePoll_Preference";
    /// <summary>
    /// Three button keys numbered 1 to 3, each with its own value.
    /// </summary>
    public const string UnityRatePoll_Present_Btn_Name_1 = "UnityRatePoll_Present_Btn_Name_1";
    public const string UnityRatePoll_Present_Btn_Name_2 = "UnityRatePoll_Present_Btn_Name_2";
    public const string UnityRatePoll_Present_Btn_Name_3 = "UnityRatePoll_Present_Btn_Name_3";
}
