/*
 * Finds every MonoBehaviour of type T in a transform's subtree, inactive ones included, and
 * applies an action to each.
 */
using System;
using UnityEngine;

namespace Life.Unity.Utility
{
    public static class UnityBehaviourHelper<T> where T : MonoBehaviour
    {
        public static T[] GetComponents(Transform start)
        {
            return UnityComponentHelper.FindComponentsRecursively<T>(start, true);
        }

        /// <summary>
        /// Does nothing when the component lookup returns null.
        /// </summary>
        public static void Call(Transform start, Action<T> function)
        {
            // Variables
            T[] components = UnityBehaviourHelper<T>.GetComponents(start);
            // Statements
            if (components != null)
            {
                foreach (T component in components)
                {
                    function(component);
                }
            }
        }
    }
}
