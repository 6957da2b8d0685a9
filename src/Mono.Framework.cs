/*
 * Unity display components that place tile objects in an isometric scene and animate them.
 * TileObjectDisplayObjectBase turns a logical cell position into a Unity position through the
 * isometric transform and takes its depth from the owning scene. It also mirrors itself by
 * rotation and raises BecameDirtyEvent after each position or rotation change. The stackable
 * component reads its parent display object to clone middle segments for the item's height, and
 * shows construction pieces only while the item is Constructing. The sprite base replays tweens
 * and animations when added. The reward base spawns pooled jump, fade and hit objects for each
 * reward, flies them toward the viewport's bottom-right corner and triggers any left over on a
 * timer.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;
using System.Reflection;
using Common.Linq;
using Common.Math;
using Life.Model;
using Life.Unity.Application;
using Life.Unity.Common.Collision;
using Life.Unity.Model;
using Life.Unity.Model.Graphic;
using Life.Unity.View;
using Life.Unity.Utility;
using RewardStruct = Life.Model.RewardDefinition.RewardStruct;

public partial class LifeViewMonoBehaviour
{
    #region TileObjectDisplayObjectBase

    public abstract class TileObjectDisplayObjectBase : MonoBehaviour, IDisplayObject
    {
        public IEnumerable<Transform> FindChildrenWithTag(string tag)
        {
            // Matches a child transform when its name starts with the file-name part of some
            // sprite's SpritePath and that sprite's TagList holds the tag exactly (string.Equals
            // is ordinal and case-sensitive). For example, SpritePath "Sprites/Tower.png" gives
            // "Tower.png", which matches a child named "Tower.png (1)". Sprites whose TagList is
            // null never match.
            return this.FindComponentsInChilds<Transform>(true).Where(transform => GraphicLibrary.Sprites.Any(sprite => sprite.TagList != null && transform.name.StartsWith(Path.GetFileName(sprite.SpritePath)) && sprite.TagList.Any(lifeTag => string.Equals(lifeTag, tag))));
        }

        #region INF.I.IUnityScene

        /// <summary>
        /// Raised after SetPosition and SetRotation so listeners can react to the changed
        /// placement.
        /// </summary>
        public event Action<IDisplayObject> BecameDirtyEvent;

        public TileObjectItem Item { get; set; }

        public TileObjectLevelAsset GraphicLibrary { get; set; }

        /// <summary>
        /// Captured once when the component is created, so every SetPosition uses that same
        /// transform.
        /// </summary>
        private IsometricTransformation transformation = UnityConfig.IsometricTransform;

        public Vector3F Position { get; private set; }

        public float Rotation { get; private set; }

        private Vector3F? size;

        public Vector3F Size
        {
            get
            {
                // Computed on the first read and then cached; nothing in this class clears it, so
                // later changes to children or colliders do not change Size.
                if (!size.HasValue)
                {
                    // With no Renderer anywhere below, Size is zero.
                    Renderer sprite = gameObject.FindComponentRecursively<Renderer>(true);
                    if (null != sprite)
                    {
                        var collider = GetComponentsInChildren<IUnityCollider>(true);
                        if (0 < collider.Length)
                        {
                            // The union of all child collider bounds is used when colliders exist;
                            // otherwise the renderer's own bounds are used.
                            Bounds bounds = collider.First().bounds;
                            foreach (IUnityCollider c in collider)
                                bounds.Encapsulate(c.bounds);
                            // Height runs from the renderer's pivot to the top of the bounds. For
                            // example, bounds min.y 1.0, size.y 2.0 and pivot y 0.5 give 2.0 +
                            // (1.0 - 0.5) = 2.5, which equals top 3.0 minus pivot 0.5.
                            size = new Vector3F(bounds.size.x, bounds.size.y + (bounds.min.y - sprite.transform.position.y), bounds.size.z);
                        }
                        else
                        {
                            size = new Vector3F(sprite.bounds.size.x, sprite.bounds.size.y + (sprite.bounds.min.y - sprite.transform.position.y), sprite.bounds.size.z);
                        }
                    }
                    else
                        size = Vector3F.Zero;
                }

                return size.Value;
            }
        }

        protected bool isValid = true;

        private Vector3F? blocks;

        public Vector3F Blocks
        {
            get
            {
                // Cached on first read; if Item is still null then, Blocks stays zero even after
                // Item is set.
                if (!blocks.HasValue)
                {
                    if (null != Item)
                        blocks = new Vector3F(Item.F().BS, Item.F().BT, Item.F().Bs);
                    else
                        blocks = Vector3F.Zero;
                }

                return blocks.Value;
            }
        }

        public IUnityScene Scene { get; private set; }

        public Vector3F Center { get { return Vector3F.Zero; } }

        public Transform Transform { get { return transform; } }

        #endregion

        #region INF

        /// <summary>
        /// Only x and y come from the isometric projection. z is replaced by the scene's depth for
        /// this object, or 0 when no scene is attached.
        /// </summary>
        public virtual void SetPosition(Vector3F cellBottom)
        {
            Position = cellBottom;
            Vector3 unityPosition = UnityConversionHelper.CommonToUnity(transformation.Transform(cellBottom));
            Vector3 currentPosition = transform.position;
            currentPosition.x = unityPosition.x;
            currentPosition.y = unityPosition.y;
            currentPosition.z = GetSceneZOffsetOrZero();
            transform.position = currentPosition;

            if (null != BecameDirtyEvent)
                BecameDirtyEvent(this);
        }

        /// <summary>
        /// Current mirror state; 0 matches the unrotated transform a new object starts with.
        /// </summary>
        private byte mirror = 0;

        public virtual void SetRotation(float rotation)
        {
            Rotation = rotation;

            byte test = GetMirrorByRotation(rotation);
            // Work is done only when the mirror state flips, so repeated calls with similar angles
            // leave the transforms alone.
            if (test != mirror)
            {
                mirror = test;
                // Mirroring is a 180° turn around y. The loop below then negates every
                // descendant's local z, so flipping twice restores the original layout. The
                // object's own transform is skipped because the search can return it.
                transform.localRotation = Quaternion.Euler(0, test == 0 ? 0 : 180, 0);

                foreach (Transform component in this.FindComponentsRecursively<Transform>(true))
                    if (transform == component)
                        continue;
                    else
                        component.localPosition = new Vector3(component.localPosition.x, component.localPosition.y, component.localPosition.z * -1);
            }

            // Nested display objects get the same rotation so that they mirror along with this
            // one.
            foreach (var displayObject in this.FindComponentsInChilds<TileObjectDisplayObjectBase>(true))
                displayObject.SetRotation(rotation);

            if (null != BecameDirtyEvent)
                BecameDirtyEvent(this);
        }

        /// <summary>
        /// The object is detached from its old scene before being attached to the new one. Passing
        /// null only detaches, and Scene keeps its previous value.
        /// </summary>
        public virtual void SetScene(IUnityScene scene)
        {
            if (null != Scene)
                Scene.DetachDisplayObject(this);

            if (null != scene)
            {
                Scene = scene;

                Scene.AppendDisplayObject(this);
                // Depth is set after AppendDisplayObject, because UpdateTransform dereferences
                // Scene, which is non-null only at this point.
                UpdateTransform();
            }
        }

        public static byte GetMirrorByRotation(float rotation)
        {
            // The rotation is scaled by 57.29578 and rounded to the nearest integer. For example,
            // 0.7853982 gives 45.0, so r is 45.
            int r = (int)Math.Floor(57.29578f * rotation + 0.5f);

            // Returns 1 only for r in 23–67 or 223–337, and 0 otherwise (negative r included). For
            // example, r 45 gives 1, while r 0 and r 90 give 0.
            return (byte)((r <= 22 || r >= 68) && (r <= 222 || r >= 338) ? 0 : 1);
        }

        public static float GetRotationByMirror(byte mirror)
        {
            // The inverse of GetMirrorByRotation: 1 maps to 0.7853982, which maps back to r 45 and
            // so to mirror 1.
            return mirror != 0 ? 0.7853982f : 0;
        }

        public virtual void Destroy()
        {
            // Cleared before anything else so IsValid is already false while Unity's deferred
            // Destroy has not yet removed the GameObject.
            isValid = false;

            if (null != Scene)
                Scene.DetachDisplayObject(this);

            GameObject.Destroy(gameObject);
        }

        public bool IsValid
        {
            get { return isValid; }
        }

        #endregion

        #region ZOffset

        private float GetSceneZOffsetOrZero()
        {
            if (null != Scene)
                return Scene.CalculateDepth(this);

            return 0;
        }

        /// <summary>
        /// Requires a non-null Scene; only SetScene calls it, right after assigning one.
        /// </summary>
        private void UpdateTransform()
        {
            Vector3 pos = transform.position;
            pos.z = Scene.CalculateDepth(this);
            transform.position = pos;
        }

        #endregion
    }

    #endregion

    #region TileObjectDisplayObjectStackableBase

    public abstract partial class TileObjectDisplayObjectStackableBase : MonoBehaviour
    {

        private TileObjectDisplayObjectBase parentDisplayObject;

        private Transform segmentMiddle;

        private Transform segmentTop;

        private Transform constructBottom;

        private Transform constructMiddle;

        private Transform[] constructTop;

        /// <summary>
        /// Vertical step between stacked clones: each extra block sits 0.6 above the previous one.
        /// </summary>
        private readonly Vector3 size = new Vector3(0, 0.6f, 0);

        private List<Transform> listSegmentsMiddle = new List<Transform>();

        private List<Transform> listConstructsMiddle = new List<Transform>();

        private TileObjectViewState lastViewState;

        /// <summary>
        /// The parent transform must hold a TileObjectDisplayObjectBase. SegmentMiddle and
        /// SegmentTop must exist because First throws when nothing matches, while the construct
        /// pieces are optional.
        /// </summary>
        private void Start()
        {
            parentDisplayObject =
                transform.parent.FindComponent<TileObjectDisplayObjectBase>(true);
            segmentMiddle = parentDisplayObject.FindChildrenWithTag("SegmentMiddle").First();
            segmentTop = parentDisplayObject.FindChildrenWithTag("SegmentTop").First();
            constructBottom = parentDisplayObject.FindChildrenWithTag("ConstructBottom").FirstOrDefault();
            constructMiddle = parentDisplayObject.FindChildrenWithTag("ConstructMiddle").FirstOrDefault();
            constructTop = parentDisplayObject.FindChildrenWithTag("ConstructTop").ToArray();

            UpdateTowerTransforms();
            // Construction pieces start hidden; Update shows them once the item reaches
            // Constructing.
            SetConstructActiveState(false);
        }

        private void Update()
        {
            // Polls the item state each frame. lastViewState starts at the enum's default, so a
            // different initial state triggers OnViewChanged on the first frame.
            if (lastViewState != parentDisplayObject.Item.State)
                OnViewChanged(lastViewState);
        }

        private void OnViewChanged(TileObjectViewState from)
        {
            // Hidden first, so leaving Constructing for any other state hides the pieces again.
            SetConstructActiveState(false);

            TileObjectViewState to = parentDisplayObject.Item.State;

            if (to == TileObjectViewState.Constructing)
                SetConstructActiveState(true);

            lastViewState = parentDisplayObject.Item.State;
        }

        private void UpdateTowerTransforms()
        {
            // The cast value feeds int arithmetic, so a value of 0 or 1 gives a negative or zero
            // loop bound and no clones.
            ushort blockHeight = (ushort)parentDisplayObject.Item.F().Bs;

            Vector3 offset = Vector3.zero;

            // With Bs 3, two middle clones go to 0.6 and 1.2 above the template, and the top
            // segment then moves up by 1.2.
            for (int i = 0; i < blockHeight - 1; i++)
            {
                offset += size;
                GameObject go = UnityUIHelper.CreateChild(parentDisplayObject.gameObject, segmentMiddle.gameObject, true);

                go.transform.localPosition = segmentMiddle.transform.localPosition + offset;
                listSegmentsMiddle.Add(go.transform);
            }

            Transform topSegment = segmentTop.transform;
            topSegment.localPosition = topSegment.transform.localPosition + offset;

            // The offset is recomputed for the construct stack. If there is no ConstructMiddle, it
            // stays zero and the ConstructTop pieces do not move.
            offset = Vector3.zero;
            if (null != constructMiddle)
                for (int i = 0; i < blockHeight - 1; i++)
                {
                    offset += size;
                    GameObject go = UnityUIHelper.CreateChild(parentDisplayObject.gameObject, constructMiddle.gameObject, true);

                    go.transform.localPosition = constructMiddle.transform.localPosition + offset;
                    listConstructsMiddle.Add(go.transform);
                }

            foreach (Transform go in constructTop)
            {
                Transform top = go.transform;
                top.localPosition = top.localPosition + offset;
            }
        }
    }
    #endregion

    #region SpritesDisplayObjectDefaultBase

    public abstract class SpritesDisplayObjectDefaultBase : TileObjectDisplayObjectBase, ISpriteBehaviour, IIngameIcon
    {

        #region ISpriteBehaviour

        /// <summary>
        /// Restarts every tween and legacy Animation under this object from its beginning each time
        /// it is added.
        /// </summary>
        public void OnAdded()
        {
            foreach (UITweener tween in this.FindComponentsRecursively<UITweener>(true))
            {
                tween.ResetToBeginning();
                tween.Play(true);
            }

            foreach (Animation animation in this.FindComponentsRecursively<Animation>(true))
            {
                animation.Rewind();
                animation.Play();
            }
        }

        public void OnRemoved(){}

        [Obfuscation(Exclude = true)]
        public void OnSelected(Transform selectedObject){}

        /// <summary>
        /// Stops the animations and rewinds the tweens without playing them, leaving the object at
        /// its start pose.
        /// </summary>
        public void Reset()
        {
            foreach (Animation animation in this.FindComponentsRecursively<Animation>(true))
            {
                animation.Stop();
            }

            foreach (UITweener tween in this.FindComponentsRecursively<UITweener>(true))
            {
                tween.ResetToBeginning();
            }
        }
        #endregion
    }
    #endregion

    #region RewardSpritesDisplayObjectBase

    public abstract partial class RewardSpritesDisplayObjectBase : TileObjectDisplayObjectBase, ISpriteBehaviour, IUnityCustomDataProcessor, IIngameIcon
    {

        #region ISpriteBehaviour

        public void OnAdded()
        {
            // Rewards with definition ids 12, 14 and 17 are excluded here and handled in the
            // second pass below.
            IEnumerable<RewardStruct> filteredRewards = rewards.Where(_ => !(_.Definition.Id == 12 || _.Definition.Id == 14 || _.Definition.Id == 17));

            // Rebuilds the sprite-to-reward map for this run; the coroutine later drains it.
            activeTrajectoryObjects.Clear();
            int index = 0;
            int count = filteredRewards.Count();
            foreach (RewardStruct reward in filteredRewards)
            {
                TrajectoryBehaviourBase sprite = GetTrajectoryObject();
                activeTrajectoryObjects.Add(sprite, reward);

                // The collider is enabled so that clicks reach OnSelected; OnSpriteSelected
                // disables it again once the sprite is sent.
                sprite.GetCollider().enabled = true;

                foreach (UITweener tween in sprite.FindComponentsRecursively<UITweener>(true))
                {
                    tween.ResetToBeginning();
                    tween.Play(true);
                }

                // move others to the side with an offset
                {
                    // Only the trajectory targets are set; the sprite is activated and launched by
                    // the coroutine after Delay. With Center zero and Offset (1,0,0), indexes 0, 1
                    // and 2 give x = -0.5, 0.5 and 1.5.
                    Vector3 position = Center - Offset * 0.5f + Offset * index;
                    sprite.TargetPositionMin = position;
                    sprite.TargetPositionMax = position;;

                    var bases = sprite.gameObject.FindComponentsRecursively<WidgetSpriteBase>(true);
                    foreach (WidgetSpriteBase @base in bases)
                    {
                        @base.Open(new[] { reward.Definition.Name });
                    }
                    ++index;
                }
            }

            filteredRewards = rewards.Where(_ => _.Definition.Id == 12 || _.Definition.Id == 14 || _.Definition.Id == 17);

            index = 0;
            count = filteredRewards.Count();
            foreach (RewardStruct reward in filteredRewards)
            {
                // Centres the group around the origin. For example, count 3 gives -1, 0 and +1
                // times Offset.
                Vector3 position = Offset * -0.5f * (count - 1) + Offset * index;

                TrajectoryBehaviourBase sprite = GetTrajectoryObject();
                activeTrajectoryObjects.Add(sprite, reward);

                sprite.GetCollider().enabled = true;

                foreach (UITweener tween in sprite.FindComponentsRecursively<UITweener>(true))
                {
                    tween.ResetToBeginning();
                    tween.Play(true);
                }

                sprite.transform.localPosition = position;

                var bases = sprite.gameObject.FindComponentsRecursively<WidgetSpriteBase>(true);
                foreach (WidgetSpriteBase @base in bases)
                {
                    @base.Open(new[] { reward.Definition.Name });
                }
                sprite.gameObject.SetActive(true);
                // This group is activated and sent toward the corner straight away rather than
                // waiting for the coroutine.
                OnSpriteSelected(sprite);
                ++index;
            }

            StartCoroutine(TriggerSpriteHitsAutomatically());
        }

        public void OnRemoved()
        {
        }

        [Obfuscation(Exclude = true)]
        public void OnSelected(Transform selectedObject)
        {
            // Transforms that belong to no active sprite are ignored.
            TrajectoryBehaviourBase sprite = activeTrajectoryObjects.Keys.FirstOrDefault(_ => _.transform == selectedObject);
            if (null != sprite)
            {
                OnSpriteSelected(sprite);
                OnSpriteHit(sprite);
            }
        }

        public void A(ViewCustomDataSet viewCustomData)
        {
            // Both keys are required, and a missing one throws. The values are read with as, so a
            // value of the wrong type becomes null instead of throwing.
            if (!viewCustomData.Contains(Key.AssociatedRewards))
                throw new Exception(GetType().Name + Strings.CustomType);

            if (!viewCustomData.Contains(Key.AssociatedFacade))
                throw new Exception(GetType().Name + Strings.CustomType);

            rewards = viewCustomData[Key.AssociatedRewards] as IEnumerable<RewardStruct>;
            facade = viewCustomData[Key.AssociatedFacade] as UnityViewProxy;
        }
        #endregion

        private IEnumerator TriggerSpriteHitsAutomatically()
        {
            // All sprites in the map, including ones already sent, are activated and launched
            // after Delay.
            yield return new WaitForSeconds(Delay);

            foreach (TrajectoryBehaviourBase sprite in activeTrajectoryObjects.Keys)
            {
                sprite.gameObject.SetActive(true);
                sprite.StartTrajectory();
            }

            yield return new WaitForSeconds(TriggerAutomaticDelay);

            // After TriggerAutomaticDelay, the first remaining sprite is sent every 0.2 s,
            // returned to the pool and removed, until the map is empty. Sprites already triggered
            // are skipped by OnSpriteSelected.
            while (0 < activeTrajectoryObjects.Count)
            {
                TrajectoryBehaviourBase sprite = activeTrajectoryObjects.Keys.First();

                this.OnSpriteSelected(sprite);
                this.DeactivateCachedJumpObject(sprite);
                this.activeTrajectoryObjects.Remove(sprite);

                yield return new WaitForSeconds(0.2f);
            }
        }

        private void OnSpriteSelected(TrajectoryBehaviourBase behaviour)
        {
            // Each behaviour is sent at most once, tracked in triggeredTrajectorySprites.
            if (triggeredTrajectorySprites.Contains(behaviour))
                return;

            triggeredTrajectorySprites.Add(behaviour);

            behaviour.GetCollider().enabled = false;

            RewardStruct reward = activeTrajectoryObjects[behaviour];
            GameObject fade = GetFadeObject();
            activeFadeObjects.Add(fade);

            // The fade shows the reward text at the sprite's current local position.
            fade.transform.localPosition = behaviour.transform.localPosition;
            fade.SetActive(true);

            foreach (UITweener tween in fade.FindComponentsRecursively<UITweener>(true))
            {
                tween.ResetToBeginning();
                tween.Play(true);
            }

            SetFadeText(fade, reward);
            // Disabling TweenScale keeps it from overriding the scale during the flight.
            behaviour.FindComponent<TweenScale>(false).enabled = false;

            // Viewport (1,0) is the bottom-right corner of the main camera, taken at the near clip
            // plane.
            Vector3 target = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, Camera.main.nearClipPlane));

            // hack thats using local space transform on unit vectors...
            // ok its a b(r)std solution but it works :)
            Vector3 scale = behaviour.transform.localScale;
            // Scale is reset to one so InverseTransformPoint is not affected by the sprite's own
            // scale, then restored after the targets are computed.
            behaviour.transform.localScale = Vector3.one;

            behaviour.Duration = 0.75f;
            behaviour.AmplitudeMin = 1.5f;
            behaviour.AmplitudeMax = 1.5f;
            behaviour.TargetPositionMin = behaviour.transform.InverseTransformPoint(target);
            behaviour.TargetPositionMax = behaviour.transform.InverseTransformPoint(target);

            behaviour.transform.localScale = scale;

            behaviour.StartTrajectory();
        }

        /// <summary>
        /// Plays a pooled particle burst where the clicked sprite was.
        /// </summary>
        private void OnSpriteHit(TrajectoryBehaviourBase behaviour)
        {
            ParticleSystem hit = GetHitObject();
            activeHitObjects.Add(hit);

            hit.transform.localPosition = behaviour.transform.localPosition;
            hit.gameObject.SetActive(true);
            hit.Play();
        }
        /// <summary>
        /// For example, amount 5 and a localised name "Gem" give "5 GEM" after ToUpper.
        /// </summary>
        private const string RewardDisplayFormat = "{0} {1}";

        private void SetFadeText(GameObject fade, RewardStruct reward)
        {
            string text = string.Format(RewardDisplayFormat, reward.TotalAmount, facade.I18n.GetValue(reward.Definition.Name, reward.TotalAmount)).ToUpper();

            UILabel label = fade.FindComponentRecursively<UILabel>(true);
            if (null != label)
            {
                label.text = text;
                
                // Rewards with a colour entry use it; all others fall back to TextColorDefault.
                if (textColorByDefinitionId.ContainsKey(reward.Definition.Id))
                {
                    label.color = textColorByDefinitionId[reward.Definition.Id];
                }
                else
                {
                    label.color = TextColorDefault;
                }
            }
        }

        /// <summary>
        /// Reuses the first pooled sprite if one is available. Otherwise it clones JumpSpritePrefab
        /// under the prefab's own parent.
        /// </summary>
        private TrajectoryBehaviourBase GetTrajectoryObject()
        {
            if (0 < cachedTrajectoryObjects.Count)
            {
                TrajectoryBehaviourBase behaviour = cachedTrajectoryObjects[0];
                cachedTrajectoryObjects.RemoveAt(0);

                return behaviour;
            }

            GameObject jumpSpritePrefab = JumpSpritePrefab.gameObject;
            GameObject jumpSpriteObject = UnityUIHelper.CreateChild(jumpSpritePrefab.transform.parent.gameObject, jumpSpritePrefab, true);
            return jumpSpriteObject.FindComponent<TrajectoryBehaviourBase>(true);
        }

        private void DeactivateCachedJumpObject(TrajectoryBehaviourBase behaviour)
        {
            cachedTrajectoryObjects.Add(behaviour);
        }

        private GameObject GetFadeObject()
        {
            if (0 < cachedFadeObjects.Count)
            {
                GameObject fade = cachedFadeObjects[0];
                cachedFadeObjects.RemoveAt(0);

                return fade;
            }

            GameObject jumpSpritePrefab = JumpSpritePrefab.gameObject;
            GameObject fadeSpritePrefab = FadeSpritePrefab.gameObject;
            // New fades are parented under the jump prefab's parent, so fades and jump sprites
            // share local space and localPosition copies line up.
            GameObject fadeObject = UnityUIHelper.CreateChild(jumpSpritePrefab.transform.parent.gameObject,
                fadeSpritePrefab, true);

            return fadeObject;
        }

        private void DeactivateCachedFadeObject(GameObject fade)
        {
            cachedFadeObjects.Add(fade);
        }

        private ParticleSystem GetHitObject()
        {
            if (0 < cachedHitObjects.Count)
            {
                ParticleSystem hit = cachedHitObjects[0];
                cachedHitObjects.RemoveAt(0);

                return hit;
            }

            // New hit effects are instantiated and then reparented to HitPrefab's parent so that
            // the localPosition set in OnSpriteHit uses the same space.
            ParticleSystem ps = Instantiate<GameObject>(HitPrefab.gameObject).FindComponent<ParticleSystem>(true);
            ps.transform.parent = HitPrefab.transform.parent;
            return ps;
        }

        private void DeactivateCachedHitObject(ParticleSystem hit)
        {
            // Deactivated before pooling so an idle particle system stays hidden until
            // GetHitObject reuses it.
            hit.gameObject.SetActive(false);
            cachedHitObjects.Add(hit);
        }
    }
    #endregion
}
