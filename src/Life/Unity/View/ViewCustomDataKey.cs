// constant holder
namespace Life.Unity.View;

public static class ViewCustomDataKey
{
    public const string CIT_REP_DATA_BEHAVIOUR_FINISHED_EVENT = "CIT_REP_DATA_BEHAVIOUR_FINISHED_EVENT";
    public const string CIT_REP_DATA_RANDOM_PATH_EVENT = "CIT_REP_DATA_RANDOM_PATH_EVENT";
}
