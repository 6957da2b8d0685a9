/*
 * Hit-tests rays against the renderer's world-space bounding box rather than its mesh, and
 * registers with UnityCollision only while enabled. TestRaycast requires a Renderer and the
 * object's layer bit in layermask, then reports the distance along the ray at which it enters the
 * box.
 */
using System;
using Common.Utility;
using Life.Unity.Common.Collision;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class MeshBoundsColliderBase : MonoBehaviour, IUnityCollider
    {
        public Bounds bounds
        {
            get { return this.gameObject.GetComponent<Renderer>().bounds; }
        }

        public bool TestRaycast(Ray ray, out UnityRaycastHit hit, int layermask = Int32.MaxValue)
        {
            // The layer test uses the bit 1 << layer. The default mask, Int32.MaxValue, has every
            // bit set except bit 31, so an object on layer 31 fails the test unless a mask is
            // passed.
            if (null != this.gameObject.GetComponent<Renderer>() && layermask.IsSet(1 << this.gameObject.layer))
            {
                Bounds _bounds = bounds;

                float distance;

                if (_bounds.IntersectRay(ray, out distance))
                {
                    hit = new UnityRaycastHit { Collider = this, Transform = this.transform, Distance = distance };
                    return true;
                }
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
