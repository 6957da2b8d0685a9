using System.Collections.Generic;
using Common.Tree.Base;
using Common.Utility;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller.Behaviour
{
	/// <summary>
	/// Interaction context for quest behaviour.
	/// </summary>
	public class QuestBehaviourContext : IBehaviourContext
	{
		/// <summary>
		/// Current time in ticks, taken from the quest's owner; throws if Quest is null.
		/// </summary>
		public long A()
		{
			return Quest.Manager.a();
		}
		public long Id
		{
			get { return this.Quest.Id; }
		}
		internal QuestItem Quest
		{
			get;
			set;
		}
		internal IBehaviourTreeEvent Event
		{
			get;
			set;
		}
		internal TaskDefinition Task
		{
			get;
			set;
		}
		/// <summary>
		/// True if context event is of specified type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		internal bool IsEvent<T>() where T : IBehaviourTreeEvent
		{
			// A null event never matches any type.
			return null != Event && ObjectHelper.IsOf<T>(Event);
		}

		/// <summary>
		/// Filled by [StopTaskAction] when a quest task is finished
		/// and flushed by [NotifyLastCompletedTaskAndFlushAction].
		/// </summary>
		internal readonly Stack<TaskDefinition> CompletedTaskDefinitions = new Stack<TaskDefinition>();
	}
}
