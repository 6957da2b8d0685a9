using UnityEngine;
using Life.Unity.View;
using Life.Unity.Model;
using Life.Unity.Utility;

/// <summary>
/// This class is for internal use only.
/// </summary>
public partial class LifeViewMonoBehaviour
{
    public abstract class CharacterController : MonoBehaviour
    {
        protected virtual void Awake() { }

        /// <summary>
        /// Subclasses create the citizen behaviour for the given data, id and custom parameters.
        /// </summary>
        public abstract ICitizenBehaviour Create(ViewCitizenData data, string id, ViewCustomDataSet customParam);
    }
}
