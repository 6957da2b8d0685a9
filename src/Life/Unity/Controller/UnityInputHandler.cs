using System;
using UnityEngine;
using Life.Controller;
namespace Life.Unity.Controller
{
    /// <summary>
    /// Handles the unity input.
    /// </summary>
    public class UnityInputHandler : IUpdateable
    {
        /// <summary>
        /// Redefine the event target type.
        /// </summary>
        public enum EventTarget
        {
            /// <summary>
            /// No event.
            /// </summary>
            None = 0,

            /// <summary>
            /// UI event.
            /// </summary>
            UI = 1,

            /// <summary>
            /// World event.
            /// </summary>
            World = 2
        }

        /// <summary>
        /// Defines a callback for the input handler update.
        /// </summary>
        /// <param name="inputHandler">Input handler.</param>
        /// <param name="elapsedTime">Elapsed game time since last update.</param>
        public delegate void UpdateCallback(UnityInputHandler inputHandler, float elapsedTime);

        /// <summary>
        /// The update callback.
        /// </summary>
        private UpdateCallback onUpdateCallback;

        /// <summary>
        /// The click timer defines how long the player has time to hold a click and it will interpret it as a click.
        /// </summary>
        private readonly float clickTimer = 0.2f;

        /// <summary>
        /// The click distance tolerances, in screen sizes, beyond which a click is ignored on up.
        /// </summary>
        private readonly float uiClickDistanceTolerance = 0.035f;
        /// <summary>
        /// A world press is checked against the whole path length moved, a UI press only against
        /// the straight offset between down and up. At 1080 px wide, 0.04 allows under about 43 px
        /// of travel.
        /// </summary>
        private readonly float worldClickDistanceTolerance = 0.04f;

        /// <summary>
        /// The distance delta where the click is valid.
        /// </summary>
        private float clickLength = 0;

        /// <summary>
        /// The current click time.
        /// </summary>
        private float currentClickTime = 0;

        /// <summary>
        /// The last frame's mouse/ touch position.
        /// </summary>
        private Vector3 lastTouchPos = Vector3.zero;

        /// <summary>
        /// The position where the click occurred at first.
        /// </summary>
        private Vector2 currentClickPosition;

        /// <summary>
        /// Flag to determine if last hit was above UI or not.
        /// </summary>
        private bool currentIsAboveUI;

        /// <summary>
        /// Flag to determine if click is valid or is held too long.
        /// </summary>
        private bool validClick;

        /// <summary>
        /// Flag to determine if processing mouse delta is valid.
        /// </summary>
        private bool validDelta;

        /// <summary>
        /// The raycast hit info.
        /// </summary>
        private RaycastHit lastRaycastHit;
        
        /// <summary>
        /// Adds an update callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        /// <exception cref="ArgumentNullException">If callback is null.</exception>
        public void AddOnUpdateCallback(UpdateCallback callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            this.onUpdateCallback += callback;
        }

        /// <summary>
        /// Removes an update callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void RemoveOnUpdateCallback(UpdateCallback callback)
        {
            if (callback != null)
            {
                this.onUpdateCallback -= callback;
            }
        }

        /// <summary>
        /// Updates the input handler.
        /// </summary>
        /// <param name="elapsedTime">Elapsed game time since last update.</param>
        public void Update(float elapsedTime)
        {
            // Click results last one frame: they are cleared first so a click raised last frame is
            // never seen again.
            this.InitializeClickTarget();

            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                // Two or more fingers fall to the else branch, which cancels both dragging and the
                // pending click until the touch count is back to one.
                if (UnityEngine.Input.touchCount == 1)
                {
                    Touch touch = UnityEngine.Input.GetTouch(0);

                    if (touch.phase == TouchPhase.Began)
                    {
                        // Whether the press starts over UI decides the whole gesture; it is not
                        // re-tested when the finger lifts.
                        this.currentIsAboveUI = this.TestUI(touch.position, out this.lastRaycastHit);

                        // Presses that start over UI never pan the map.
                        this.validDelta = !this.currentIsAboveUI;
                        this.validClick = true;

                        this.currentClickTime = clickTimer;
                        this.currentClickPosition = touch.position;
                        this.clickLength = 0.0f;
                        this.lastTouchPos = touch.position;
                    }
                    else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        if (this.ValidateClick(touch.position))
                        {
                            EventTarget target = currentIsAboveUI ? EventTarget.UI : EventTarget.World;
                            // The click is reported at the mouse position, not the touch position,
                            // even on touch devices.
                            this.RaiseClickTarget(UnityEngine.Input.mousePosition, target);
                        }

                        // The path length is cleared on release so the next press starts from
                        // zero.
                        this.clickLength = 0.0f;
                    }
                    else
                    {
                        // The hold timer is counted down here but ValidateClick does not read it,
                        // so holding alone does not cancel a click.
                        this.currentClickTime -= touch.deltaTime;
                        this.CalculateClickDistance();
                    }
                }
                else
                {
                    // Ensures that we don't process any new clicks until mouse is lifted.
                    this.validDelta = false;
                    this.validClick = false;
                }

                // Runs every frame on mobile, including frames with no touch; UnityUpdate reads
                // touch 0 only while validDelta is set, which needs exactly one touch.
                this.UnityUpdate();
            }
            else if (Input.GetMouseButtonDown(0))
            {
                this.currentIsAboveUI = this.TestUI(UnityEngine.Input.mousePosition, out this.lastRaycastHit);
                this.validDelta = !this.currentIsAboveUI;
                this.validClick = true;

                this.currentClickTime = clickTimer;
                this.currentClickPosition = UnityEngine.Input.mousePosition;
                this.clickLength = 0.0f;
                this.lastTouchPos = UnityEngine.Input.mousePosition;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (this.ValidateClick(UnityEngine.Input.mousePosition))
                {
                    EventTarget target = currentIsAboveUI ? EventTarget.UI : EventTarget.World;
                    this.RaiseClickTarget(UnityEngine.Input.mousePosition, target);
                }

                this.clickLength = 0.0f;
            }
            else if (Input.GetMouseButton(0))
            {
				// Mouse held: same bookkeeping as a moved or stationary touch.
				currentClickTime -= UnityEngine.Time.deltaTime;
                this.CalculateClickDistance();
                // Runs after CalculateClickDistance, so the path length reads FrameDelta before it
                // is reset and lastTouchPos before it moves to this frame's position.
                this.UnityUpdate();

            }

            // Call all external updates.
            if (this.onUpdateCallback != null)
            {
                // Callbacks run after input has been processed, so they see this frame's
                // FrameDelta, ClickTarget and ClickPosition before FrameDelta is cleared below.
                this.onUpdateCallback(this, elapsedTime);
            }

            // Reset the current frame delta.
            this.FrameDelta = Vector3.zero;
        }

        /// <summary>
        /// Tests if the given vector is above UI or not.
        /// </summary>
        /// <returns><c>true</c>, if UI was hit, <c>false</c> otherwise.</returns>
        /// <param name="position">Input position.</param>
        /// <param name="raycastHit">Raycast hit output.</param>
        private bool TestUI(Vector3 position, out RaycastHit raycastHit)
        {
            // Only NGUI's UICamera raycast is used; a world hit is assumed whenever it reports
            // nothing.
            return UICamera.Raycast(position, out raycastHit);
        }

        /// <summary>
        /// Unitys the update.
        /// </summary>
        private void UnityUpdate()
        {
            // Reset the frame's delta.
            this.FrameDelta = Vector3.zero;

            if (this.validDelta)
            {
                if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
                {
                    // Began and Ended frames give no movement; only the last position is updated.
                    if (Input.GetTouch(0).phase != TouchPhase.Began && Input.GetTouch(0).phase != TouchPhase.Ended && Input.GetTouch(0).phase != TouchPhase.Canceled)
                    {
                        // Apply this frame's mouse movement to the map.
                        this.FrameDelta = this.TranslateToWorldPosition(UnityEngine.Input.GetTouch(0).position);
                    }

                    // Update the last mouse position.
                    this.lastTouchPos = UnityEngine.Input.GetTouch(0).position;
                }
                else
                {
                    // Apply this frame's mouse movement to the map.
                    this.FrameDelta = this.TranslateToWorldPosition(UnityEngine.Input.mousePosition);

                    // Update the last mouse position.
                    this.lastTouchPos = UnityEngine.Input.mousePosition;
                }
            }
        }

        /// <summary>
        /// Calculates the click distance.
        /// </summary>
        private void CalculateClickDistance()
        {
            if (this.validDelta)
            {
                if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
                {
                    if (Input.GetTouch(0).phase != TouchPhase.Began && Input.GetTouch(0).phase != TouchPhase.Ended && Input.GetTouch(0).phase != TouchPhase.Canceled)
                    {
                        // Adds the screen pixels moved since the last frame.
                        this.clickLength += ((Vector2)this.lastTouchPos - UnityEngine.Input.GetTouch(0).position).magnitude;
                    }
                }
                else
                {
                    this.clickLength += (this.lastTouchPos - UnityEngine.Input.mousePosition).magnitude;
                }

                // Add the delta to the click length.
                this.clickLength += this.FrameDelta.magnitude;
            }
        }

        /// <summary>
        /// Translates to world position.
        /// </summary>
        /// <returns>The to world position.</returns>
        /// <param name="value">Vector3 value.</param>
        private Vector3 TranslateToWorldPosition(Vector3 value)
        {
            // World size of the screen divided by its pixel size gives world units per pixel. With
            // 20 world units across 1000 px, a 50 px drag moves 1 unit.
            Vector3 topLeftWorld = UnityEngine.Camera.main.ScreenToWorldPoint(Vector3.zero);
            Vector3 bottomRightWorld = UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));

            Vector2 screenWorldSize = new Vector2(
                Mathf.Abs(topLeftWorld.x - bottomRightWorld.x),
                Mathf.Abs(topLeftWorld.y - bottomRightWorld.y));

            Vector2 worldInScreenRatio = new Vector2(
                screenWorldSize.x / Screen.width,
                screenWorldSize.y / Screen.height);

            // Old minus new: the map moves opposite to the finger, so content follows the drag.
            Vector3 delta = this.lastTouchPos - value;

            return new Vector3(delta.x * worldInScreenRatio.x, delta.y * worldInScreenRatio.y, 0f);
        }

        /// <summary>
        /// Determines if the click position fits in the click speed criteria.
        /// </summary>
        /// <returns><c>true</c>, if click was validated, <c>false</c> otherwise.</returns>
        /// <param name="position">Click position.</param>
        private bool ValidateClick(Vector2 position)
        {
            if (!this.validClick)
            {
                return false;
            }

            if (this.currentIsAboveUI)
            {
                Vector2 delta = this.currentClickPosition - position;
                // Each axis is measured against its own screen dimension; both must be under
                // tolerance.
                return this.uiClickDistanceTolerance > Mathf.Abs(delta.x) / Screen.width &&
                    this.uiClickDistanceTolerance > Mathf.Abs(delta.y) / Screen.height;
            }

            // The one path length is divided by width and by height, so the smaller screen side is
            // the one that limits it.
            return this.worldClickDistanceTolerance > Mathf.Abs(this.clickLength) / Screen.width &&
                this.worldClickDistanceTolerance > Mathf.Abs(this.clickLength) / Screen.height;
        }

        /// <summary>
        /// Resets the current frame's click values.
        /// </summary>
        private void InitializeClickTarget()
        {
            // Reset the current click target.
            this.ClickTarget = EventTarget.None;
            this.ClickPosition = Vector2.zero;
        }

        /// <summary>
        /// Raises a click on a target and position.
        /// </summary>
        /// <param name="clickPosition">Click position.</param>
        /// <param name="eventTarget">Event target.</param>
        private void RaiseClickTarget(Vector2 clickPosition, EventTarget eventTarget)
        {
            this.ClickTarget = eventTarget;
            this.ClickPosition = clickPosition;
        }

        /// <summary>
        /// Gets the current frame's movement delta in world units.
        /// </summary>
        public Vector3 FrameDelta { get; private set; }

        /// <summary>
        /// Gets the current frame's click target.
        /// </summary>
        public EventTarget ClickTarget { get; private set; }

        /// <summary>
        /// Gets the current frame's click position.
        /// </summary>
        public Vector2 ClickPosition { get; private set; }
    }
}
