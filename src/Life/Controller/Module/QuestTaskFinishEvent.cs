using Life.Model;

namespace Life.Controller.Module
{
	/// <summary>
	/// This behaviour tree event is send whenever a task has been finished.
	/// That means a corresponding <see cref="Life.Model.TaskItem"/> has been created and the <see cref="Life.Model.TaskDefinition"/>
	/// represents the type.
	/// </summary>
	public sealed class QuestTaskFinishEvent : IBehaviourTreeEvent
	{
		/// <summary>
		/// Set once by the constructor; the private setter keeps it fixed from outside.
		/// </summary>
		private TaskDefinition definition;


		#region Constructors

		/// <summary>
		/// Only the quest module creates this event, after the offer for the task has succeeded.
		/// </summary>
		internal QuestTaskFinishEvent(TaskDefinition definition)
		{
			this.Definition = definition;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the <see cref="Life.Model.TaskDefinition"/> whom the <see cref="Life.Model.TaskItem"/> has been finished by.
		/// </summary>
		public TaskDefinition Definition
		{
			get
			{
				return this.definition;
			}
			private set
			{
				this.definition = value;
			}
		}

		#endregion
	}
}
