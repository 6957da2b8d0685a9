/*
 * Moves a bird between perching spots that are handed out through a Bridge. The Bridge holds a
 * widget and delegate events: the owner registers spot-choosing functions and raises spot-change
 * notifications, and the bird subscribes to these in Init. Every request passes the bird's current
 * target. Once a target is set, the bird plays its fly clip and travels at MoveSpeed until it is
 * within 0.001 of the spot. It then restores its captured child pose, plays idle, waits a random
 * time and asks for another spot. Whenever no spot is returned, the bird's GameObject is
 * deactivated, which halts Update until a later event supplies a spot.
 */
using UnityEngine;
using System.Collections.Generic;

using Life.Model;
using Life.Unity.Model;
using Common.Math;

public partial class ApplicationViewMonoBehaviour
{
  public abstract class SpriteBirdBehaviourBase : MonoBehaviour
  {
    public AnimationClip AnimationIdle;
    public AnimationClip AnimationFly;

    private IDisplayObject displayObject;
    private Bridge bridge;
    private Transform targetSpot;

    public float MoveSpeed = 1f;
    public float RemainDurationMin = 5f;
    public float RemainDurationMax = 15f;

    /// <summary>
    /// A negative value means the bird is flying or has no wait running. A positive value is the
    /// seconds left before it leaves its current perch.
    /// </summary>
    private float targetRemainTimer = -1f;

    /// <summary>
    /// Local transforms of every descendant, captured in Init. ApplyPose writes them back so that
    /// each clip starts from the same rest pose.
    /// </summary>
    private Dictionary<Transform, Vector3> positionByTransform = new Dictionary<Transform, Vector3>();
    private Dictionary<Transform, Quaternion> rotationByTransform = new Dictionary<Transform, Quaternion>();
    private Dictionary<Transform, Vector3> scaleByTransform = new Dictionary<Transform, Vector3>();

    /// <summary>
    /// Looks up the IDisplayObject on first use and caches it.
    /// </summary>
    private IDisplayObject DisplayObject
    {
      get
      {
        if (displayObject == null)
        {
          displayObject = GetComponent(typeof(IDisplayObject)) as IDisplayObject;
        }
        return displayObject;
      }
    }

    /// <summary>
    /// Call Init only once per instance: Dictionary.Add throws on the second pass over the same
    /// children, and the events would be subscribed twice.
    /// </summary>
    public void Init(Bridge bridge)
    {
      this.bridge = bridge;
      bridge.SpotsRemovedEvent += HandleSpotsRemoved;
      bridge.SpotsAddedEvent += HandleSpotsAdded;
      bridge.PriorityListChangedEvent += HandlePriorityListChanged;

      foreach (Transform child in GetComponentsInChildren<Transform>(true))
      {
        if (child == transform)
        {
          continue;
        }
        positionByTransform.Add(child, child.localPosition);
        rotationByTransform.Add(child, child.localRotation);
        scaleByTransform.Add(child, child.localScale);
      }

      // The home spot is preferred and any available spot is the fallback. When a start spot
      // exists, the bird is placed on it and at once sent toward another spot, so it begins by
      // flying away from home.
      Transform startSpot = bridge.RequestHomeSpot(targetSpot);
      if (null == startSpot)
      {
        startSpot = bridge.RequestAvailableSpot(targetSpot);
      }
      if (null != startSpot)
      {
        DisplayObject.A(GetSpotPosition(startSpot));
        SetTargetSpot(bridge.RequestAvailableSpot(startSpot));
      }
      else
      {
        SetTargetSpot(bridge.RequestAvailableSpot(targetSpot));
      }
    }

    public void LinkLogic(Bridge bridge) { Init(bridge); }

    /// <summary>
    /// Reacts only when the bird's own target is among the removed spots. Other removals leave it
    /// alone.
    /// </summary>
    private void HandleSpotsRemoved(TileObjectItem item, List<Transform> spots)
    {
      if (null != targetSpot && spots.Contains(targetSpot))
      {
        SetTargetSpot(bridge.RequestAvailableSpot(targetSpot));
      }
    }

    private void HandleSpotsAdded()
    {
      // Only a bird without a target, and so deactivated, asks for one of the newly added spots.
      if (null == targetSpot)
      {
        SetTargetSpot(bridge.RequestAvailableSpot(targetSpot));
      }
    }

    private void HandlePriorityListChanged()
    {
      // A null answer keeps the current target. Only a returned spot redirects the bird.
      Transform prioritySpot = bridge.RequestPrioritySpot(targetSpot);
      if (null != prioritySpot)
      {
        SetTargetSpot(prioritySpot);
      }
    }

    private void SetTargetSpot(Transform spot)
    {
      targetSpot = spot;
      if (null != targetSpot)
      {
        // Any new target resets the pose, plays the fly clip and sets the timer to -1, so movement
        // starts on the next update.
        ApplyPose(false);
        gameObject.SetActive(true);
      }
      else
      {
        gameObject.SetActive(false);
      }
    }

    private void Update()
    {
      if (DisplayObject == null)
      {
        return;
      }

      // This is true on exactly one frame, when the wait crosses from positive to zero or below.
      // For example, a timer of 0.01 with deltaTime 0.016 triggers it. SetTargetSpot then sets the
      // timer to -1, and the subtraction below keeps it negative, so the flight starts on this
      // same frame.
      if (0f < targetRemainTimer && 0f >= targetRemainTimer - Time.deltaTime)
      {
        SetTargetSpot(bridge.RequestAvailableSpot(targetSpot));
      }
      targetRemainTimer -= Time.deltaTime;

      if (targetRemainTimer < 0f && null != targetSpot)
      {
        Vector3F targetPosition = GetSpotPosition(targetSpot);
        Vector3F delta = targetPosition - DisplayObject.A();
        float distance = delta.Magnitude;
        bool arrived = 0.001f > distance;
        if (!arrived)
        {
          Vector3F direction = delta.Normalized;
          // The step is capped at the remaining distance, so the bird lands exactly on the spot
          // instead of overshooting.
          Vector3F position = direction * Mathf.Min(distance, MoveSpeed * Time.deltaTime) + DisplayObject.A();
          DisplayObject.A(position);
          // Mirrors the sprite by the sign of X plus Z in the flight direction. A negative sum
          // keeps the normal scale and any other sum flips X.
          if (direction.X + direction.Z < 0f)
          {
            transform.localScale = new Vector3(1f, 1f, 1f);
          }
          else
          {
            transform.localScale = new Vector3(-1f, 1f, 1f);
          }
        }
        else
        {
          // On arrival the timer becomes positive, which keeps this movement branch off until the
          // wait ends.
          ApplyPose(true);
        }
      }
    }

    private void ApplyPose(bool idle)
    {
      foreach (KeyValuePair<Transform, Vector3> entry in positionByTransform)
      {
        entry.Key.localPosition = entry.Value;
      }
      foreach (KeyValuePair<Transform, Quaternion> entry in rotationByTransform)
      {
        entry.Key.localRotation = entry.Value;
      }
      foreach (KeyValuePair<Transform, Vector3> entry in scaleByTransform)
      {
        entry.Key.localScale = entry.Value;
      }

      if (idle)
      {
        targetRemainTimer = UnityEngine.Random.Range(RemainDurationMin, RemainDurationMax);
        GetComponent<Animation>().Play(AnimationIdle.name);
      }
      else
      {
        targetRemainTimer = -1f;
        GetComponent<Animation>().Play(AnimationFly.name);
      }
    }

    private Vector3F GetSpotPosition(Transform spot)
    {
      // The spot's parent must carry an IDisplayObject. A negative local X offsets along world X
      // and any other value offsets along Z, in both cases halved, and local Y adds height. For
      // example, a parent at (10, 0, 10) with a spot at (-2, 1) gives (9, 1, 10), and a spot at
      // (3, 0.5) gives (10, 0.5, 11.5).
      Vector3F parentPosition = (spot.parent.GetComponent(typeof(IDisplayObject)) as IDisplayObject).A();
      Vector3F position = parentPosition;
      Vector3 localPosition = spot.localPosition;
      if (localPosition.x < 0f)
      {
        position.X = position.X + spot.localPosition.x * 0.5f;
      }
      else
      {
        position.Z = position.Z + spot.localPosition.x * 0.5f;
      }
      position.Y = position.Y + spot.localPosition.y;
      return position;
    }

    /// <summary>
    /// Connects birds to whatever manages spots. Request methods return null when no function is
    /// registered. When several functions are registered, a multicast Func returns the result of
    /// the last one.
    /// </summary>
    public class Bridge
    {
      public event System.Action SpotsAddedEvent;
      public event System.Action<TileObjectItem, List<Transform>> SpotsRemovedEvent;
      public event System.Action PriorityListChangedEvent;
      public event System.Func<WidgetItem, Transform, Transform> RequestHomeSpotEvent;
      public event System.Func<WidgetItem, Transform, Transform> RequestAvailableSpotEvent;
      public event System.Func<WidgetItem, Transform, Transform> RequestPrioritySpotEvent;

      public WidgetItem Widget { get; private set; }

      public Bridge(WidgetItem widget)
      {
        Widget = widget;
      }

      /// <summary>
      /// These pairs add or remove spot-choosing functions on the request events. The Update
      /// methods below forward to the matching Notify method.
      /// </summary>
      public void SetFuncGetParentSpotOutOfEdit(System.Func<WidgetItem, Transform, Transform> f) { RequestHomeSpotEvent += f; }
      public void RemoveFuncGetParentSpotOutOfEdit(System.Func<WidgetItem, Transform, Transform> f) { RequestHomeSpotEvent -= f; }
      public void SetFuncTakeSpotInEdit(System.Func<WidgetItem, Transform, Transform> f) { RequestAvailableSpotEvent += f; }
      public void RemoveFuncTakeSpotInEdit(System.Func<WidgetItem, Transform, Transform> f) { RequestAvailableSpotEvent -= f; }
      public void SetFuncResetSpotInEdit(System.Func<WidgetItem, Transform, Transform> f) { RequestPrioritySpotEvent += f; }
      public void RemoveFuncResetSpotInEdit(System.Func<WidgetItem, Transform, Transform> f) { RequestPrioritySpotEvent -= f; }
      public void UpdateBirdSpots() { NotifySpotsAdded(); }
      public void UpdateParentSpot(TileObjectItem item, List<Transform> spots) { NotifySpotsRemoved(item, spots); }
      public void UpdatePrioritySpot() { NotifyPriorityListChanged(); }

      public void NotifySpotsAdded()
      {
        if (SpotsAddedEvent != null)
        {
          SpotsAddedEvent();
        }
      }

      public void NotifySpotsRemoved(TileObjectItem item, List<Transform> spots)
      {
        if (SpotsRemovedEvent != null)
        {
          SpotsRemovedEvent(item, spots);
        }
      }

      public void NotifyPriorityListChanged()
      {
        if (PriorityListChangedEvent != null)
        {
          PriorityListChangedEvent();
        }
      }

      public Transform RequestHomeSpot(Transform currentSpot)
      {
        if (RequestHomeSpotEvent != null)
        {
          return RequestHomeSpotEvent(Widget, currentSpot);
        }
        return null;
      }

      public Transform RequestAvailableSpot(Transform currentSpot)
      {
        if (RequestAvailableSpotEvent != null)
        {
          return RequestAvailableSpotEvent(Widget, currentSpot);
        }
        return null;
      }

      public Transform RequestPrioritySpot(Transform currentSpot)
      {
        if (RequestPrioritySpotEvent != null)
        {
          return RequestPrioritySpotEvent(Widget, currentSpot);
        }
        return null;
      }
    }
  }
}
