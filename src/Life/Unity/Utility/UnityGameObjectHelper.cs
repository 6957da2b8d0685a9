/*
 * Extension helpers on GameObject for Unity hierarchies: searching for components on an object,
 * its subtree or its ancestors, activating by layer, destroying children, resetting transforms,
 * and calling a non-public Init method by reflection. The Find methods differ mainly in scope: the
 * object itself, the whole subtree, each direct child, or the first match along each branch.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.Linq;
using UnityEngine;

namespace Life.Unity.Utility
{
    public static class UnityGameObjectHelper
    {
        /// <summary>
        /// Each child is detached before Destroy because Destroy takes effect only at the end of
        /// the frame; without the detach, childCount would never drop and the loop would not end.
        /// </summary>
        public static void DestroyAllChildren(this GameObject gameObject)
        {
            Transform root = gameObject.transform;
            while (0 < root.childCount)
            {
                Transform child = root.GetChild(0);
                child.parent = null;
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Recurses into every child, including children of objects it has just deactivated, so
        /// matching objects deep in the tree are reached too.
        /// </summary>
        public static void SetLayerActiveRecursively(this GameObject gameObject, int layer, bool state)
        {
            if (gameObject.layer == layer)
            {
                gameObject.SetActive(state);
            }
            for(int i = 0; i < gameObject.transform.childCount; i++)
            {
                SetLayerActiveRecursively(gameObject.transform.GetChild(i).gameObject, layer, state);
            }
        }

        /// <summary>
        /// Walks from the object itself up to the scene root and returns the first component of
        /// type T, or null. T is unconstrained, so an interface type also works.
        /// </summary>
        public static Component FindParentComponentByType<T>(this GameObject gameObject)
        {
            Transform transform = gameObject.transform;
            Component component = null;
            while (null != transform && null == (component = transform.GetComponent(typeof(T))))
            {
                transform = transform.parent;
            }
            return component;
        }

        /// <summary>
        /// Works like FindParentComponentByType but checks each level with FindComponent, so
        /// includeInactive applies at every step.
        /// </summary>
        public static T FindParentComponent<T>(this GameObject gameObject, bool includeInactive = true) where T : Component
        {
            Transform transform = gameObject.transform;
            T component = default(T);
            while (null != transform && null == (component = UnityComponentHelper.FindComponent<T>(transform, includeInactive)))
            {
                transform = transform.parent;
            }
            return component;
        }

        public static void Call<T>(this GameObject gameObject, Action<T> function, bool includeInactive = true) where T : Component
        {
            // Variables
            T[] components = FindComponentsRecursively<T>(gameObject, includeInactive);
            // Statements
            if (0 < components.Length)
            {
                foreach (T component in components)
                {
                    function(component);
                }
            }
        }

        /// <summary>
        /// Only the object's own components count. With includeInactive, a miss from GetComponent
        /// falls back to a subtree scan, whose first result is accepted only if it sits on this
        /// object.
        /// </summary>
        public static T FindComponent<T>(this GameObject gameObject, bool includeInactive) where T : Component
        {
            if (includeInactive)
            {
                T components = gameObject.GetComponent<T>();
                if (null != components)
                {
                    return components;
                }

                T[] childComponents = gameObject.GetComponentsInChildren<T>(true);
                if (0 < childComponents.Length && gameObject == childComponents[0].gameObject)
                {
                    return childComponents[0];
                }
                return default(T);
            }
            else
            {
                return gameObject.GetComponent<T>();
            }
        }

        /// <summary>
        /// Gathers the subtree's components and keeps only those whose transform is this object's,
        /// that is, the components on the object itself.
        /// </summary>
        public static T[] FindComponents<T>(this GameObject gameObject, bool includeInactive) where T : Component
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive).Where(e => e.transform == gameObject.transform).ToArray();
        }

        /// <summary>
        /// Checks the object itself first, then returns the first match in its subtree; without
        /// includeInactive, GetComponentInChildren skips inactive objects.
        /// </summary>
        public static T FindComponentRecursively<T>(this GameObject gameObject, bool includeInactive) where T : Component
        {
            if (includeInactive)
            {
                T components = gameObject.GetComponent<T>();
                if (null != components)
                {
                    return components;
                }
                T[] childComponents = gameObject.GetComponentsInChildren<T>(includeInactive);
                if (0 < childComponents.Length)
                {
                    return childComponents[0];
                }
                return default(T);
            }
            else
            {
                T component = gameObject.GetComponent<T>();
                if (null != component)
                {
                    return component;
                }
                return gameObject.GetComponentInChildren<T>();
            }
        }

        /// <summary>
        /// The subtree includes the object itself.
        /// </summary>
        public static T[] FindComponentsRecursively<T>(this GameObject gameObject, bool includeInactive) where T : Component
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>
        /// Looks at each direct child's own object only, so grandchildren are never searched, and
        /// children without T are skipped.
        /// </summary>
        public static T[] FindComponentsInChilds<T>(this GameObject gameObject, bool includeInactive) where T : Component
        {
            if (gameObject.transform.childCount == 0)
            {
                return new T[0];
            }
            List<T> components = new List<T>();
            for (int i = 0; i < gameObject.transform.childCount; ++i)
            {
                // Variables
                T childComponent;
                // Statements
                childComponent = UnityComponentHelper.FindComponent<T>(gameObject.transform.GetChild(i), includeInactive);
                if (null != childComponent)
                {
                    components.Add(childComponent);
                }
            }
            return components.ToArray();
        }

        /// <summary>
        /// Calls a non-public instance method named Init on every MonoBehaviour in the subtree,
        /// inactive ones included. The method is invoked with no arguments, so it must take no
        /// parameters.
        /// </summary>
        public static void Init(this GameObject gameObject, params object[] args)
        {
            foreach (MonoBehaviour monoBehaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                MethodInfo method = monoBehaviour.GetType().GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                if (method != null)
                {
                    method.Invoke(monoBehaviour, new object[0]);
                }
            }
        }

        /// <summary>
        /// Also returns true when both are the same object, since the walk starts at the object
        /// itself.
        /// </summary>
        public static bool IsChildOf(this GameObject gameObject, GameObject parentGameObject)
        {
            Transform transform = gameObject.transform;
            while (null != transform)
            {
                if (transform == parentGameObject.transform)
                {
                    return true;
                }
                transform = transform.parent;
            }
            return false;
        }

        public static void ResetTransform(this GameObject gameObject)
        {
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Searches depth-first and stops descending at any object that has T. With a root lacking
        /// T, a child A that has T and holds a child B with T, and a child C lacking T that holds a
        /// child D with T, the result is [A, D].
        /// </summary>
        public static List<T> FindFirstComponents<T>(this GameObject gameObject, bool includeInactive) where T : Component
        {
            List<T> components = new List<T>();
            Action<Transform> action = null;
            action = t =>
            {
                T component = t.GetComponent<T>();
                if (null != component)
                {
                    components.Add(component);
                }
                else
                {
                    for (int i = 0; i < t.childCount; ++i)
                    {
                        action(t.GetChild(i));
                    }
                }
            };
            action(gameObject.transform);
            return components;
        }
    }
}
