/*
 * Moves the camera smoothly toward tile objects on request. Focus queues a task that holds the
 * target item, an offset, a duration and the camera position at the moment of the call. The
 * constructor hooks OnPinchView to the input events of every window element, and each such event
 * advances all queued tasks by the event's delta time. A task moves the camera only while its item
 * has a display object. A task is dropped once its timer passes its duration.
 */
using UnityEngine;
using System.Collections.Generic;
using Common.Algorithms;
using Common.Math;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Controller;
using Life.Unity.Utility;
using Life.Unity.Model;
using Life.Unity.Application;
using System;

namespace Life.Unity.View
{
	public sealed class UnityCameraFocusViewComponent
	{
		// reference to facade
		private readonly UnityViewProxy facade;
		
		
		
		// members
		#region members

		private class FocusTask
		{
			/// <summary>
			/// One pending camera move toward a tile object's display position.
			/// </summary>
			public TileObjectItem TileObjectItem;
			public Vector3F Offset;
			/// <summary>
			/// Captured once when the task is queued, so the move eases from where the camera was
			/// at that moment, not from wherever later tasks or input have put it.
			/// </summary>
			public UnityEngine.Vector3 StartPosition;
			/// <summary>
			/// Seconds since the task was queued, advanced by each input event.
			/// </summary>
			public float Timer;
			public float Duration;

			public float ZoomFactor;
			public bool UseZoom;
		}

		private readonly UnityWindowElement[] windowElements;
		private readonly List<FocusTask> focusTasks = new List<FocusTask>();
		#endregion members
		
		
		
		// constructor
		#region constructor
		
		public UnityCameraFocusViewComponent(IUnityModuleMediator mediator, UnityWindowElement[] windowElements)
		{
			this.facade = mediator.Facade;
			this.windowElements = windowElements;

			foreach (var element in this.windowElements)
			{
				element.AddInputEventListener(this.OnPinchView);
			}

		}
		#endregion constructor
		
		
		
		//---------------------------------------------------------------------
		// Focus
		//---------------------------------------------------------------------
		#region method
		internal void Focus(TileObjectItem tileObjectItem, Vector3F offset, float duration, float zoomFactor, bool useZoom)
		{
			this.focusTasks.Add(
		        new FocusTask
				{
					TileObjectItem = tileObjectItem,
					Offset = offset, 
					StartPosition = this.facade.GetCamera().GetViewTransform().GetPosition(),
					Timer = 0.0f,
					Duration = duration,

					ZoomFactor = zoomFactor,
					UseZoom = useZoom
				});
		}
		#endregion method
		
		
		
		// events
		//---------------------------------------------------------------------
		// OnPinchView
		//---------------------------------------------------------------------
		#region callback
		private void OnPinchView(object sender, UnityWindowElement.InputEventArgs e)
		{
				
			this.OnUpdate(e.DeltaTime);

		}
		#endregion callback
		//---------------------------------------------------------------------
		// OnUpdate
		//---------------------------------------------------------------------
		#region handler
		private void OnUpdate(float secondsSinceLastUpdate)
		{
			// Walks backwards so RemoveAt(i) does not shift tasks still to be visited; with
			// several tasks, the one at index 0 sets the camera last in a pass.
			for (int i = this.focusTasks.Count - 1; i >= 0; i--)
			{
				var focusTask = this.focusTasks[i];

				focusTask.Timer += secondsSinceLastUpdate;

				// Without a display object the camera is left alone, but the timer still runs and
				// the task still expires.
				if (this.facade.RepresentationManager.HasDisplayObject(focusTask.TileObjectItem))
				{
					var displayObject = this.facade.RepresentationManager.GetDisplayObject(focusTask.TileObjectItem);
					
					// Ease-out curve: t is clamped to 0..1, s = sin(pi/2 * t), and the factor is 1
					// - (1 - s)^2. For t = 0.5, s is about 0.707 and the factor about 0.914; t = 1
					// gives exactly 1.
					float factor = Mathf.Clamp01(focusTask.Timer / focusTask.Duration);
					factor = Mathf.Sin(Mathf.PI / 2.0f * factor);
					factor = 1.0f - factor;
					factor = 1.0f - factor * factor;

					UnityEngine.Vector3 targetPosition = UnityConversionHelper.CommonToUnity(UnityConfig.IsometricTransform.Transform(displayObject.Position) + focusTask.Offset);
					// Keeps the camera depth from the start, so only the plane position changes.
					targetPosition.z = focusTask.StartPosition.z;
					
					
					this.facade.GetCamera().GetViewTransform().SetPosition(UnityEngine.Vector3.Lerp(
						focusTask.StartPosition, 
						targetPosition, 
						factor));
				}

				// Checked after the move, so the event that passes the duration still applies
				// factor 1 before the task is removed.
				if (focusTask.Timer > focusTask.Duration)
				{
					this.focusTasks.RemoveAt(i);
				}
			}
		}
		#endregion handler
	}
}
