/*
 * Pans and zooms the camera from pointer input while control is enabled. SetControlEnabled adds or
 * removes the handler on every window element. Each input event then takes the touch path on
 * iPhone and Android players and the mouse path elsewhere, moving the view by the frame delta or
 * changing its zoom. When an event produces no drag, pinch or scroll-up, the last drag delta is
 * decayed and applied, so the camera glides after release.
 */
using System;
using Life.Unity.Controller;
using Life.Unity.Common.Mvc;
using Life.Unity.Utility;
using Life.Unity.Model;
using Life.Unity.Application;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityCameraViewComponent
	{
		// reference to facade
		private readonly UnityViewProxy facade;
		
		
		
		// members
		#region members
		
		private readonly UnityWindowElement[] windowElements;

		// Touch move
		private float overallTouchDelta;
		/// <summary>
		/// Drag distance a single touch must build up before panning starts. Example: frame deltas
		/// of 0.4 pan nothing on the first two frames and pan on the third, when the sum reaches
		/// 1.2.
		/// </summary>
		private readonly float minOverallTouchDelta = 1.0f;
		/// <summary>
		/// Decay rate per second used by OnBrake.
		/// </summary>
		private readonly float moveDecelerateSpeed = 10;
		/// <summary>
		/// Last applied drag delta, reused as the glide velocity; pinch and scroll-up zero it so
		/// zooming leaves no glide.
		/// </summary>
		private Vector3 lastTouchDelta = Vector3.zero;
		
		#endregion members
		
		
		
		// constructor
		#region constructor
		
		public UnityCameraViewComponent(IUnityModuleMediator mediator, UnityWindowElement[] windowElements)
		{
			this.facade = mediator.Facade;
			
			this.windowElements = windowElements;
		}
		#endregion constructor
		
		
		
		//---------------------------------------------------------------------
		// SetControlEnabled
		//---------------------------------------------------------------------
		#region method
		public void SetControlEnabled(Boolean enable)
		{
			if (enable)
			{

				foreach (var element in this.windowElements)
				{
					element.AddInputEventListener(this.OnTouchCameraByMove);

				}
			}
			else
			{
				foreach (var element in this.windowElements)
				{
					element.RemoveInputEventListener(this.OnTouchCameraByMove);

				}
			}
		}
		#endregion method
		
		
		
		// events
		//---------------------------------------------------------------------
		// OnTouch
		//---------------------------------------------------------------------
		#region callback
		private void OnTouchCameraByMove(object sender, UnityWindowElement.InputEventArgs e)
		{
			// Forwards to the overload that holds the logic; the sender is not used.
			this.OnTouchCameraByMove(e);
		}
		#endregion callback
		
		
		
		//---------------------------------------------------------------------
		// OnTouchCameraByMove
		//---------------------------------------------------------------------
		#region handler
		private void OnTouchCameraByMove(UnityWindowElement.InputEventArgs eventArgs)
		{
			bool didMove = false;
			if(UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
			{
			//! Touch Move
				if(Input.touchCount == 0){
					// Lifting all fingers resets the built-up distance, so each new drag must pass
					// the threshold again.
					overallTouchDelta = 0.0f;
				}
				else if(Input.touchCount == 1 
		        && Input.touches[0].phase != TouchPhase.Ended 
		        && Input.touches[0].phase != TouchPhase.Canceled)
				{
					overallTouchDelta += eventArgs.Input.FrameDelta.magnitude;
					
					if(minOverallTouchDelta < overallTouchDelta)
					{
						lastTouchDelta = eventArgs.Input.FrameDelta;
						didMove = true;
						
						facade.GetCamera().GetViewTransform().SetPosition(facade.GetCamera().GetViewTransform().GetPosition() + eventArgs.Input.FrameDelta);
					}
				}
				else if(Input.touchCount == 2)
				{
		        
					lastTouchDelta = Vector3.zero;
					didMove = true;

					Vector2 aPos = Input.touches[0].position - Input.touches[1].position;
					Vector2 aPrevDiff = (Input.touches[0].position - Input.touches[0].deltaPosition) - (Input.touches[1].position - Input.touches[1].deltaPosition);

					// Positive when the fingers moved apart since the last frame; subtracting it
					// lowers the zoom value, scaled by 1.5 and the event's delta time.
					float aOffset = aPos.magnitude - aPrevDiff.magnitude;
		        
		        
					facade.GetCamera().GetViewTransform().SetZoom(facade.GetCamera().GetViewTransform().GetZoom() - aOffset * 1.5f * eventArgs.DeltaTime);
		        
				}
			}
			else
			{
				//! Drag Screen
				if (Input.GetMouseButton(0))
				{
					lastTouchDelta = eventArgs.Input.FrameDelta;
					didMove = true;
					
					facade.GetCamera().GetViewTransform().SetPosition(facade.GetCamera().GetViewTransform().GetPosition() + eventArgs.Input.FrameDelta);
				}
				//! Zoom by Scroll Wheel
				float aScrollWheel = Input.GetAxis(CachedStrings.MOUSESCROLLWHEEL);
				// Only a positive scroll counts as movement; a negative scroll still changes zoom
				// below but lets the glide go on.
				if(aScrollWheel > 0)
				{
					lastTouchDelta = Vector3.zero;
					didMove = true;
					
				}
				// Runs on every event; with no wheel input the axis is 0 and the zoom stays the
				// same.
				facade.GetCamera().GetViewTransform().SetZoom(facade.GetCamera().GetViewTransform().GetZoom() - aScrollWheel * 500 * eventArgs.DeltaTime);
			}
			
			// Brake!
			if(!didMove)
			{
				// Glide step: the stored delta loses deltaTime * 10 of its length per call, so at
				// deltaTime 0.02 a length of 5 becomes 4, and at deltaTime 0.1 or more it drops to
				// 0 at once; the camera then moves by the shrunken delta.
				OnBrake(eventArgs.DeltaTime);
			}
		}
		#endregion handler
		
		
		//---------------------------------------------------------------------
		// Brake
		//---------------------------------------------------------------------
		#region method

		private void OnBrake(float deltaTime)
		{
			// slow down
			float currentDistance = lastTouchDelta.magnitude;
			
			// if enough velocity
			if(currentDistance > 0) 
			{
				// slow down
				lastTouchDelta = lastTouchDelta.normalized * Mathf.Max(0.0f, currentDistance - deltaTime * currentDistance * moveDecelerateSpeed);
		
				// do move
				if(lastTouchDelta.sqrMagnitude > 0)
				{
					facade.GetCamera().GetViewTransform().SetPosition(facade.GetCamera().GetViewTransform().GetPosition() + lastTouchDelta);
				}
			}
		}
		#endregion method
	}
}
