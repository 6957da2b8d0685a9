/*
 * Dialogue views for quests and rewards, built on LifeViewMonoBehaviour.DialogueBase; every type
 * here that overrides Load calls OnPreloadCompleted and LoadPendingContent in it. Quest dialogues
 * get their QuestItem through Setup or UpdateItem. The detail variant turns each observed task
 * into a child container picked by completion and offer state, calls Show on it and queues it in
 * PendingLoadContent, so the parent's LoadPendingContent loads it. The simple variant walks chunks
 * of the quest text one SelectCategory event at a time. Reward dialogues fill grids with currency
 * rewards and with definitions unlocked by progression, and Clear takes those grids down child by
 * child.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Reflection;

using CastleLife.View;

using Common.Linq;
using Common.Utility;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;
using Life.Unity.Utility;

using UnityEngine;

using ChargeInvoice = Life.Model.ChargeDefinition.ChargeInvoice;

#endregion

public partial class ApplicationViewMonoBehaviour
{
	#region Classes

	#region DialogueQuestItemBase [ Abstract ]

	public abstract partial class DialogueQuestItemBase : LifeViewMonoBehaviour.DialogueBase, IUnityQuestProcessor
	{
		#region DialogueBase Members

		/// <summary>
		/// Takes the QuestItem only when the data set has that key; otherwise the earlier value
		/// stays. The 'as' cast leaves questItem null for a value of another type. Derived Load
		/// methods read questItem, so Setup or UpdateItem must run before Load.
		/// </summary>
		public override void Setup(ViewCustomDataSet unityCustomDataSet)
		{
			if (unityCustomDataSet.Contains(UnityConstants.QuestItem))
			{
				this.questItem = unityCustomDataSet[UnityConstants.QuestItem] as QuestItem;
			}

			base.Setup(unityCustomDataSet);
		}

		#endregion

		#region IUnityQuestProcessor Members

		/// <summary>
		/// Replaces the quest without rebuilding anything; the new item shows only when a later
		/// Load or TriggerEvent rebuilds from questItem.
		/// </summary>
		public void UpdateItem(QuestItem questItem)
		{
			this.questItem = questItem;
		}

		#endregion
	}

	#endregion

	#region DialogueQuestItemDetailBase [ Abstract ]

	public abstract class DialogueQuestItemDetailBase : ApplicationViewMonoBehaviour.DialogueQuestItemBase, IUnityQuestTaskOffersProcessor
	{
		#region Fields

		/// <summary>
		/// Parent of the task rows; when it is null, UpdateTasks and Clear build and clear nothing.
		/// </summary>
		public UIRepositionGrid TaskGrid;

		public ApplicationViewMonoBehaviour.DialogueQuestTaskContainerBase TaskUncompletedPrefab;

		public ApplicationViewMonoBehaviour.DialogueQuestTaskContainerBase TaskUncompletedInactivePrefab;

		public ApplicationViewMonoBehaviour.DialogueQuestTaskContainerBase TaskUncompletedAction;

		public ApplicationViewMonoBehaviour.DialogueQuestTaskContainerBase TaskUncompletedTakeMeTherePrefab;

		public ApplicationViewMonoBehaviour.DialogueQuestTaskContainerBase TaskCompletedPrefab;

		/// <summary>
		/// Offers per task, set by UpdateInfo; it may be null or lack a task, and either case means
		/// that task has no offer.
		/// </summary>
		private IDictionary<TaskDefinition, OfferItem> offerItems;

		#endregion

		#region LifeViewMonoBehaviour.DialogueBase Members

		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);

			// The null check runs after base.Load, so the base has already loaded when this
			// throws.
			if (null == this.questItem)
			{
				throw new InvalidOperationException(UnityConstants.Exception_QuestItemIsNull);
			}

			// The five templates are hidden because CreateProgressItem clones them into TaskGrid.
			UnityUIHelper.HidePrefabs(this.TaskUncompletedPrefab.gameObject);
			UnityUIHelper.HidePrefabs(this.TaskUncompletedInactivePrefab.gameObject);
			UnityUIHelper.HidePrefabs(this.TaskUncompletedAction.gameObject);
			UnityUIHelper.HidePrefabs(this.TaskUncompletedTakeMeTherePrefab.gameObject);
			UnityUIHelper.HidePrefabs(this.TaskCompletedPrefab.gameObject);

			// UpdateTasks must run before LoadPendingContent: it calls Show on each new container
			// and queues it, and DialogueQuestTaskContainerBase.Load needs the task that Show
			// sets.
			this.UpdateTasks();
			this.OnPreloadCompleted();
			this.LoadPendingContent();
		}

		public override void Clear()
		{
			if (this.TaskGrid != null)
			{
				// Each child container's Clear runs before DestroyChildren removes the row
				// objects.
				var gridChildCount = this.TaskGrid.transform.childCount;
				for (var gridChildIndex = 0; gridChildIndex < gridChildCount; gridChildIndex++)
				{
					var item = this.TaskGrid.transform.GetChild(gridChildIndex).FindComponent<ApplicationViewMonoBehaviour.DialogueQuestTaskContainerBase>(true);
					item.Clear();
				}

				this.TaskGrid.DestroyChildren();
			}

			base.Clear();
		}

		/// <summary>
		/// Any event rebuilds the whole task grid from the current questItem and offerItems, then
		/// loads the newly queued containers.
		/// </summary>
		public override void TriggerEvent(ViewEventArguments eventArgs)
		{
			base.TriggerEvent(eventArgs);
			this.UpdateTasks();
			this.LoadPendingContent();
		}

		#endregion

		#region Methods

		private void UpdateTasks()
		{
			if (this.TaskGrid != null)
			{
				this.TaskGrid.DestroyChildren();

				var createdGameObjects = new List<GameObject>();
				Int32 index = 0;

				foreach (TaskDefinition task in this.questItem.Definition.QuestObserveTasks)
				{
					// Yields null when no dictionary is set or the task has no entry, so
					// CreateProgressItem falls through to the plain uncompleted row.
					var offerItem = this.offerItems == null || !this.offerItems.ContainsKey(task) ? null : this.offerItems[task];
					var offerGameObject = this.CreateProgressItem(task, offerItem);

					// Rows are named with the running index 0, 1, 2… in QuestObserveTasks order.
					offerGameObject.name = string.Format(UnityConstants.GameObject_Child_Format_D, index++);

					var viewQuestTask = new ViewQuestTaskEntity(this.questItem, task, offerItem);
					var dialogueQuestTaskContainerBase = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueQuestTaskContainerBase>(offerGameObject, true);
					// Show only stores the entity; the container reads it later, when
					// LoadPendingContent loads it.
					dialogueQuestTaskContainerBase.Show(viewQuestTask);

					this.PendingLoadContent.Add(dialogueQuestTaskContainerBase);

					offerGameObject.SetActive(true);
					createdGameObjects.Add(offerGameObject);
				}

				// Let the TaskGrid reposition its child objects (which aren't at all asynchronously positioned).
				this.TaskGrid.Reposition();

				// Update the widget visuals (which are being hidden by the parent's panel clipping).
				foreach (GameObject gameObject in createdGameObjects)
				{
					UIWidget widget = gameObject.GetComponentInChildren<UIWidget>();
					if (null != widget && null != widget.panel)
					{
						widget.panel.Refresh();
					}
				}
			}
		}

		/// <summary>
		/// Picks a template by the first match: done, then take-me-there, then offer with state OK,
		/// then offer in any other state, then plain. For example, an unfinished task with Shop and
		/// Category set gets the take-me-there row even if it also has an offer.
		/// </summary>
		private GameObject CreateProgressItem(TaskDefinition task, OfferItem offerItem)
		{
			var tsk = new ViewQuestTaskEntity(this.questItem, task, offerItem);

			// A task counts as done if its id is in FinishedTaskIdsList, if the quest is periodic
			// and the task matches against QuestFinishedCount, or if it matches against the
			// model's TimeStamp.
			if (this.questItem.FinishedTaskIdsList.Contains(task.Id) ||
				(this.questItem.IsPeriodic && task.MatchesItem(this.ViewProxy.ModelProxy, this.questItem.QuestFinishedCount)) ||
				task.MatchesItem(this.ViewProxy.ModelProxy, this.ViewProxy.ModelProxy.TimeStamp)
			)
			{
				return UnityUIHelper.CreateChild(TaskGrid.gameObject, TaskCompletedPrefab.gameObject, false);
			}
			else if (this.IsTakeMeThereActive(task))
			{
				return UnityUIHelper.CreateChild(TaskGrid.gameObject, TaskUncompletedTakeMeTherePrefab.gameObject, false);
			}
			else if (tsk.HasOffer)
			{
				if (tsk.Offer.State == OfferState.OK)
				{
					return UnityUIHelper.CreateChild(TaskGrid.gameObject, TaskUncompletedAction.gameObject, false);
				}
				else
				{
					return UnityUIHelper.CreateChild(TaskGrid.gameObject, TaskUncompletedInactivePrefab.gameObject, false);
				}
			}
			else
			{
				return UnityUIHelper.CreateChild(TaskGrid.gameObject, TaskUncompletedPrefab.gameObject, false);
			}
		}

		/// <summary>
		/// True only when both Shop and Category are set on the task.
		/// </summary>
		private Boolean IsTakeMeThereActive(TaskDefinition task)
		{
			return
				null != task.Shop &&
				null != task.Category;
		}

		#endregion

		#region IUnityQuestTaskOffersProcessor Members

		/// <summary>
		/// Keeps the dictionary reference; rows change only on the next UpdateTasks, which runs
		/// from Load or TriggerEvent.
		/// </summary>
		public void UpdateInfo(Dictionary<TaskDefinition, OfferItem> offerItems)
		{
			this.offerItems = offerItems;
		}

		#endregion
	}

	#endregion

	#region DialogueQuestItemSimpleBase [ Abstract ]

	public abstract class DialogueQuestItemSimpleBase : ApplicationViewMonoBehaviour.DialogueQuestItemBase
	{
		#region Fields

		/// <summary>
		/// Text chunks still to be shown, one per SelectCategory event; null after Clear.
		/// </summary>
		private IList<String> dialogueSequenceTags;

		#endregion

		#region LifeViewMonoBehaviour.DialogueBase Members

		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);

			this.OnPreloadCompleted();
			// The formatted long description is wrapped in LogChunks with 100 and copied into a
			// list; RemoveAt(0) then drops its first element, so the list must hold at least one
			// entry or the call throws.
			this.dialogueSequenceTags = new List<String>(new Common.Maintain.Logger.LogChunks(this.ViewProxy.I18n.Format(this.questItem.Definition.LongDescription, this.I18nPlaceholders), 100));
			this.dialogueSequenceTags.RemoveAt(0);

			this.LoadPendingContent();
		}

		public override void Clear()
		{
			this.dialogueSequenceTags = null;

			base.Clear();
		}

		/// <summary>
		/// For example, with three chunks, Load drops the first; the next two SelectCategory events
		/// show the second and third, and the one after that goes to base.TriggerEvent.
		/// </summary>
		public override void TriggerEvent(ViewEventArguments eventArgs)
		{
			var action = eventArgs.Action;
			switch (action)
			{
				case ViewEventAction.SelectCategory:
				{
					// The list is read here, so SelectCategory needs Load to have run since the
					// last Clear.
					if (0 < this.dialogueSequenceTags.Count)
					{
						var dialogueSequenceTag = this.dialogueSequenceTags[0];
						{
							// The chunk goes into the TagDescription placeholder, and every
							// WidgetLabelBase below this object is refreshed so the new text
							// shows.
							this.I18nPlaceholders.Add(this.TagDescription, dialogueSequenceTag.ToI18nPlaceholder());

							var widgetLabels = UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true);
							foreach (var widgetLabel in widgetLabels)
							{
								widgetLabel.Refresh();
							}
						}
						// The shown chunk is dropped, so the next event takes the following one.
						this.dialogueSequenceTags.RemoveAt(0);
					}
					else
					{
						base.TriggerEvent(eventArgs);
					}
				}
				break;
				default:
				{
					base.TriggerEvent(eventArgs);
				}
				break;
			}
		}

		#endregion
	}

	#endregion

	#region DialogueQuestTaskContainerBase [ Abstract ]

	public abstract class DialogueQuestTaskContainerBase : LifeViewMonoBehaviour.DialogueBase
	{
		#region Fields

		/// <summary>
		/// Set by Show before Load; Load dereferences it with no null check.
		/// </summary>
		private ViewQuestTaskEntity task;

		#endregion

		#region LifeViewMonoBehaviour.DialogueBase Members

		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);

			this.I18nPlaceholders.Add(UnityConstants.TextTag_Description, this.task.QuestTask.LongDescription.ToI18nPlaceholder());
			// With an offer, the amount placeholders come from its first resource invoice; without
			// one, they come from the task's progress and MinimumAmount.
			if (this.task.HasOffer)
			{
				IEnumerable<ChargeInvoice> invoices = this.task.Offer.Invoices;
				// If no invoice has a ResourceDefinition fee, none of the amount placeholders or
				// sprites are set.
				var invoice = invoices.FirstOrDefault(DialogueQuestTaskContainerBase.ItemHasValue);
				if (null != invoice)
				{
					// The sprite amount is the lesser of fee and stock, e.g. fee 50 and stock 30
					// give 30, while AmountWithFee stays 50.
					this.I18nPlaceholders.Add(UnityConstants.TextTag_SpriteAmount, Math.Min(invoice.TotalFeeAmount, invoice.TotalStockAmount));
					this.I18nPlaceholders.Add(UnityConstants.TextTag_AmountWithFee, invoice.TotalFeeAmount);

					var widgetSprites = UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSpriteBase>(this, true);
					foreach (var widgetSprite in widgetSprites)
					{
						// Every WidgetSpriteBase below this object is refreshed with the fee
						// definition's description.
						widgetSprite.Refresh(invoice.FeeDefinition.Description);
					}
				}
			}
			else
			{
				// GetProgressRequirementValue goes in as the callback that gives the starting
				// value for the task's progress check.
				this.I18nPlaceholders.Add(UnityConstants.TextTag_Amount, task.QuestTask.IsCompleted(this.ViewProxy.ModelProxy, GetProgressRequirementValue));
				this.I18nPlaceholders.Add(UnityConstants.TextTag_MaxAmount, this.task.QuestTask.MinimumAmount);
			}

			var buttonCustomEvent = this.gameObject.FindComponentRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(true);
			if (null != buttonCustomEvent)
			{
				// The task entity is passed to the row's button, if there is one, as its
				// ObjectParameter.
				buttonCustomEvent.ObjectParameter = task;
			}

			this.OnPreloadCompleted();
			this.LoadPendingContent();
		}

		#endregion

		#region Methods

		public void Show(ViewQuestTaskEntity task)
		{
			this.task = task;
		}

		#endregion

		#region Helper

		/// <summary>
		/// Picks invoices whose fee definition is a ResourceDefinition.
		/// </summary>
		private static Boolean ItemHasValue(ChargeInvoice invoice)
		{
			return invoice.FeeDefinition is ResourceDefinition;
		}

		private Int64 GetProgressRequirementValue(TaskDefinition requirement)
		{
			var valueValid = requirement.IsFutureCheck ?? false;

			if (valueValid == false)
			{
				// Int64.MinValue counts all progress, including when IsFutureCheck is null.
				return Int64.MinValue;
			}

			// A future-checked task counts progress from the quest's start.
			return this.task.QuestItem.QuestTimeStart;
		}

		#endregion
	}

	#endregion

	#region DialogueRatingPollBase [ Abstract ]

	public abstract class DialogueRatingPollBase : LifeViewMonoBehaviour.DialogueBase
	{
		#region Fields

		public GameObject WindowPoll;

		public GameObject WindowFeedbackNeutral;

		public GameObject WindowFeedbackNegative;

		public String Feedback { get; private set; }

		public String EMailAddress { get; private set; }

		/// <summary>
		/// Windows switched by ShowWindow; filled in Load, so before Load the Show methods do
		/// nothing.
		/// </summary>
		private readonly List<GameObject> windows = new List<GameObject>();

		#endregion

		#region LifeViewMonoBehaviour.DialogueBase Members

		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);

			this.windows.Add(this.WindowPoll);
			this.windows.Add(this.WindowFeedbackNeutral);
			this.windows.Add(this.WindowFeedbackNegative);

			this.OnPreloadCompleted();
			this.LoadPendingContent();
		}

		public override void Clear()
		{
			base.Clear();
		}

		#endregion

		#region Methods

		public void ShowWindowPoll()
		{
			this.ShowWindow(this.WindowPoll);
		}

		public void ShowWindowFeedbackNeutral()
		{
			this.ShowWindow(this.WindowFeedbackNeutral);
		}

		public void ShowWindowFeedbackNegative()
		{
			this.ShowWindow(this.WindowFeedbackNegative);
		}

		/// <summary>
		/// This method is called by the Unity engine.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public void HandleFeedbackValueChanged()
		{
			// Takes the text of the UIInput that raised the current change notification.
			this.Feedback = UIInput.current.value;
		}

		/// <summary>
		/// This method is called by the Unity engine.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public void HandleEMailAddressChanged()
		{
			this.EMailAddress = UIInput.current.value;
		}

		/// <summary>
		/// Activates only the window equal to activeWindow and deactivates all others; passing null
		/// hides them all.
		/// </summary>
		private void ShowWindow(GameObject activeWindow)
		{
			foreach (var window in this.windows)
			{
				window.SetActive(window == activeWindow);
			}
		}

		#endregion
	}

	#endregion

	#region DialogueRewardCurrencyContainerBase [ Abstract ]

	public abstract class DialogueRewardCurrencyContainerBase : LifeViewMonoBehaviour.DialogueBase
	{
		#region LifeViewMonoBehaviour.DialogueBase Members

		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);

			this.OnPreloadCompleted();
			this.LoadPendingContent();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Must run before Load so the amount and currency icon placeholders are there when the
		/// container loads; PopulateRewards calls it before queuing the container.
		/// </summary>
		internal void Set(RewardDefinition rewardDefinition)
		{
			this.I18nPlaceholders.Add(UnityConstants.TextTag_Amount, rewardDefinition.GainAmount);
			this.I18nPlaceholders.Add(UnityConstants.TextTag_Currency, UnityUIHelper.GetIconString(rewardDefinition.GainDefinition.Description));
		}

		#endregion
	}

	#endregion

	#region DialogueRewardItemContainerBase [ Abstract ]

	public abstract class DialogueRewardItemContainerBase : LifeViewMonoBehaviour.DialogueBase
	{
		#region LifeViewMonoBehaviour.DialogueBase Members

		public override void Load(UnityViewProxy viewProxy)
		{
			base.Load(viewProxy);

			this.OnPreloadCompleted();
			this.LoadPendingContent();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Offers use the localization tag from UnityUIHelper; any other definition uses its own
		/// LongDescription.
		/// </summary>
		internal void Set(RootDefinition rootDefinition)
		{
			if (rootDefinition is OfferDefinition)
				this.I18nPlaceholders.Add(UnityConstants.TextTag_Description, UnityUIHelper.GetOfferLocalizationTag(rootDefinition as OfferDefinition).ToI18nPlaceholder());
			else
				this.I18nPlaceholders.Add(UnityConstants.TextTag_Description, rootDefinition.LongDescription.ToI18nPlaceholder());
		}

		#endregion
	}

	#endregion

	#region DialogueRewardLevelUpBase [ Abstract ]

	public abstract class DialogueRewardLevelUpBase : LifeViewMonoBehaviour.DialogueBase
	{
		#region Fields

		public UIRepositionGrid ItemsGrid;

		public GameObject ItemPrefab;

		public UIRepositionGrid UnlockedItemsGrid;

		public GameObject UnlockedItemPrefab;

		private TaskDefinition taskDefinition;

		/// <summary>
		/// Created by Init only when UnlockedItemsGrid is set; Clear calls Reset on it, so Init
		/// must run before Clear.
		/// </summary>
		private UnityUIHelper.ResetScrollViewHelper resetScrollViewHelper;

		#endregion

		#region Methods

		protected void Init()
		{
			if (this.UnlockedItemsGrid != null)
			{
				this.resetScrollViewHelper = new UnityUIHelper.ResetScrollViewHelper(this.UnlockedItemsGrid.gameObject.FindParentComponent<UIScrollView>(true));
			}
		}

		#endregion

		#region LifeViewMonoBehaviour.DialogueBase Members

		public override void Load(UnityViewProxy viewProxy)
		{
			// Drops queued entries left from an earlier pass, so only the containers built below
			// and the particle containers are loaded.
			this.PendingLoadContent.Clear();

			base.Load(viewProxy);

			// Both Populate methods and the particle search add to PendingLoadContent before the
			// single LoadPendingContent call.
			this.PopulateRewards();
			this.PopulateUnlocked();

			var particleContainers = UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueParticleContainerBase>(this, true);
			this.PendingLoadContent.AddRange(particleContainers);

			this.OnPreloadCompleted();
			this.LoadPendingContent();
		}

		public override void Clear()
		{
			// Particle containers, currency rows, unlocked rows and their info icons are each
			// cleared before their objects are destroyed.
			var particleContainers = UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueParticleContainerBase>(this, true);
			foreach (var particleContainer in particleContainers)
			{
				particleContainer.Clear();
			}

			if (this.ItemsGrid != null)
			{
				var gridChildCount = this.ItemsGrid.transform.childCount;
				for (var gridChildIndex = 0; gridChildIndex < gridChildCount; gridChildIndex++)
				{
					var item = this.ItemsGrid.transform.GetChild(gridChildIndex).FindComponentRecursively<ApplicationViewMonoBehaviour.DialogueRewardCurrencyContainerBase>(true);
					item.Clear();
				}

				this.ItemsGrid.DestroyChildren();
			}

			if (null != this.UnlockedItemsGrid)
			{
				var gridChildCount = this.UnlockedItemsGrid.transform.childCount;
				for (var gridChildIndex = 0; gridChildIndex < gridChildCount; gridChildIndex++)
				{
					var item = this.UnlockedItemsGrid.transform.GetChild(gridChildIndex).FindComponentRecursively<ApplicationViewMonoBehaviour.DialogueRewardItemContainerBase>(true);
					item.Clear();

					var infoIcon = this.UnlockedItemsGrid.transform.GetChild(gridChildIndex).FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(true);
					infoIcon.Clear();
				}

				this.UnlockedItemsGrid.DestroyChildren();

				// Destroy the scroll-view's spring-panel.
				UnityEngine.Object.Destroy(this.UnlockedItemsGrid.gameObject.FindParentComponent<SpringPanel>(true));

				this.resetScrollViewHelper.Reset();
			}

			base.Clear();
		}

		public override void Setup(ViewCustomDataSet unityCustomDataSet)
		{
			// The task whose rewards PopulateRewards lists; without the key, the previous task
			// stays.
			if (unityCustomDataSet.Contains(UnityConstants.Task))
			{
				this.taskDefinition = unityCustomDataSet[UnityConstants.Task] as TaskDefinition;
			}

			base.Setup(unityCustomDataSet);
		}

		protected override void C()
		{
			base.C();
			this.LoadPendingContent();
		}

		#endregion

		#region Helper

		/// <summary>
		/// With no task, the rewards grid stays empty. Campaign definitions are filtered out, and
		/// each other reward gets a currency row that is set, queued for loading and shown.
		/// </summary>
		private void PopulateRewards()
		{
			UnityUIHelper.HidePrefabs(this.ItemPrefab);
			if (null != this.taskDefinition)
			{
				IEnumerable<RewardDefinition> rewardDefinitions = this.taskDefinition.Rewards.A(this.ViewProxy.ModelProxy);
				rewardDefinitions = rewardDefinitions.Where(DialogueRewardLevelUpBase.RewardDefinitionIsNotCampaignDefinition);
				foreach (RewardDefinition item in rewardDefinitions)
				{
					var itemGameObject = UnityUIHelper.CreateChild(this.ItemsGrid.gameObject, this.ItemPrefab, false);

					var dialogueRewardCurrencyContainerBase = itemGameObject.FindComponentRecursively<ApplicationViewMonoBehaviour.DialogueRewardCurrencyContainerBase>(true);
					dialogueRewardCurrencyContainerBase.Set(item);

					this.PendingLoadContent.Add(dialogueRewardCurrencyContainerBase);

					UnityUIHelper.MakePixelPerfect(dialogueRewardCurrencyContainerBase.transform);
					itemGameObject.SetActive(true);
				}

				this.ItemsGrid.Reposition();
			}
		}

		/// <summary>
		/// Lists definitions unlocked at the current progression: not campaigns, having a
		/// progression requirement whose MinimumAmount equals the current amount of its observed
		/// resource, sorted by GroupId and then Family.
		/// </summary>
		private void PopulateUnlocked()
		{
			IEnumerable<RootDefinition> unlockedRootDefinitions =
				this.ViewProxy.ModelProxy.Definitions.Roots.Entries.Where<RootDefinition>(UnlockPredicate)
				.OrderBy<RootDefinition, GroupId>(DialogueRewardLevelUpBase.DefinitionGroupId)
				.ThenBy<RootDefinition, Family>(DialogueRewardLevelUpBase.DefinitionFamily);

			List<RootDefinition> unlockedDefinitions = unlockedRootDefinitions.ToList();

			UnityUIHelper.HidePrefabs(this.UnlockedItemPrefab);
			if (0 < unlockedDefinitions.Count)
			{
				// The two lists are appended together and only after every filter, so index n of
				// infoIconKeys belongs to filteredDefinitions[n].
				var infoIconKeys = new List<String>(unlockedDefinitions.Count);
				var filteredDefinitions = new List<RootDefinition>(unlockedDefinitions.Count);

				foreach (RootDefinition rootDefinition in unlockedDefinitions)
				{
					OfferDefinition offerDefinition = rootDefinition as OfferDefinition;
					if (null != offerDefinition)
					{
						// Among offers, only shop-family offers without a payment id and whose
						// spec is not a resource go on; everything else is dropped before the
						// description check.
						if (offerDefinition.Family != Family.OfferShop || !String.IsNullOrEmpty(offerDefinition.PaymentIdentifier) || offerDefinition.Spec is ResourceDefinition)
						{
							continue;
						}

						// Checks whether the description contains
						// UnityConstants.OfferCategory_Tuto, ignoring case.
						var tuto = rootDefinition.Description.IndexOf(UnityConstants.OfferCategory_Tuto, StringComparison.OrdinalIgnoreCase) != -1;

						// A matching non-Tuto offer is also dropped when some offer passes
						// OfferUnlocked and ModelProxy.b().C(offerDefinition.Spec) is non-null.
						if (tuto == false && offerDefinition.MatchesItem(this.ViewProxy.ModelProxy))
						{
							var unlocked = this.ViewProxy.Definitions.Offers.Entries.FirstOrDefault(DialogueRewardLevelUpBase.OfferUnlocked);
							if (null != unlocked && null != this.ViewProxy.ModelProxy.b().C(offerDefinition.Spec))
							{
								continue;
							}
						}
					}
					else
					{
						// Among non-offers, building-site families, quests and categories are
						// dropped.
						if (rootDefinition.Family == Family.TileObjectBuildingSites || 
						    rootDefinition.Family == Family.TileObjectBuildingSiteStatic ||
						    rootDefinition is QuestDefinition ||
						    rootDefinition is CategoryDefinition)
						{
							continue;
						}
					}

					// Definitions with no description are dropped, since their icon key is built
					// from it.
					if (String.IsNullOrEmpty(rootDefinition.Description))
					{
						continue;
					}

					if (rootDefinition is TileObjectDefinition)
					{
						// Tile objects get a key of the form CachedKey_Icon_Tileobject +
						// description + CachedKey_Icon_End; offers get CachedKey_Icon_Offer +
						// description, with no suffix.
						infoIconKeys.Add(UnityConstants.CachedKey_Icon_Tileobject + rootDefinition.Description + UnityConstants.CachedKey_Icon_End);
					}
					else
					{
						if (rootDefinition is OfferDefinition)
						{
							var tmpOfferDefinition = rootDefinition as OfferDefinition;
							// Offers whose Spec is a tile object are dropped here, after passing
							// every earlier check.
							if (tmpOfferDefinition.Spec is TileObjectDefinition)
							{
								continue;
							}
						}

						infoIconKeys.Add(UnityConstants.CachedKey_Icon_Offer + rootDefinition.Description);
					}

					filteredDefinitions.Add(rootDefinition);
				}

				{
					Int32 index = 0;
					foreach (String infoIconKey in infoIconKeys)
					{
						GameObject itemGameObject = UnityUIHelper.CreateChild(this.UnlockedItemsGrid.gameObject, this.UnlockedItemPrefab, false);

						RootDefinition unlockedDefinition = filteredDefinitions[index];

						var infoIconContainer = itemGameObject.FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(true);
						// The icon container is queued for the parent's LoadPendingContent, while
						// the row container below is set and loaded at once.
						infoIconContainer.Init(infoIconKey);

						this.PendingLoadContent.Add(infoIconContainer);

						UnityBehaviourHelper<ApplicationViewMonoBehaviour.DialogueRewardItemContainerBase>.Call(itemGameObject.transform, delegate(ApplicationViewMonoBehaviour.DialogueRewardItemContainerBase item)
						{
							item.Set(unlockedDefinition);
						});

						UnityBehaviourHelper<ApplicationViewMonoBehaviour.DialogueRewardItemContainerBase>.Call(itemGameObject.transform, delegate(ApplicationViewMonoBehaviour.DialogueRewardItemContainerBase item)
						{
							item.Load(this.ViewProxy);
						});

						itemGameObject.SetActive(true);
						UnityUIHelper.MakePixelPerfect(itemGameObject.transform);

						index++;
					}

					this.UnlockedItemsGrid.Reposition();
				}
			}
		}

		private static Boolean RewardDefinitionIsNotCampaignDefinition(RewardDefinition rewardDefinition)
		{
			return !(rewardDefinition is CampaignDefinition);
		}

		private Boolean UnlockPredicate(RootDefinition definition)
		{
			return !(definition is CampaignDefinition) && definition.Requirements.Any(this.QuestProgressionUnlockRequired);
		}

		private static GroupId DefinitionGroupId(RootDefinition definition)
		{
			// Picks the first group whose ItemType equals the definition's runtime type; First
			// throws when no group matches.
			return definition.Manager.Groups.First(group => group.ItemType == definition.GetType()).GroupId;
		}

		private static Family DefinitionFamily(RootDefinition definition)
		{
			return definition.Family;
		}

		private static Boolean OfferUnlocked(OfferDefinition offerDefinition)
		{
			return offerDefinition.Spec == offerDefinition.Spec && 
					-1 != offerDefinition.Description.IndexOf(UnityConstants.OfferCategory_Tuto, 
					StringComparison.OrdinalIgnoreCase);
		}

		private Boolean QuestProgressionUnlockRequired(RequirementDefinition requirementDefinition)
		{
			// ObserveDefinitions must hold at most one entry, castable to ResourceDefinition, or
			// Cast or SingleOrDefault throws; the requirement counts only when the current amount
			// equals MinimumAmount exactly.
			return
				requirementDefinition.Family == Family.RequirementProgression &&
				requirementDefinition.MinimumAmount == this.ViewProxy.ModelProxy.C().GetItemAmount(requirementDefinition.ObserveDefinitions.Cast<ResourceDefinition>().SingleOrDefault());
		}

		#endregion
	}

	#endregion

	#region DialogueRewardQuestBase [ Abstract ]

	public abstract partial class DialogueRewardQuestBase : ApplicationViewMonoBehaviour.DialogueQuestItemBase
	{
		#region Fields

		public UIRepositionGrid ItemsGrid;

		public GameObject ItemPrefab;

		private UnityUIHelper.ResetScrollViewHelper resetScrollViewHelper;

		#endregion

		#region Methods

		/// <summary>
		/// Builds the scroll-view reset helper for ItemsGrid's parent UIScrollView; without an
		/// ItemsGrid, the helper stays null.
		/// </summary>
		protected void Init()
		{
			if (this.ItemsGrid != null)
			{
				this.resetScrollViewHelper = new UnityUIHelper.ResetScrollViewHelper(this.ItemsGrid.gameObject.FindParentComponent<UIScrollView>(true));
			}
		}

		#endregion
	}

	#endregion

	#endregion
}
