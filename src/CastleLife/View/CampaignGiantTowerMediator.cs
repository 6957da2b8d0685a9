/*
 * Shows a tower object at a fixed position and makes exactly one of its child sprites visible,
 * chosen from requirement definitions that are looked up at registration. Quest-state-changed and
 * view-started notifications both run OnState, which evaluates the requirements and calls
 * SwitchState. The first SwitchState call finds no object, so it starts an asset load. The load
 * callback places the object, records the sprite child for each State and runs OnState again,
 * because the state chosen before loading could not be applied. Later calls show the sprite for
 * the chosen state and hide the others.
 */
using System.Collections.Generic;
using Common.Linq;
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;

namespace CastleLife.View
{
	internal sealed class CampaignGiantTowerMediator : UnityMediator<CampaignGiantTowerMediator> 
	{
		#region Variables
		/// <summary>
		/// The same array is used to register for notifications and, in Deactivate, to remove them,
		/// which keeps the two lists in step.
		/// </summary>
		private readonly string[] notifications = new string[] {
			QuestViewStateChangedNotification.ID,
			ViewStartedNotification.ID
		};
		/// <summary>
		/// The sprite paths below are looked up with FindChild relative to the loaded object's
		/// transform.
		/// </summary>
		private readonly string										displayObjectName = "InGame/Campaigns/Tower/CampaignTower";
		private readonly string										displayObjectSpriteSmallName = "InGame/Campaigns/Tower/s_Bauruine";
		private readonly string										displayObjectSpriteFinalName = "InGame/Campaigns/Tower/s_GroßerTurm";
		private readonly string										displayObjectSpriteDestructedName = "InGame/Campaigns/Tower/s_Ruine";
		
		/// <summary>
		/// Filled in SetDisplayObject. Unknown has no entry, so switching to Unknown hides every
		/// sprite.
		/// </summary>
		private readonly Dictionary<State, Transform>				displayObjectSprites = new Dictionary<State, Transform>();
		
		private Vector3												position;	
		
		private RequirementDefinition								requirementLastQuestStarted;
		private RequirementDefinition								requirementLastQuestNotFinished;
		private RequirementDefinition								requirementForelastQuestFinished;
		private RequirementDefinition								requirementMiddleQuestStarted;
		private RequirementDefinition								requirementHasCampaign;
		private RequirementDefinition								requirementHasSandPeak;
		
		private GameObject											displayObject;
		private Common.Resource.IResourceLoaderJob					loadJob;
		#endregion
		#region States
		/// <summary>
		/// Unknown is -1, and Small, Final and Destructed follow as 0, 1 and 2.
		/// </summary>
		private enum State
		{
			Unknown = -1,
			Small,
			Final,
			Destructed,
		}
		#endregion
		#region Constructor
		public CampaignGiantTowerMediator(Vector3 position)
		{
			this.position = position;
		}
		#endregion
		#region Life time management
		public override void RegisterNotificationInterests()
		{
			GetView().RegisterMediator(this, notifications);
		}
		public override void HandleNotification(IViewNotification notification)
		{
			if (QuestViewStateChangedNotification.ID == notification.GetID())
			{
				OnState();
			}
			else if (ViewStartedNotification.ID == notification.GetID())
			{
				OnState();
			}
		}
		public override void OnRegister()
		{
			// The requirements are looked up here, so OnState relies on OnRegister having run before
			// any notification arrives.
			requirementLastQuestNotFinished = Facade.Definitions.Requirements.TryGetDefinition(9824);
			requirementLastQuestStarted = Facade.Definitions.Requirements.TryGetDefinition(9849);
			requirementForelastQuestFinished = Facade.Definitions.Requirements.TryGetDefinition(9850);
			requirementMiddleQuestStarted = Facade.Definitions.Requirements.TryGetDefinition(9848);
			requirementHasCampaign = Facade.Definitions.Requirements.TryGetDefinition(9818);
			requirementHasSandPeak = Facade.Definitions.Requirements.TryGetDefinition(9819);
			
			base.OnRegister();
		}
		public override void OnRemove()
		{
			base.OnRemove();
		}
		#endregion
		#region QuestStateChanged
		private void OnState()
		{
			// The outcome comes from A results on the requirements. If neither the HasCampaign nor
			// the HasSandPeak result holds, the state is Unknown. If the LastQuestNotFinished
			// result fails, the state is Unknown. Otherwise a ForelastQuestFinished result gives
			// Unknown, a MiddleQuestStarted result gives Final, and anything else gives Small.
			// ForelastQuestFinished is tested first, so it yields Unknown even when
			// MiddleQuestStarted also holds.
			if ((requirementHasCampaign.A(Facade.D(), null)) || (requirementHasSandPeak.A(Facade.D(), null)))
			{
				if ((requirementLastQuestNotFinished.A(Facade.D(), null)))
				{
					if ((requirementForelastQuestFinished.A(Facade.D(), null)))
					{
						SwitchState(State.Unknown);	
					}
					else if ((requirementMiddleQuestStarted.A(Facade.D(), null)))
					{
						SwitchState(State.Final);
					}
					else
					{
						SwitchState(State.Small);
					}
				}
				else
				{
					SwitchState(State.Unknown);	
				}
			}
			else
			{
				SwitchState(State.Unknown);	
			}
		}
		#endregion
		#region Activity
		private void Deactivate()
		{
			foreach (string notification in notifications)
			{
				GetView().RemoveNotification(notification, this);
			}
			Remove();
		}
		/// <summary>
		/// Mirrors the outer two conditions of OnState, the ones that can lead to a visible sprite.
		/// </summary>
		private bool IsActive()
		{
			return  ((requirementHasCampaign.A(Facade.D(), null)) || (requirementHasSandPeak.A(Facade.D(), null))) && (requirementLastQuestNotFinished.A(Facade.D(), null));
		}
		private void SetDisplayObject(Dictionary<string, GameObject> loadedObjects, object[] parameters)
		{
			// Clearing loadJob first means that Remove and IsLoaded see only the loaded object
			// from here on.
			loadJob = null;
			displayObject = loadedObjects.First().Value;
			displayObject.transform.localPosition = position;
			
			// Each State maps to the child transform found at its path. SwitchState then toggles
			// each child's gameObject.
			displayObjectSprites.Add(State.Small, displayObject.transform.FindChild(displayObjectSpriteSmallName));
			displayObjectSprites.Add(State.Final, displayObject.transform.FindChild(displayObjectSpriteFinalName));
			displayObjectSprites.Add(State.Destructed, displayObject.transform.FindChild(displayObjectSpriteDestructedName));
			
			// Re-evaluates now that the sprites exist, because the SwitchState call that started
			// the load could not toggle anything.
			OnState();
		}
		private bool IsLoaded()
		{
			return (null != displayObject || null != loadJob);
		}
		/// <summary>
		/// Covers both stages: a loaded object is destroyed and a pending load is cancelled.
		/// </summary>
		private void Remove()
		{
			if (null != displayObject)
			{
				GameObject.Destroy(displayObject);
			}
			if (null != loadJob)
			{
				loadJob.Cancel(true);
			}
		}
		/// <summary>
		/// There are three cases. When the object is loaded, the sprites are toggled. While it is
		/// loading, the call does nothing, because the load callback reruns OnState. When there is
		/// neither an object nor a job, a load starts. Example: if OnState picks Final before any
		/// load, a load starts; the callback reruns OnState, which shows Final and hides Small and
		/// Destructed.
		/// </summary>
		private void SwitchState(State state)
		{
			if (null != displayObject)
			{
				foreach (var nextState in displayObjectSprites.Where(stateSprite => stateSprite.Key == state))
				{
					nextState.Value.gameObject.SetActive(true);
				}
				foreach (var nextState in displayObjectSprites.Where(stateSprite => stateSprite.Key != state))
				{
					nextState.Value.gameObject.SetActive(false);
				}
			}
			else if (null == loadJob)
			{
				// A load starts even for Unknown, so the object is loaded whenever OnState first
				// runs.
				loadJob = Facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(displayObjectName, SetDisplayObject, true);
			}
		}
		#endregion
	}
}
