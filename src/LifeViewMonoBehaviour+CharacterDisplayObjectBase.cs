/*
 * Shows an eight-direction character as sprite-sheet animation on a mesh, and places it in an
 * isometric scene as an IDisplayObject. Two Layer objects share the same MeshFilter and renderer.
 * The default layer plays looping animations, and the one-shot layer plays ONCE animations. Update
 * advances the one-shot layer while it plays and the default layer otherwise, so a one-shot
 * animation overrides the loop until it ends. SetRotation picks which direction's atlas is drawn,
 * SetPosition maps model coordinates into Unity space, and the scene supplies depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Common.Math;
using Life.Unity.Application;
using Life.Unity.Model;
using Life.Unity.Utility;

/// <summary>
/// This class is for internal use only.
/// </summary>
public partial class LifeViewMonoBehaviour
{
    public abstract class CharacterDisplayObjectBase : MonoBehaviour, IDisplayObject
    {
        /// <summary>
        /// Animations are looked up by name. Awake starts the last entry, so the list must not be
        /// empty.
        /// </summary>
        public List<AtlasFrameAnimationGroup> Animations = new List<AtlasFrameAnimationGroup>();

        /// <summary>
        /// About 55.6 ms per drawn frame, shared by both layers, so every animation advances at
        /// this one rate.
        /// </summary>
        private float frameDurationInSeconds = 55.55555556E-3f;

        public enum Direction
        {
            NORTH,
            NORTHEAST,
            EAST,
            SOUTHEAST,
            SOUTH,
            SOUTHWEST,
            WEST,
            NORTHWEST
        }

        protected bool isValid = true;
        /// <summary>
        /// Set only by SetRotation. Each animation group's Animations list is indexed by this
        /// enum's value, so it needs one entry per direction, in enum order.
        /// </summary>
        private Direction direction;

        /// <summary>
        /// Plays one AtlasFrameAnimationGroup. It draws the sprite for the current direction and
        /// frame into one of its two meshes and assigns that mesh to the shared MeshFilter.
        /// </summary>
        private class Layer
        {
            private float frameDurationInSeconds;
            private int animationCurrentFrame;
            /// <summary>
            /// The Time.time after which the next frame is due. It is zero after Stop, so the next
            /// Update advances at once.
            /// </summary>
            private float animationChangeTime;
            private Mesh mesh1;
            private Mesh mesh2;
            private MeshFilter meshFilter;
            private Renderer renderer;
            private State state;

            public AtlasFrameAnimationGroup Animation
            {
                get;
                private set;
            }

            public event Action<string> TriggeredAnimationEvent;

            private enum State
            {
                STOPPED,
                PAUSED,
                PLAYING
            }

            public Layer(GameObject gameobj, float frameDurationInSeconds)
            {
                this.frameDurationInSeconds = frameDurationInSeconds;
                this.meshFilter = gameobj.FindComponent<MeshFilter>(true);
                this.renderer = gameobj.FindComponent<MeshRenderer>(true);
                this.mesh1 = UnityMeshHelper.CreateSimpleMesh();
                this.mesh2 = UnityMeshHelper.CreateSimpleMesh();
            }

            /// <summary>
            /// Also false once the frame index runs past the current direction's sprite count,
            /// which can differ between directions.
            /// </summary>
            public bool IsPlaying(Direction direction)
            {
                return this.Animation != null
                    && this.state == State.PLAYING
                    && this.animationCurrentFrame < this.Animation.Animations[(int)direction].Atlas.spriteList.Count;
            }

            public void Resume(Direction direction)
            {
                this.state = State.PLAYING;
                // Redraws the held frame and restarts its timer.
                Update(this.animationCurrentFrame, direction);
            }

            public void Play(AtlasFrameAnimationGroup animation, Direction direction)
            {
                // Stop resets the frame to 0, so every Play starts from the first frame, and that
                // frame is drawn at once.
                this.Stop();

                this.state = State.PLAYING;
                this.Animation = animation;
                this.Update(this.animationCurrentFrame, direction);
            }

            public void Pause()
            {
                this.state = State.PAUSED;
            }

            public void Stop()
            {
                this.state = State.STOPPED;
                this.animationCurrentFrame = 0;
                this.animationChangeTime = 0;
            }

            public void Update(float detla, Direction direction)
            {
                // Frame steps are timed by Time.time, one step per due check, so after a stall
                // only one sprite advances.
                if (this.Animation != null && Time.time > this.animationChangeTime)
                {
                    var frame = this.animationCurrentFrame + 1;
                    if (this.Animation.WrapMode == AnimationWrapMode.ONCE)
                    {
                        // For a ONCE animation, the step past the last sprite stops the layer
                        // without redrawing, so the last sprite stays on the mesh. Example: with 6
                        // sprites, frame 5 leads to 6 >= 6, which calls Stop.
                        if (frame >= this.Animation.Animations[(int)direction].Atlas.spriteList.Count)
                        {
                            this.Stop();
                            return;
                        }
                    }

                    // Looping animations wrap around. Example: with 6 sprites, frame 5 advances to
                    // 6 % 6 = 0.
                    Update(frame % this.Animation.Animations[(int)direction].Atlas.spriteList.Count, direction);
                }
            }

            private void Update(int frame, Direction direction)
            {
                if (this.Animation == null) { return; }

                this.animationCurrentFrame = frame;
                // These four directions draw the sprite mirrored.
                var isFlipped = (direction == Direction.NORTH || direction == Direction.EAST || direction == Direction.NORTHEAST || direction == Direction.SOUTHEAST) ? true : false;

                var directionAnimation = this.Animation.Animations[(int)direction];
                var atlas = directionAnimation.Atlas;
                var frameData = atlas.spriteList[this.animationCurrentFrame];

                // mesh1 is passed only while the filter holds no mesh; otherwise mesh2 is reused.
                var newMesh = UnityMeshHelper.CreateMeshFromSpriteData(
                    atlas,
                    frameData,
                    isFlipped,
                    !this.meshFilter.sharedMesh ? this.mesh1 : this.mesh2
                    );

                var newMaterial = atlas.spriteMaterial;

                this.meshFilter.sharedMesh = newMesh;
                this.renderer.sharedMaterial = newMaterial;
                // Each draw schedules the next one a fixed frame duration later.
                this.animationChangeTime = Time.time + this.frameDurationInSeconds;

                if (this.TriggeredAnimationEvent != null)
                {
                    // Frames that carry a name raise TriggeredAnimationEvent with that name each
                    // time they are drawn.
                    var animationName = this.Animation.GetAnimationName(frame);
                    if (animationName != null)
                    {
                        this.TriggeredAnimationEvent(animationName);
                    }
                }
            }
        }

        private Layer defaultLayer;
        private Layer oneShotLayer;

        private void Awake()
        {
            // Both layers are built here. The null checks in PlayAnimation cover calls made before
            // Awake.
            this.defaultLayer = new Layer(this.gameObject, this.frameDurationInSeconds);
            this.oneShotLayer = new Layer(this.gameObject, this.frameDurationInSeconds);

            // This call is routed by wrap mode like any other PlayAnimation call, so a ONCE entry
            // here would start on the one-shot layer.
            PlayAnimation(this.Animations.Last().Name);
        }

        private void Update()
        {
            // When the one-shot layer stops, control falls back to the default layer. That layer
            // advances as soon as its own change time has passed, redrawing over the one-shot
            // layer's last sprite.
            if (this.oneShotLayer != null && this.oneShotLayer.IsPlaying(this.direction))
            {
                this.oneShotLayer.Update(Time.deltaTime, this.direction);
            }
            else if (this.defaultLayer != null)
            {
                defaultLayer.Update(Time.deltaTime, this.direction);
            }
        }

        public void AddAnimation(AtlasFrameAnimationGroup animationData)
        {
            this.Animations.Add(animationData);
        }

        public bool RemoveAnimation(AtlasFrameAnimationGroup animationData)
        {
            return this.Animations.Remove(animationData);
        }

        public void PlayAnimation(string name)
        {
            // string.Compare is case-sensitive and culture-aware. The first matching entry wins,
            // and an unknown name is ignored.
            var search = this.Animations.FirstOrDefault(x => 0 == string.Compare(x.Name, name));
            if (search != null)
            {
                // ONCE animations go to the one-shot layer, so the looping animation held by the
                // default layer is not replaced.
                if (search.WrapMode == AnimationWrapMode.ONCE)
                {
                    if (this.oneShotLayer == null)
                    {
                        this.oneShotLayer = new Layer(this.gameObject, this.frameDurationInSeconds);
                    }
                    this.oneShotLayer.Play(search, this.direction);
                }
                else
                {
                    if (this.defaultLayer == null)
                    {
                        this.defaultLayer = new Layer(this.gameObject, this.frameDurationInSeconds);
                    }
                    this.defaultLayer.Play(search, this.direction);
                }
            }
        }

        public float GetDurationInSeconds(string name)
        {
            var search = this.Animations.FirstOrDefault(x => 0 == string.Compare(x.Name, name));
            if (search != null)
            {
                // Multiplies the sprite count for the current direction by the frame time; for
                // example, 9 sprites give about 0.5 s. Returns 0 for an unknown name.
                return search.Animations[(int)this.direction].Atlas.spriteList.Count * this.frameDurationInSeconds;
            }

            return 0.0f;
        }

        public bool IsPlayingAnimation(string name)
        {
            // The one-shot layer is checked first. Each check also requires that layer to be in
            // the PLAYING state.
            if (this.oneShotLayer.IsPlaying(this.direction)
                && string.Equals(this.oneShotLayer.Animation.Name, name))
            {
                return true;
            }

            if (this.defaultLayer.IsPlaying(this.direction)
                && string.Equals(this.defaultLayer.Animation.Name, name))
            {
                return true;
            }

            return false;
        }

        #region IDisplayObject members
        public event Action<IDisplayObject> BecameDirtyEvent;

        public UnityEngine.Transform Transform
        {
            get { return this.transform; }
        }

        public void SetScene(IUnityScene iUnityScene)
        {
            // Any previous scene is detached from before the object joins the new one.
            if (this.Scene != null)
            {
                this.Scene.DetachDisplayObject(this);
            }
            if (iUnityScene != null)
            {
                this.Scene = iUnityScene;
                this.Scene.AppendDisplayObject(this);
                // Depth is set as soon as the object joins, before any SetPosition call.
                CallSortLayersOn_SortingEventHandler();
            }
        }

        void CallSortLayersOn_SortingEventHandler()
        {
            // Only z changes; x and y keep their current Unity position.
            var p = this.transform.position;
            p.z = this.Scene.CalculateDepth(this);
            this.transform.position = p;
        }


        public Vector3F Size
        {
            get
            {
                // Measured once from the first Renderer found and then cached, so later size
                // changes are not picked up. Bounds are doubled; for example, 1×2×0.5 gives 2×4×1.
                // With no Renderer the size is zero.
                if (this.frameSize.HasValue == false)
                {
                    var r = this.Transform.gameObject.FindComponentsRecursively<Renderer>(true).FirstOrDefault();
                    if (r != null)
                    {
                        this.frameSize = new Vector3F(r.bounds.size.x * 2, r.bounds.size.y * 2, r.bounds.size.z * 2);
                    }
                    else
                    {
                        this.frameSize = Vector3F.Zero;
                    }
                }

                return this.frameSize.Value;
            }
        }

        public Vector3F Center
        {
            get { return Common.Math.Vector3F.Zero; }
        }


        public void SetPosition(Common.Math.Vector3F position)
        {
            // The model-space position is kept as given; only the transform receives the converted
            // position.
            this.position = position;
            // Model coordinates pass through the isometric transform and then into Unity axes. z
            // comes from the scene depth, or is 0 without a scene.
            var iso = UnityConfig.IsometricTransform;
            var themapPos = iso.Transform(position);
            var unityPos = UnityConversionHelper.CommonToUnity(themapPos);
            var p = this.transform.position;
            p.x = unityPos.x;
            p.y = unityPos.y;
            p.z = this.UnityZ;

            this.transform.position = p;

            if (this.BecameDirtyEvent != null)
            {
                this.BecameDirtyEvent(this);
            }
        }

        public void SetRotation(float directionAngle)
        {
            // Radians are converted to whole degrees and rounded; e.g. 1.0 rad gives 57°, which is
            // NORTHEAST. A negative angle is wrapped into the 0–359 range.
            var a = (((int)System.Math.Floor(57.29578f * directionAngle + 0.5f) % 360) + 360) % 360;
            // Each sector is 45° wide, centred on a multiple of 45°. Example: π/2 rad gives 90,
            // which is above 67 and not above 112, so the direction is NORTH. Values above 337 and
            // values up to 22 both give EAST.
            if (a > 337)
            {
                this.direction = Direction.EAST;
            }
            else if (a > 292)
            {
                this.direction = Direction.SOUTHEAST;
            }
            else if (a > 247)
            {
                this.direction = Direction.SOUTH;
            }
            else if (a > 202)
            {
                this.direction = Direction.SOUTHWEST;
            }
            else if (a > 157)
            {
                this.direction = Direction.WEST;
            }
            else if (a > 112)
            {
                this.direction = Direction.NORTHWEST;
            }
            else if (a > 67)
            {
                this.direction = Direction.NORTH;
            }
            else if (a > 22)
            {
                this.direction = Direction.NORTHEAST;
            }
            else
            {
                this.direction = Direction.EAST;
            }


            // The new direction is only used from the next frame draw; the current mesh is not
            // redrawn here.
            if (this.BecameDirtyEvent != null)
            {
                this.BecameDirtyEvent(this);
            }
        }

        public void Destroy()
        {
            // Cleared before the detach and destroy, so IsValid already reads false while the
            // scene removes the object.
            this.isValid = false;

            if (this.Scene != null)
            {
                this.Scene.DetachDisplayObject(this);
            }
            // GameObject.Destroy takes effect at the end of the current frame, so this component's
            // code can still run until then.
            GameObject.Destroy(this.gameObject);
        }

        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
        }

        private Common.Math.Vector3F position;
        public Common.Math.Vector3F Position
        {
            get { return this.position; }
        }
        private float UnityZ
        {
            get
            {
                if (this.Scene != null)
                {
                    return this.Scene.CalculateDepth(this);
                }
                return 0.0f;
            }
        }

        public float Rotation
        {
            get;
            private set;
        }

        private Common.Math.Vector3F? frameSize;
        #endregion

        #region IDisplayObject scene

        public IUnityScene Scene
        {
            get;
            private set;
        }

        #endregion
    }
}
