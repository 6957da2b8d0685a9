using UnityEngine;

/// <summary>
/// This class is for internal use only.
/// </summary>
public partial class LifeViewMonoBehaviour
{
    /// <summary>
    /// Holds the audio category IDs for music and effects, which are set in the inspector.
    /// </summary>
    public abstract class AudioToolkitSettingBase : MonoBehaviour
    {
        public string MusicCategoryID;

        public string EffectsCategoryID;
    }
}
