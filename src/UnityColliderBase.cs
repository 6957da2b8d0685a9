/*
 * Adapts a Unity Collider to IUnityCollider: TestRaycast requires a Collider and the object's
 * layer bit in layermask, casts with unlimited distance and reports the collider's hit distance,
 * and the component is registered with UnityCollision only while enabled.
 */
using System;
using Common.Utility;
using Life.Unity.Common.Collision;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class UnityColliderBase : MonoBehaviour, IUnityCollider
    {
        public Bounds bounds
        {
            get { return this.gameObject.GetComponent<Collider>().bounds; }
        }

        public bool TestRaycast(Ray ray, out UnityRaycastHit hit, int layermask = Int32.MaxValue)
        {
            RaycastHit _hit;

            // The conditions short-circuit from left to right, so the null check runs before
            // Raycast is called on the same component lookup.
            if (null != this.gameObject.GetComponent<Collider>() && layermask.IsSet(1 << this.gameObject.layer) && this.gameObject.GetComponent<Collider>().Raycast(ray, out _hit, float.MaxValue))
            {
                hit = new UnityRaycastHit { Collider = this, Transform = this.transform, Distance = _hit.distance };

                return true;
            }

            hit = default(UnityRaycastHit);
            return false;
        }

        private void OnEnable()
        {
            UnityCollision.Add(this);
        }

        private void OnDisable()
        {
            UnityCollision.Remove(this);
        }
    }
}
