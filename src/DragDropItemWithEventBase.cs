/*
 * Extends UIDragDropItem so that other components can subscribe to drag start, move and release
 * through register and unregister methods. Move deltas are rescaled using the scene's UICamera and
 * the item's scale relative to its root before they reach the base class and the Moved
 * subscribers. The position at drag start is stored, and PlayMoveAnimation either tweens or snaps
 * the item back to it.
 */
using Common.Math;
using DG.Tweening;
using UnityEngine;

public class DragDropItemWithEventBase : UIDragDropItem
{
    #region Properties

    #region Events

    /// <summary>
    /// These delegates are private, so only the register and unregister methods below change them;
    /// each is invoked only when it has subscribers.
    /// </summary>
    private System.Action<DragDropItemWithEventBase> Started;

    private System.Action<DragDropItemWithEventBase, Vector3F> Moved;

    private System.Action<DragDropItemWithEventBase, GameObject> Released;

    #endregion

    #region Event handling

    public void RegisterStartedEventHandler(System.Action<DragDropItemWithEventBase> action)
    {
        this.Started += action;
    }

    public void UnregisterStartedEventHandler(System.Action<DragDropItemWithEventBase> action)
    {
        this.Started -= action;
    }

    public void RegisterMovedEventHandler(System.Action<DragDropItemWithEventBase, Vector3F> action)
    {
        this.Moved += action;
    }

    public void UnregisterMovedEventHandler(System.Action<DragDropItemWithEventBase, Vector3F> action)
    {
        this.Moved -= action;
    }

    public void RegisterReleasedEventHandler(System.Action<DragDropItemWithEventBase, GameObject> action)
    {
        this.Released += action;
    }

    public void UnregisterReleasedEventHandler(System.Action<DragDropItemWithEventBase, GameObject> action)
    {
        this.Released -= action;
    }

    #endregion

    private Transform localCachedTransform;

    private GameObject localCachedGameObject;

    private UICamera localUICamera;

    private bool worldScaleCalculated;
    private Vector3 localWorldScale;

    #endregion

    #region Methods

    #region Property access

    #region Immutable

    internal Transform Transform
    {
        get
        {
            if (localCachedTransform == null)
            {
                localCachedTransform = transform;
            }

            return localCachedTransform;
        }
    }

    internal GameObject GameObject
    {
        get
        {
            if (localCachedGameObject == null)
            {
                localCachedGameObject = gameObject;
            }

            return localCachedGameObject;
        }
    }

    #endregion

    #region Lazy init

    /// <summary>
    /// Searches the scene for a UICamera; the result is cached, but the search repeats on each
    /// access while none is found.
    /// </summary>
    internal UICamera UiCamera
    {
        get
        {
            if (localUICamera == null)
            {
                localUICamera = GameObject.FindObjectOfType<UICamera>();
            }

            return localUICamera;
        }
    }

    #endregion

    /// <summary>
    /// Computed once and cached: the lossy scale divided per axis by the root's local scale, so a
    /// lossy scale of 0.5 under a root scale of 0.25 gives 2. Later scale changes are not picked
    /// up.
    /// </summary>
    internal Vector3 WorldScale
    {
        get
        {
            if (!worldScaleCalculated)
            {
                Vector3 transformLossyScale = Transform.lossyScale;
                Transform parentTransform = mRoot.transform;

                localWorldScale = new Vector3(transformLossyScale.x / parentTransform.localScale.x,
                    transformLossyScale.y / parentTransform.localScale.y,
                    transformLossyScale.z / parentTransform.localScale.z);

                worldScaleCalculated = true;
            }

            return localWorldScale;
        }
    }

    /// <summary>
    /// Recorded at each drag start and used as the return point by PlayMoveAnimation.
    /// </summary>
    public Vector3 StartPosition { get; private set; }

    #endregion

    #region Event handling

    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();

        StartPosition = Transform.position;

        if (Started != null)
        {
            Started(this);
        }
    }

    /// <summary>
    /// Multiplies the delta by the camera's orthographic size over WorldScale.x; with size 1 and a
    /// world scale of 2 the delta is halved. Subscribers receive the scaled delta.
    /// </summary>
    protected override void OnDragDropMove(Vector3 delta)
    {
        Vector3 screenSpaceDelta = delta;

        if (UiCamera != null)
        {
            screenSpaceDelta *= UiCamera.cachedCamera.orthographicSize / WorldScale.x;
        }

        base.OnDragDropMove(screenSpaceDelta);

        if (Moved != null)
        {
            Moved(this, new Vector3F(screenSpaceDelta.x, screenSpaceDelta.y, screenSpaceDelta.z));
        }
    }

    /// <summary>
    /// Subscribers run after the base release handling and receive the surface the item was dropped
    /// on.
    /// </summary>
    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);

        if (Released != null)
        {
            Released(this, surface);
        }
    }

    /// <summary>
    /// With moveBack true, DOTween moves the item back over timeInSeconds; otherwise it jumps back
    /// at once and timeInSeconds is ignored.
    /// </summary>
    public void PlayMoveAnimation(bool moveBack, float timeInSeconds = 0.5f)
    {
        if (moveBack)
        {
            Transform.DOMove(StartPosition, timeInSeconds);
        }
        else
        {
            Transform.position = StartPosition;
        }
    }

    #endregion Event handling

    #endregion
}
