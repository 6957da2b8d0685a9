/*
 * Plays a flipbook animation on a tile mesh by rewriting its UV coordinates. Each Frame gives a
 * rectangle in the texture and how long that frame stays on screen. Start shows the first frame.
 * Update steps to the next frame, wrapping back to the start, once the current frame's time is up
 * and the renderer is visible. A horizontal flip mirrors the UVs, and ProcessUV redraws the
 * current frame so that a flip takes effect at once.
 */
using System;
using UnityEngine;
using Life.Unity.Utility;

/// <summary>
/// This class is for internal use only.
/// </summary>
public partial class LifeViewMonoBehaviour
{
    public abstract class AnimationFrameSequenceBase : LifeViewMonoBehaviour.TileSpriteBase
    {
        [Serializable]
        public class Frame
        {
            public string Name;
            public Rect UVs;
            public float Duration;
        }

        /// <summary>
        /// Must hold at least one frame, because Start indexes element 0 and Update takes the index
        /// modulo Frames.Length.
        /// </summary>
        public Frame[] Frames;

        private int currentFrame;
        private float nextChange;
        private byte rotation;

        void Start()
        {
            this.ChangeToFrame(0);
        }

        void Update()
        {
            // While the renderer is off screen the frame holds. Once it is visible again the
            // animation advances one step, not by all the missed time. Example: a Duration of 0.1
            // set at time 5.0 gives nextChange 5.1, so the first Update after 5.1 moves on.
            if (Time.time > this.nextChange && this.GetComponent<Renderer>().isVisible)
                this.ChangeToFrame((++this.currentFrame) % this.Frames.Length);
        }

        public override void SetHorizontalFlip(byte rotation)
        {
            // Stored before the base call, so any ProcessUV reached from there already reads the
            // new flip.
            this.rotation = rotation;
            base.SetHorizontalFlip(rotation);
        }

        protected override void ProcessUV(byte previous) { this.ChangeToFrame(this.currentFrame); }

        private void ChangeToFrame(int frame)
        {
            this.currentFrame = frame;
            Mesh mesh = this.FindComponent<MeshFilter>(true).mesh;
            Frame frameData = this.Frames[this.currentFrame];
            // An eight-vertex mesh is treated as two quads, and both quads get the same four UVs.
            if (mesh.vertices.Length == 8)
            {
                // Only zero counts as unflipped; any other rotation value mirrors the frame.
                if (this.rotation == 0)
                {
                    // UVs run top-left, top-right, bottom-left, bottom-right for each quad.
                    mesh.uv = new Vector2[]
                    {
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMin),
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMin),
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMin),
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMin),
                    };
                }
                else
                {
                    // xMin and xMax are swapped here, which mirrors the frame left to right.
                    mesh.uv = new Vector2[]
                    {
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMin),
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMin),
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMin),
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMin),
                    };
                }

            }
            else
            {
                if (this.rotation == 0)
                {
                    mesh.uv = new Vector2[]
                    {
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMin),
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMin),
                    };
                }
                else
                {
                    mesh.uv = new Vector2[]
                    {
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMax),
                        new Vector2(frameData.UVs.xMax, frameData.UVs.yMin),
                        new Vector2(frameData.UVs.xMin, frameData.UVs.yMin),
                    };
                }
            }

            // The next change is measured from this redraw, so a ProcessUV call restarts the
            // current frame's duration.
            this.nextChange = Time.time + frameData.Duration;
        }
    }
}
