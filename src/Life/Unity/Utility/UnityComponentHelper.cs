/*
 * Lets any Component use the GameObject lookups of UnityGameObjectHelper, starting from the
 * component's own GameObject, and also fetches the component that implements IUnityCollider.
 */
using UnityEngine;

namespace Life.Unity.Utility
{
    public static class UnityComponentHelper
    {
        /// <summary>
        /// Each wrapper passes component.gameObject, so every search starts at the object the
        /// component sits on.
        /// </summary>
        public static T FindComponent<T>(this Component component, bool includeInactive) where T : Component
        {
            return UnityGameObjectHelper.FindComponent<T>(component.gameObject, includeInactive);
        }
        public static T[] FindComponents<T>(this Component component, bool includeInactive) where T : Component
        {
            return UnityGameObjectHelper.FindComponents<T>(component.gameObject, includeInactive);
        }
        public static T FindComponentRecursively<T>(this Component component, bool includeInactive) where T : Component
        {
            return UnityGameObjectHelper.FindComponentRecursively<T>(component.gameObject, includeInactive);
        }
        public static T[] FindComponentsRecursively<T>(this Component component, bool includeInactive) where T : Component
        {
            return UnityGameObjectHelper.FindComponentsRecursively<T>(component.gameObject, includeInactive);
        }
        public static T[] FindComponentsInChilds<T>(this Component component, bool includeInactive) where T : Component
        {
            return UnityGameObjectHelper.FindComponentsInChilds<T>(component.gameObject, includeInactive);
        }
        /// <summary>
        /// Returns null when the object has no IUnityCollider component, or when that component is
        /// not a MonoBehaviour, because the as-cast then yields null.
        /// </summary>
        public static MonoBehaviour GetCollider(this Component component)
        {
            return component.GetComponent(typeof(Common.Collision.IUnityCollider)) as MonoBehaviour;
        }
    }
}
