/*
 * Tracks one view task slot per citizen in a dictionary, driven by outside calls and a per-frame
 * Update. A key is added by RegisterTask with a null value, gets an entity from AddTaskIntern, and
 * goes back to null after OnRemoveTaskDone. Update counts down a one-shot creation timer and the
 * lifetimes of assembled, uncompleted tasks, raising events when they run out. Every event is
 * invoked without a null check, so each needs a subscriber before the call that raises it.
 */
using System;
using System.Collections.Generic;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public class UnityCitizenTaskViewComponent
	{
		public class TaskEventArgs : EventArgs
		{
			public ViewCitizenTaskEntity Task { get; private set; }

			public TaskEventArgs(ViewCitizenTaskEntity task)
			{
				Task = task;
			}
		}

		public class TaskExpiredEventArgs : EventArgs
		{
			public ViewCitizenTaskEntity Task { get; private set; }

			public TaskExpiredEventArgs(ViewCitizenTaskEntity task)
			{
				Task = task;
			}
		}

		public event EventHandler<EventArgs> CreateTaskTimerExpired;

		public event EventHandler<TaskEventArgs> AddTask;

		public event EventHandler<TaskEventArgs> RemoveTask;

		public event EventHandler<TaskExpiredEventArgs> TaskExpired;

		/// <summary>
		/// A null value means the citizen is registered but has no current task.
		/// </summary>
		private readonly Dictionary<CharacterItem, ViewCitizenTaskEntity> tasksByCitizen = new Dictionary<CharacterItem, ViewCitizenTaskEntity>();

		/// <summary>
		/// A value of zero or less means no countdown is pending; Update only fires for a positive
		/// value.
		/// </summary>
		private float createTaskTimer = -1f;

		public UnityCitizenTaskViewComponent(IUnityModuleMediator mediator)
		{
		}

		internal void RegisterTask(CharacterItem citizen)
		{
			// Dictionary.Add throws if the citizen is already registered.
			tasksByCitizen.Add(citizen, null);
		}

		internal void UnregisterTask(CharacterItem citizen)
		{
			tasksByCitizen.Remove(citizen);
		}

		internal IEnumerable<CharacterItem> GetWaitingCitizenItems()
		{
			// Returns the live key collection, including citizens that already have a task;
			// changing registrations while a caller enumerates it throws.
			return tasksByCitizen.Keys;
		}

		internal void StartTaskCreateTimer(float time)
		{
			createTaskTimer = time;
		}

		internal void AddTaskIntern(CharacterItem citizen)
		{
			ViewCitizenTaskEntity viewCitizenTaskEntity = new ViewCitizenTaskEntity(citizen);
			// The indexer also adds a citizen that was never registered.
			tasksByCitizen[citizen] = viewCitizenTaskEntity;
			AddTask(this, new TaskEventArgs(viewCitizenTaskEntity));
		}

		internal void OnRemoveTaskDone(CharacterItem citizen)
		{
			// Throws for a citizen never added; a null task is still passed to RemoveTask.
			ViewCitizenTaskEntity task = tasksByCitizen[citizen];
			tasksByCitizen[citizen] = null;
			RemoveTask(this, new TaskEventArgs(task));
		}

		internal void AssembleTask(CharacterItem citizen, OfferItem offer, float time)
		{
			// Throws KeyNotFoundException for an unknown citizen and NullReferenceException if the
			// slot holds no task.
			ViewCitizenTaskEntity viewCitizenTaskEntity = tasksByCitizen[citizen];
			viewCitizenTaskEntity.AssembleTask(offer, time);
		}

		internal Dictionary<CharacterItem, ViewCitizenTaskEntity> GetTasksByCitizen()
		{
			return tasksByCitizen;
		}

		internal void Update(float deltaTime)
		{
			// Fires once, on the tick where a positive timer would drop to zero or below. Example:
			// timer 0.3, delta 0.5 gives -0.2, so the event fires; later ticks see a value at or
			// below zero and stay silent.
			if (createTaskTimer > 0f && createTaskTimer - deltaTime <= 0f)
			{
				CreateTaskTimerExpired(this, null);
			}
			createTaskTimer -= deltaTime;
			// Expired tasks are gathered first and reported after the loop, so TaskExpired
			// handlers can change tasksByCitizen without breaking the enumeration.
			List<ViewCitizenTaskEntity> list = null;
			foreach (ViewCitizenTaskEntity value in tasksByCitizen.Values)
			{
				if (value != null && value.IsAssembled() && !value.Completed())
				{
					// Uses a strict comparison. With 0.2 left and a delta of 0.3, the result is
					// -0.1, so the task is reported. With 0.3 left and the same delta, it reaches
					// exactly zero and is only reported on the next tick.
					if (value.RemainingLifeTime() - deltaTime < 0f)
					{
						if (list == null)
						{
							list = new List<ViewCitizenTaskEntity>();
						}
						list.Add(value);
					}
					value.RemainingLifeTime(value.RemainingLifeTime() - deltaTime);
				}
			}
			if (list != null)
			{
				foreach (ViewCitizenTaskEntity item in list)
				{
					TaskExpired(this, new TaskExpiredEventArgs(item));
				}
			}
		}
	}
}
