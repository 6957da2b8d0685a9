/*
 * Runs a one-shot coroutine timer. After the delay it calls an optional callback with this
 * component and then, if requested, destroys the GameObject. Every overload leads into the
 * four-argument StartTimer, which stores the duration in PresetTimer and the callback in a field.
 * With UsePresetTimer set, Awake starts a self-destroying timer of PresetTimer seconds.
 */
using System;
using System.Collections;
using UnityEngine;

using Component = UnityEngine.Component;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionTimedDestructionBase : MonoBehaviour
    {
        public bool UsePresetTimer;

        public float PresetTimer;

        protected Action<ConditionTimedDestructionBase> callback;

        private void Awake()
        {
            if (UsePresetTimer)
            {
                StartTimer(true, PresetTimer, null);
            }
        }

        public void StartTimer(bool destruct)
        {
            StartTimer(destruct, PresetTimer, null);
        }

        public void StartTimer(float timer, bool destruct)
        {
            StartTimer(destruct, timer, null);
        }

        public void StartTimer(bool destruct, Action<ConditionTimedDestructionBase> callback)
        {
            StartTimer(destruct, PresetTimer, callback);
        }

        public void StartTimer(bool destruct, float timer, Action<ConditionTimedDestructionBase> callback)
        {
            // PresetTimer is overwritten, so a later StartTimer(bool) reuses the most recent
            // duration.
            PresetTimer = timer;

            // The callback is read only when a timer finishes, so a newer StartTimer replaces the
            // callback that an earlier pending timer will call.
            this.callback = callback;

            StartCoroutine(Timer(destruct, PresetTimer));
        }

        protected internal IEnumerator Timer(bool destruct, float timer)
        {
            yield return new WaitForSeconds(timer);

            if (null != callback)
            {
                callback(this);
            }

            if (destruct)
            {
                // Destroys the whole GameObject, not only this component.
                Destroy(gameObject);
            }
        }
    }
}
