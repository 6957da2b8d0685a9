/*
 * Connects citizen notifications to the citizen representation view component. The four
 * notification types carry a character item and, except for removal, a behaviour name. On
 * registration the mediator builds the component, hooks its Update into frame updates and wraps
 * the behaviour object's tree in a queued executer. The view-started notification is handled
 * directly, and every other notification of interest goes to that executer as an event. The
 * internal methods each forward one action to the component.
 */
using System;
using Common.Algorithms;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Mvc;
using Common.Mvc;
using Life.Unity.Common.Tree;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;

namespace Life.Unity.View
{
	public sealed class UnityCitizenAddNotification : CustomViewNotification<UnityCitizenAddNotification>
	{
		public CharacterItem CharacterItem { get; private set; } 
		public string Behaviour { get; private set; }

		public UnityCitizenAddNotification(CharacterItem characterItem, string behaviour)
		{
			this.CharacterItem = characterItem;
			this.Behaviour = behaviour;
		}
	}

	public sealed class UnityCitizenRemoveNotification : CustomViewNotification<UnityCitizenRemoveNotification>
	{
		public CharacterItem CharacterItem { get; private set; } 

		public UnityCitizenRemoveNotification(CharacterItem characterItem)
		{
			this.CharacterItem = characterItem;
		}
	}

	public sealed class UnityCitizenChangeBehaviourNotification :CustomViewNotification<UnityCitizenChangeBehaviourNotification> 
	{
		public CharacterItem CharacterItem;
		public string Behaviour;
	}

	public sealed class UnityCitizenOneShotBehaviourNotification : CustomViewNotification<UnityCitizenOneShotBehaviourNotification>
	{
		public CharacterItem CharacterItem;
		public string Behaviour;
	}

	public sealed class UnityCitizenRepresentationMediator : UnityMediator<UnityCitizenRepresentationMediator>
	{
		// using delegate instead of dependency injection to eliminate the need of reflection
		private readonly Func<IUnityModuleMediator, UnityCitizenRepresentationViewComponent> citizenComponentDelegate;
		private readonly CitizenMainBehaviourBase behaviour;
		private readonly UpdateHandler updateHandler;
		


		private UnityCitizenRepresentationViewComponent citizenComponent;
		private QueuedTreeExecuter treeExecuter;

		public UnityCitizenRepresentationMediator(Func<IUnityModuleMediator, UnityCitizenRepresentationViewComponent> citizenComponentDelegate, UpdateHandler updateHandler, CitizenMainBehaviourBase behaviour)
		{
			this.citizenComponentDelegate = citizenComponentDelegate;
			this.updateHandler = updateHandler;
			this.behaviour = behaviour;
		}

		public override void RegisterNotificationInterests()
		{
			// Lists the six notification IDs this mediator asks the view to deliver.
			base.GetView().RegisterMediator(this, new [] {UserUpdateItemValueNotification.ID, ViewStartedNotification.ID, UnityCitizenAddNotification.ID, UnityCitizenRemoveNotification.ID, UnityCitizenChangeBehaviourNotification.ID, UnityCitizenOneShotBehaviourNotification.ID});
		}

		public override void HandleNotification(IViewNotification notification)
		{
			if(notification.GetID() == ViewStartedNotification.ID)
			{
				// Marks the component started before the representations are built.
				citizenComponent.SetStarted();
				
				//! First character creation is executed directly
				citizenComponent.CreateCitizenRepresentationsFinishedCallback();
			}
			else if(treeExecuter != null)
			{
				// Other notifications are ignored until OnRegister has created the executer.
				treeExecuter.UpdateBehaviour(new NotificationEvent
				                          {
				                          	Notification = notification
				                          });
			}
		}

		public override void OnRegister()
		{
			this.citizenComponent = this.citizenComponentDelegate(this);
			// The component gets frame updates from registration until OnRemove takes the same
			// method off.
			this.updateHandler.Register(this.citizenComponent.Update);
			
			// Set before BehaviourTree() is called, so the tree is built with this mediator
			// already assigned.
			this.behaviour.Mediator = this;
			this.treeExecuter = new QueuedTreeExecuter(new TreeExecuter(this.behaviour.BehaviourTree()), this.OnTickFinished);
			
			base.OnRegister();
		}

		public override void OnRemove()
		{
			// Removes the same method that OnRegister added; the executer and component remain.
			this.updateHandler.Unregister(this.citizenComponent.Update);
		}
		
		private void OnTickFinished(QueuedTreeExecuter executer)
		{
			// After each finished tick the next queued event runs, so the queue drains one event
			// per tick.
			if(!executer.IsQueueEmpty)
			{
				executer.Exec();
			}
		}

		internal void AddCitizen(CharacterItem item, string behaviour)
		{
			citizenComponent.AddCitizenIntern(item, behaviour);
		}
		
		internal void RemoveCitizen(CharacterItem item)
		{
			citizenComponent.RemoveCharacterCallback(item);
		}

		internal void ChangeCitizenBehaviour(CharacterItem item, string behaviour)
		{
			citizenComponent.BehaviourChangedCallback(item, behaviour);
		}
		internal void PlayOneShotCitizenBehaviour(CharacterItem item, string behaviour)
		{
			citizenComponent.OneShotBehaviourCallback(item, behaviour);
		}

		internal void UpdateMapData()
		{
			// Rebuilds representations the same way the view-started path does, without marking
			// the component started again.
			citizenComponent.CreateCitizenRepresentationsFinishedCallback();
		}
	}
}
