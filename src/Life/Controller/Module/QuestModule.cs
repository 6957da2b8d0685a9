/*
 * Connects quests to the MVC controller. The constructor registers a QuestProxy and six quest
 * commands that call back into this module, and Dispose removes them again. Offers and bookings go
 * out as controller notifications whose callbacks collect the resulting items. Each quest item of
 * a story, NPC or achievement family is registered with one of three shared default behaviours,
 * and a lock on syncRoot keeps bulk setup and the booking callback from running SetupBehaviour at
 * the same time.
 */
using System;
using System.Collections.Generic;
using Common.Mvc;
using Life.Controller.Behaviour;
using Life.Controller.Commands;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller.Module
{
	public sealed class QuestModule : IModule, IDisposable
	{
		private readonly string userProxyName;
		private readonly IMvcHandler mvc;
		/// <summary>
		/// Guards SetupBehaviour in SetupBehaviours and in the QuestBook callback.
		/// </summary>
		private readonly object syncRoot = new object();
		internal readonly QuestProxy QuestProxy;


		/// <summary>
		/// Static, so the same three behaviour objects are shared by every quest and every
		/// QuestModule instance; SetupBehaviour overwrites their Controller and ItemManager on each
		/// call.
		/// </summary>
		private static QuestBehaviourBase defaultStoryBehaviour			= new DefaultStoryBehaviour();
		private static QuestBehaviourBase defaultNpcBehaviour			= new DefaultNpcBehaviour();
		private static QuestBehaviourBase defaultAchievementBehaviour	= new DefaultAchievementBehaviour();



		#region Constructors

		/// <summary>
		/// The six IDs registered here must match the IDs removed in Dispose, or a command stays
		/// registered after disposal.
		/// </summary>
		public QuestModule(IMvcHandler handler, string userProxyName)
		{
			this.mvc = handler;
			this.userProxyName = userProxyName;

			this.QuestProxy = new QuestProxy();

			mvc.ModelHandler.RegisterModelProxy(this.QuestProxy);

			// Controller Commands
			mvc.GetController().RegisterCommand(CustomNotificationBase<QuestSetupBehavioursNotification>.ID, new QuestSetupBehavioursCommand(this));
			mvc.GetController().RegisterCommand(CustomNotificationBase<QuestSetViewStateNotification>.ID, new QuestSetViewStateCommand(this));
			mvc.GetController().RegisterCommand(CustomNotificationBase<QuestFinishTaskNotification>.ID, new QuestFinishTaskCommand(this));
			mvc.GetController().RegisterCommand(CustomNotificationBase<QuestOfferExecuteNotification>.ID, new QuestOfferExecuteCommand(this));
			mvc.GetController().RegisterCommand(CustomNotificationBase<QuestTaskOfferExecuteNotification>.ID, new QuestTaskOfferExecuteCommand(this));
			mvc.GetController().RegisterCommand(CustomNotificationBase<QuestBookNotification>.ID, new QuestBookCommand(this));
		}

		#endregion

		#region Properties

		internal IUserProxy UserProxy
		{
			get
			{
				// Looked up by name on every access; the as cast yields null if the registered
				// proxy is not an IUserProxy.
				return this.mvc.ModelHandler.RetrieveModelProxy(this.userProxyName) as IUserProxy;
			}
		}

		#endregion

		#region Methods

		public void Dispose()
		{
			mvc.GetController().RemoveCommand(
				CustomNotificationBase<QuestSetupBehavioursNotification>.ID,
				CustomNotificationBase<QuestSetViewStateNotification>.ID,
				CustomNotificationBase<QuestFinishTaskNotification>.ID,
				CustomNotificationBase<QuestOfferExecuteNotification>.ID,
				CustomNotificationBase<QuestTaskOfferExecuteNotification>.ID,
				CustomNotificationBase<QuestBookNotification>.ID);

			mvc.ModelHandler.RemoveModelProxy<QuestProxy>();
		}

		internal void QuestBook(QuestDefinition questDefinition)
		{
			if(null == questDefinition)
			{
				throw new ArgumentNullException(Logs.Quest_CreateExecuteNotification);
			}

			mvc.GetController().SendNotification(
				new PlayerBookNotification
				{
					DefinitionId = questDefinition.Id,
					Silent = true,
					Callback = delegate(IList<RootItem> booked)
					{
						// Only the first booked item is examined. An empty list, or a first item
						// that is not a QuestItem, throws a QuestModuleException naming the
						// definition Id.
						if(0 < booked.Count)
						{
							QuestItem bookedQuestItem = booked[0] as QuestItem;
							if(null != bookedQuestItem)
							{
								lock(this.syncRoot)
								{
									this.SetupBehaviour(bookedQuestItem);
								}
								return;
							}
						}

						throw new QuestModuleException(string.Format(Logs.Quest_BookExecuteNotification, questDefinition.Id));
					}
				});
		}

		/// <summary>
		/// Sends an OfferExecuteNotification and reads back what its callback stored: the success
		/// flag and the QuestItems among the results, with other RootItem types dropped. The values
		/// are read as soon as SendNotification returns. If the callback has not run by then, the
		/// result is false and the list is empty.
		/// </summary>
		internal bool OfferExecuteNotification(OfferItem offerItem, out IList<QuestItem> created)
		{
			// Results
			bool executeResult = false;
			List<QuestItem> quests = new List<QuestItem>();

			mvc.GetController().SendNotification(
				new OfferExecuteNotification
				{
					OfferItem = offerItem,
					Callback = delegate(bool result, IList<RootItem> results)
					{
						executeResult = result;
						for(int i = 0; i < results.Count; i++)
						{
							QuestItem qi = results[i] as QuestItem;
							if(null != qi)
							{
								quests.Add(qi);
							}
						}
					}
				});
			
			created = quests.AsReadOnly();
			return executeResult;
		}

		/// <summary>
		/// Sets up the behaviours of the user's quests.
		/// </summary>
		internal void SetupBehaviours()
		{
			// The whole loop runs under the lock, so a booking callback cannot run SetupBehaviour
			// in the middle of this pass.
			lock(this.syncRoot)
			{
				QuestItemGroup qig = this.UserProxy.ItemManager.J();
				foreach(QuestItem qi in qig)
				{
					// Only quests not yet finished get a behaviour here.
					if(0 >= qi.QuestTimeFinished)
					{
						this.SetupBehaviour(qi);
					}
				}
			}
		}

		/// <summary>
		/// The value from offerItem.e() must be in the task's HighlightOffers, otherwise
		/// InvalidOperationException is thrown before anything is sent. Only a successful execution
		/// fires a QuestTaskFinishEvent for the task, with the parent quest as actor; a failed one
		/// sends nothing more.
		/// </summary>
		internal void OfferExecuteNotification(OfferItem offerItem, TaskDefinition taskDefinition, QuestItem questItem)
		{
			if(!taskDefinition.HighlightOffers.Contains(offerItem.e()))
			{
				throw new InvalidOperationException(string.Format(Logs.Quest_TaskDefinitionNotFoundInOffer, offerItem.Definition.Id, taskDefinition.Id));
			}

			mvc.GetController().SendNotification(
				new OfferExecuteNotification
				{
					OfferItem = offerItem,
					Callback = delegate(bool result, IList<RootItem> results)
					{
						if(result)
						{
							mvc.GetController().SendNotification(
								new BehaviourFireEventRegisteredNotification
								{
									BehaviourTreeEvent = new QuestTaskFinishEvent(taskDefinition),
									BehaviourActor = questItem
								});
						}
					}
				});
		}

		/// <summary>
		/// Picks a behaviour by the definition's family; any family other than achievement, story
		/// or NPC gets none, and no registration is sent. For example, a QuestStory item gets
		/// defaultStoryBehaviour, which is wired to this controller and the user's item manager
		/// before the BehaviourRegisterQuestNotification goes out.
		/// </summary>
		internal void SetupBehaviour(QuestItem qi)
		{
			QuestBehaviourBase questBehaviour = null;

			Family questFamily = qi.Definition.Family;
			if(Family.QuestAchievement == questFamily)
			{
				questBehaviour = defaultAchievementBehaviour;
			}
			else if(Family.QuestStory == questFamily)
			{
				questBehaviour = defaultStoryBehaviour;
			}
			else if(Family.QuestNpc == questFamily)
			{
				questBehaviour = defaultNpcBehaviour;
			}

			if(null != questBehaviour)
			{
				questBehaviour.Controller = this.mvc.GetController();
				questBehaviour.ItemManager = this.UserProxy.ItemManager;

				this.mvc.GetController().SendNotification(
					new BehaviourRegisterQuestNotification
					{
						QuestItem = qi,
						Behaviour = questBehaviour
					});
			}
		}

		#endregion
	}
}
