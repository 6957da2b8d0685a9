/*
 * Hit-tests rays against a shape described row by row inside the renderer's bounds, and registers
 * with UnityCollision while enabled. A ray must first hit the bounding box. The hit point is then
 * mapped into the UV rectangle between UVMin and UVMax. Pixels gives, for each equal horizontal
 * band of that rectangle from UVMin.y upward, an x range stored in x and y, and only points inside
 * that range count as hits.
 */
using System;
using Common.Utility;
using Life.Unity.Common.Collision;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class PixelDataColliderBase : MonoBehaviour, IUnityCollider
    {
        public Vector2[] Pixels;

        public Vector2 UVMin;

        public Vector2 UVMax;

        public Bounds bounds
        {
            get { return this.gameObject.GetComponent<Renderer>().bounds; }
        }

        public bool TestRaycast(Ray ray, out UnityRaycastHit hit, int layermask = Int32.MaxValue)
        {
            if (null != this.gameObject.GetComponent<Renderer>() && layermask.IsSet(1 << this.gameObject.layer))
            {
                Bounds _bounds = bounds;

                float distance;

                if (_bounds.IntersectRay(ray, out distance))
                {
                    // distance based offset

                    Vector2 offset = this.transform.InverseTransformPoint(_bounds.center) - this.transform.InverseTransformPoint(ray.GetPoint(distance));
                    // The offset is the box centre minus the hit point in local space. Dividing it
                    // by the absolute local size scales it to about -0.5..0.5 across the box, and
                    // the absolute value keeps a mirrored scale from flipping the sign.
                    Vector3 localSize = this.transform.InverseTransformVector(_bounds.size);
                    offset.x /= Mathf.Abs(localSize.x);
                    offset.y /= Mathf.Abs(localSize.y);

                    // recalculate offset for uv pixel data 

                    Vector2 uv = Vector2.one - (offset + Vector2.one * 0.5f);

                    // Example: a hit at the centre gives an offset of 0 and a uv of 0.5, which
                    // lerps to the middle of the UV rectangle. A hit at the local maximum corner
                    // gives an offset of -0.5 and a uv of 1, which maps to UVMax.
                    uv.x = Mathf.Lerp(UVMin.x, UVMax.x, uv.x);
                    uv.y = Mathf.Lerp(UVMin.y, UVMax.y, uv.y);

                    if (HasPixelData(uv))
                    {
                        hit = new UnityRaycastHit { Collider = this, Transform = this.transform, Distance = distance };
                        return true;
                    }
                }
            }

            hit = default(UnityRaycastHit);

            return false;
        }

        private bool HasPixelData(Vector2 uv)
        {
            bool output = false;

            // Both axes must lie within UVMin..UVMax inclusive before a band is looked up.
            if (false == uv.y < UVMin.y && false == uv.y > UVMax.y)
            {
                if (false == uv.x < UVMin.x && false == uv.x > UVMax.x)
                {
                    // Example: UVMin.y 0, UVMax.y 1 and four bands give a part of 0.25, so uv.y
                    // 0.6 selects index 2. The clamp sends uv.y equal to UVMax.y to index 3. The
                    // hit then needs Pixels[2].x < uv.x < Pixels[2].y, with both ends excluded.
                    float size = UVMax.y - UVMin.y;
                    float part = size / Pixels.Length;
                    int index = Mathf.Clamp((int)((uv.y - UVMin.y) / part), 0, Mathf.Max(0, Pixels.Length - 1));
                    output = uv.x > Pixels[ index ].x && uv.x < Pixels[ index ].y;
                }
            }

            return output;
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
