/*
 * Provides reusable behaviour-tree building blocks for the Unity layer: decorators that decide
 * from the event object passed down the tree whether their child composite runs, and a few leaf
 * actions that send view notifications or play audio. Many decorators test only the runtime type
 * of the event, often unwrapping a NotificationEvent to test its Notification payload. Others read
 * a field of that payload, such as an offer's state, a quest's view state or a payment result, and
 * compare it with a value fixed at construction. Many of those value readers cast without a type
 * test, so they expect to sit beneath the matching type-test decorator. Checks with no settings
 * hand a static predicate to the Decorator base, while checks that need constructor arguments
 * override Check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common.Tree;
using Common.Linq;
using Common.Mvc;
using Life;
using Life.Model;
using Life.Unity.View;

namespace Life.Unity.Model.Behaviour
{
	/// <summary>
	/// Holds only nested types and no fields or methods of its own, so it acts as a namespace-like
	/// container for the composites below.
	/// </summary>
	public class GeneralComposites
	{
		#region Decorators

		#region UnityEvent

		/// <summary>
		/// Passes any ViewEventArguments whatever its Action or Parameter; the two decorators below
		/// narrow on those fields and repeat the type test themselves, so they can also be used
		/// without this one above them.
		/// </summary>
		public sealed class IsUnityEventArguments : Decorator
		{
			public IsUnityEventArguments(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			/// <summary>
			/// Static, stateless predicate handed to the base constructor, so one method serves
			/// every instance; an `is` test also accepts subclasses of ViewEventArguments.
			/// </summary>
			private static bool OnEvaluate(object evt)
			{
				return null != evt && evt is ViewEventArguments;
			}
		}

		public sealed class IsUnityEventArgumentAction : Decorator
		{
			/// <summary>
			/// Compared with == in Check, so only the one ViewEventAction given here matches.
			/// </summary>
			private ViewEventAction action;

			public IsUnityEventArgumentAction(ViewEventAction action, Composite<object> child)
				: base(child)
			{
				this.action = action;
			}

			/// <summary>
			/// Overrides Check rather than passing a static predicate because the comparison needs
			/// the instance field action.
			/// </summary>
			protected override bool Check(object evt)
			{
				if (null != evt && evt is ViewEventArguments)
				{
					// The `as` cast cannot yield null here because the `is` test above has already
					// succeeded.
					var ve = evt as ViewEventArguments;
					return ve.Action == this.action;
				}

				return false;
			}
		}


		public sealed class IsViewEventStringParameterAction : Decorator
		{
			/// <summary>
			/// Must be non-null, since Check calls Equals on this field rather than on the event's
			/// value.
			/// </summary>
			private string parameter;

			public IsViewEventStringParameterAction(string parameter, Composite<object> child)
				: base(child)
			{
				this.parameter = parameter;
			}

			protected override bool Check(object evt)
			{
				if (null != evt && evt is ViewEventArguments)
				{
					var eventArgs = evt as ViewEventArguments;
					// string.Equals(object) is an ordinal, case-sensitive comparison; a null or
					// non-string Parameter on the event simply fails the match.
					return this.parameter.Equals(eventArgs.Parameter);
				}

				return false;
			}
		}

		#endregion

		/// <summary>
		/// Matches placement events by type alone and inspects nothing inside the event.
		/// </summary>
		public sealed class IsTileObjectPlaceEvent : Decorator
		{
			public IsTileObjectPlaceEvent(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object evt)
			{
				return (null != evt) && (evt is TileObjectPlaceEvent);
			}
		}

		public sealed class IsInitializeEvent : Decorator
		{
			public IsInitializeEvent(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object evt)
			{
				return null != evt && evt is Life.Model.InitializeEvent;
			}
		}

		public sealed class IsCancelEvent : Decorator
		{
			public IsCancelEvent(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object evt)
			{
				return null != evt && evt is Life.Model.CancelEvent;
			}
		}

		public sealed class IsDestructEvent : Decorator
		{
			public IsDestructEvent(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object evt)
			{
				return null != evt && evt is ViewDestructEvent;
			}
		}

		/// <summary>
		/// Matches only RepresentationLoadedEvent; the decorator below also accepts a view-state
		/// change.
		/// </summary>
		public sealed class IsRepresentationLoadedEventDecorator : Decorator
		{
			public IsRepresentationLoadedEventDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object e)
			{
				return null != e && e is RepresentationLoadedEvent;
			}
		}

		public sealed class IsRepresentationLoadedOrViewStateChangedEventDecorator : Decorator
		{
			public IsRepresentationLoadedOrViewStateChangedEventDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			/// <summary>
			/// Passes for either of two unrelated event types, so one child can react both to first
			/// load and to later view-state changes.
			/// </summary>
			private static bool OnEvaluate(object e)
			{
				if (null != e && e is RepresentationLoadedEvent)
				{
					return true;
				}
				// A RepresentationLoadedEvent has already returned true above; here only a
				// TileObjectBehaviourTreeEvent whose Type is ViewStateChanged passes, any other
				// Type fails, and null fails the `is` test.
				return e is TileObjectBehaviourTreeEvent && TileObjectBehaviourTreeEventType.ViewStateChanged == (e as TileObjectBehaviourTreeEvent).Type;
			}
		}

		public sealed class IsAddTaskEventDecorator : Decorator
		{
			public IsAddTaskEventDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object e)
			{
				return null != e && e is AddTaskEvent;
			}
		}

		public sealed class IsCreateTaskTimerExpiredEventDecorator : Decorator
		{
			public IsCreateTaskTimerExpiredEventDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object e)
			{
				return null != e && e is CreateTaskTimerExpiredEvent;
			}
		}

		public sealed class IsTaskExpiredEventDecorator : Decorator
		{
			public IsTaskExpiredEventDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object e)
			{
				return null != e && e is TaskExpiredEvent;
			}
		}

		public sealed class IsViewStartedNotificationDecorator : Decorator
		{
			public IsViewStartedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				// The `&&` chain casts only after `o is NotificationEvent` succeeded, so any other
				// argument fails instead of throwing; the Notification payload is then type-tested
				// the same way.
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is ViewStartedNotification;
			}
		}

		public sealed class IsCharacterCreatedNotificationDecorator : Decorator
		{
			public IsCharacterCreatedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is CharacterCreatedNotification;
			}
		}

		public sealed class IsIconSelectedNotificationDecorator : Decorator
		{
			public IsIconSelectedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is UnityIngameIconSelectedNotification;
			}
		}

		public sealed class IsUserUpdateItemValueNotificationDecorator : Decorator
		{
			public IsUserUpdateItemValueNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is UserUpdateItemValueNotification;
			}
		}

		/// <summary>
		/// Carries no settings, so the type of interest is hard-coded to PlayfieldItem; compare the
		/// generic IsUserUpdateManagerEntryTypeDecorator further down, which takes the type as T.
		/// </summary>
		public sealed class IsPlayfieldModifiedDecorator : Decorator
		{
			public IsPlayfieldModifiedDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				// Casts without a type test, so o must already be a NotificationEvent carrying a
				// UserUpdateItemValueNotification, as checked by
				// IsUserUpdateItemValueNotificationDecorator placed above this one.
				var notification = (o as NotificationEvent).Notification as UserUpdateItemValueNotification;
				return notification.AffectedItemTypes.Contains(typeof (PlayfieldItem));
			}
		}

		public sealed class IsUpdateItemValueResourceItemDecorator : Decorator
		{
			public IsUpdateItemValueResourceItemDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				// Same precondition as IsPlayfieldModifiedDecorator, testing AffectedItemTypes for
				// ResourceItem instead of PlayfieldItem.
				var notification = (o as NotificationEvent).Notification as UserUpdateItemValueNotification;
				return notification.AffectedItemTypes.Contains(typeof (ResourceItem));
			}
		}

		public sealed class IfElseDecorator : Decorator
		{
			/// <summary>
			/// Wraps a PrioritySelector holding two guarded branches: ifCondition is tried first;
			/// elseCondition is a separate predicate, not the negation of ifCondition, so when
			/// neither holds no branch runs, and callers must pass both.
			/// </summary>
			public IfElseDecorator(Composite<object> ifChild, Composite<object> elseChild, Func<object, bool> ifCondition, Func<object, bool> elseCondition)
				: base(new PrioritySelector(new Decorator(ifCondition, ifChild), new Decorator(elseCondition, elseChild)))
			{
			}
		}

		public sealed class IsQuestTaskFinishedNotificationDecorator : Decorator
		{
			public IsQuestTaskFinishedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is QuestTaskFinishedNotification;
			}
		}

		public sealed class IsQuestViewStateChangedNotificationDecorator : Decorator
		{
			public IsQuestViewStateChangedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is QuestViewStateChangedNotification;
			}
		}

		public sealed class IsChangedQuestPreviousViewStateDecorator : Decorator
		{
			/// <summary>
			/// Compared with the notification's PreviousViewState, the state the quest left, not
			/// the one it entered.
			/// </summary>
			private QuestViewState state;

			public IsChangedQuestPreviousViewStateDecorator(QuestViewState state, Composite<object> child)
				: base(child)
			{
				this.state = state;
			}

			protected override bool Check(object o)
			{
				// Expects a NotificationEvent with a QuestViewStateChangedNotification, as
				// filtered by IsQuestViewStateChangedNotificationDecorator; no type test happens
				// here.
				var notification = (o as NotificationEvent).Notification as QuestViewStateChangedNotification;
				return this.state == notification.PreviousViewState;
			}
		}

		public sealed class IsNotChangedQuestPreviousViewStateDecorator : Decorator
		{
			private QuestViewState state;

			public IsNotChangedQuestPreviousViewStateDecorator(QuestViewState state, Composite<object> child)
				: base(child)
			{
				this.state = state;
			}

			protected override bool Check(object o)
			{
				var notification = (o as NotificationEvent).Notification as QuestViewStateChangedNotification;
				// Exact complement of IsChangedQuestPreviousViewStateDecorator for the same state
				// and notification: for any one event exactly one of the two passes.
				return this.state != notification.PreviousViewState;
			}
		}

		public sealed class IsChangedQuestViewStateDecorator : Decorator
		{
			private QuestViewState state;

			public IsChangedQuestViewStateDecorator(QuestViewState state, Composite<object> child)
				: base(child)
			{
				this.state = state;
			}

			protected override bool Check(object o)
			{
				var notification = (o as NotificationEvent).Notification as QuestViewStateChangedNotification;
				// Reads the quest item's current State, so this matches the state entered, whereas
				// the two decorators above match the state left.
				return this.state == notification.QuestItem.State;
			}
		}

		public sealed class IsChangedQuestFamilyDecorator : Decorator
		{
			/// <summary>
			/// The set of quest families accepted; a match with any one entry passes.
			/// </summary>
			private Family[] families;

			public IsChangedQuestFamilyDecorator(Family[] families, Composite<object> child)
				: base(child)
			{
				this.families = families;
			}

			protected override bool Check(object o)
			{
				var notification = (o as NotificationEvent).Notification as QuestViewStateChangedNotification;
				// Compares each listed family with the Family of the changed quest's definition.
				return this.families.Any(family => family == notification.QuestItem.Definition.Family);
			}
		}

		public sealed class HasChangedQuestOutroDecorator : Decorator
		{
			public HasChangedQuestOutroDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				var notification = (o as NotificationEvent).Notification as QuestViewStateChangedNotification;
				// Passes only when the quest definition has a non-null, non-empty outro
				// localization tag, so a child that shows an outro runs only for quests that
				// define one.
				return ! string.IsNullOrEmpty(notification.QuestItem.Definition.QuestLocalizationOutroTag);
			}
		}

		public sealed class IsOfferExecutedNotificationDecorator : Decorator
		{
			public IsOfferExecutedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is OfferExecutedNotification;
			}
		}

		public sealed class IsSocialPublishedNotificationDecorator : Decorator
		{
			public IsSocialPublishedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is SocialPublishedNotification;
			}
		}

		public sealed class IsSocialPublishedNotificationResultDecorator : Decorator
		{
			/// <summary>
			/// true selects success, false selects any non-success result.
			/// </summary>
			private bool result;

			public IsSocialPublishedNotificationResultDecorator(bool result, Composite<object> child)
				: base(child)
			{
				this.result = result;
			}

			protected override bool Check(object o)
			{
				// Turns the published result into a bool (Success or not) and compares it with the
				// stored flag: with result = true only Success passes; with result = false every
				// other SocialResult passes.
				return this.result == (((o as NotificationEvent).Notification as SocialPublishedNotification).Result == SocialResult.Success);
			}
		}

		public sealed class OpenPromptAction : TreeAction
		{
			/// <summary>
			/// Provides the view proxy whose view receives the notification and which is also
			/// handed to the prompt component.
			/// </summary>
			private IFacadeBehaviour behaviour;
			private string asset;
			private string icon;

			public OpenPromptAction(IFacadeBehaviour behaviour, string asset, string icon)
			{
				this.behaviour = behaviour;
				this.asset = asset;
				this.icon = icon;
			}

			/// <summary>
			/// Builds a fresh UnityPromptSimpleViewComponent from the stored asset and icon plus
			/// the behaviour's ViewProxy, with null for its first argument and for the
			/// notification's second, and pushes it to the observers of the proxy's view on every
			/// run.
			/// </summary>
			protected override void Execute(object o)
			{
				this.behaviour.ViewProxy.View.NotifyObservers(
					new UnityOpenPromptNotification(
						new UnityPromptSimpleViewComponent(
							null,
							this.behaviour.ViewProxy,
							this.asset,
							this.icon
						),
						null
					)
				);
			}
		}

		public sealed class IsAnyCampaignRunningDecorator : Decorator
		{
			/// <summary>
			/// Source of all campaign definitions scanned by Check.
			/// </summary>
			private DefinitionManager definitionManager;
			/// <summary>
			/// Only campaigns whose Id appears here are considered; this sequence is searched again
			/// for every definition, on every evaluation.
			/// </summary>
			private IEnumerable<uint> campaignIds;
			private ItemManager itemManager;

			public IsAnyCampaignRunningDecorator(DefinitionManager definitionManager, ItemManager itemManager, IEnumerable<uint> campaignIds, Composite<object> child)
				: base(child)
			{
				this.definitionManager = definitionManager;
				this.campaignIds = campaignIds;
				this.itemManager = itemManager;
			}

			protected override bool Check(object o)
			{
				// Ignores the event object entirely: passes when at least one campaign definition
				// both has an Id in campaignIds and reports IsActive for the stored itemManager,
				// so the result can change over time for the same event.
				return
					this.definitionManager.Campaigns.Entries.Any(
					campaignDefinition => this.campaignIds.Contains(campaignDefinition.Id) && campaignDefinition.IsActive(this.itemManager)
				);
			}

		}

		#region DerivedNotification

		public sealed class IsCustomEventDecorator : Decorator
		{
			public IsCustomEventDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				// Matches the generic custom-event notification; the three decorators below read
				// its Event, Parameter and ObjectParameters without a type test of their own.
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is UnityDefaultCustomEventNotification;
			}
		}

		public sealed class IsCustomEventNameDecorator : Decorator
		{
			private ViewEventAction evt;

			public IsCustomEventNameDecorator(ViewEventAction evt, Composite<object> child)
				: base(child)
			{
				this.evt = evt;
			}

			protected override bool Check(object o)
			{
				// Compares the notification's Event with the stored ViewEventAction using ==.
				return this.evt == ((o as NotificationEvent).Notification as UnityDefaultCustomEventNotification).Event;
			}
		}

		public sealed class IsCustomEventParameterDecorator : Decorator
		{
			private string parameter;

			public IsCustomEventParameterDecorator(string parameter, Composite<object> child)
				: base(child)
			{
				this.parameter = parameter;
			}

			protected override bool Check(object o)
			{
				// Equals is called on the stored string, so the constructor needs a non-null
				// parameter; a null Parameter on the notification just fails.
				return this.parameter.Equals(((o as NotificationEvent).Notification as UnityDefaultCustomEventNotification).Parameter);
			}
		}

		public sealed class IsCustomEventArgumentOfTypeDecorator : Decorator
		{
			private Type type;

			public IsCustomEventArgumentOfTypeDecorator(Type type, Composite<object> child)
				: base(child)
			{
				this.type = type;
			}

			protected override bool Check(object o)
			{
				var notification = (o as NotificationEvent).Notification as UnityDefaultCustomEventNotification;
				// Needs ObjectParameters to be non-null and to hold exactly one element whose
				// runtime type is the stored type or is assignable to it; for example, with type
				// set to a base class, a single instance of a subclass passes, while two
				// parameters fail even if both match.
				return notification.ObjectParameters != null && notification.ObjectParameters.Length == 1 && (notification.ObjectParameters[0].GetType() == this.type || this.type.IsAssignableFrom(notification.ObjectParameters[0].GetType()));
			}
		}

		public sealed class IsFocusListChangedDecorator : Decorator
		{
			public IsFocusListChangedDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is PlayfieldFocusListChangedNotification;
			}
		}

		public sealed class IsPlayfieldZoneSelectedEventDecorator : Decorator
		{
			public IsPlayfieldZoneSelectedEventDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				// Tests the event itself, not a NotificationEvent payload.
				return null != o && o is PlayfieldZoneSelectedEvent;
			}
		}

		public sealed class IsViewStateChangedNotificationDecorator : Decorator
		{
			public IsViewStateChangedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is PlayfieldTileObjectViewStateChangedNotification;
			}
		}

		public sealed class IsActionStateChangedNotificationDecorator : Decorator
		{
			public IsActionStateChangedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				// Type filter that IsChangedActionStateDecorator expects above it.
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is PlayfieldTileObjectActionStateChangedNotification;
			}
		}

		public sealed class IsOfferCreatedNotificationDecorator : Decorator
		{
			public IsOfferCreatedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is OfferCreatedNotification;
			}
		}

		public sealed class HaveCreatedOfferItemsNoBailmentChargesDecorator : Decorator
		{
			public HaveCreatedOfferItemsNoBailmentChargesDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				var notification = (o as NotificationEvent).Notification as OfferCreatedNotification;
				// Passes as soon as one offer item yields, from its Definition's d(), an element
				// whose Family differs from ChargeBailment; offer items with no such element do
				// not block the match.
				return notification.OfferItems.Any(offerItem => offerItem.Definition.d().Any(charge => ! Family.ChargeBailment.Equals(charge.Family)));
			}
		}

		public sealed class IsCreatedOfferStateDecorator : Decorator
		{
			private OfferState state;

			public IsCreatedOfferStateDecorator(OfferState state, Composite<object> child)
				: base(child)
			{
				this.state = state;
			}

			protected override bool Check(object o)
			{
				var notification = (o as NotificationEvent).Notification as OfferCreatedNotification;
				// Reads only the first offer item in enumeration order; the others are ignored.
				var itemIterator = notification.OfferItems.GetEnumerator();
				// If OfferItems is empty MoveNext returns false and the check fails without
				// touching Current.
				return itemIterator.MoveNext() && this.state == itemIterator.Current.State;
			}
		}

		public sealed class CreatedOfferContainsDeficienciesDecorator : Decorator
		{
			/// <summary>
			/// Asset names that count as currency for the deficiency test; an underflowing invoice
			/// for any other asset does not trigger a match.
			/// </summary>
			private string[] currencyAssets;

			public CreatedOfferContainsDeficienciesDecorator(string[] currencyAssets, Composite<object> child)
				: base(child)
			{
				this.currencyAssets = currencyAssets;
			}

			protected override bool Check(object o)
			{
				ICollection<OfferItem> offerItems = ((o as NotificationEvent).Notification as OfferCreatedNotification).OfferItems;
				// Looks only at the first created offer item and passes if any of its invoices has
				// Underflow set and a fee asset in currencyAssets; with currencyAssets {"A"}, an
				// underflowing invoice for "B" does not count, but one for "A" does.
				return offerItems.First().Invoices.Any(invoice => invoice.Underflow && this.currencyAssets.Any(u => u == invoice.FeeDefinition.Asset));
			}
		}

		public sealed class ExecuteOfferEventContainsDeficienciesDecorator : Decorator
		{
			private string[] currencyAssets;

			public ExecuteOfferEventContainsDeficienciesDecorator(string[] currencyAssets, Composite<object> child)
				: base(child)
			{
				this.currencyAssets = currencyAssets;
			}

			protected override bool Check(object o)
			{
				// Same deficiency test as CreatedOfferContainsDeficienciesDecorator, but the offer
				// item comes straight from an ExecuteOfferEvent rather than from a notification.
				OfferItem offerItem = (o as ExecuteOfferEvent).OfferItem;
				return offerItem.Invoices.Any(invoice => invoice.Underflow && this.currencyAssets.Any(u => u == invoice.FeeDefinition.Asset));
			}
		}

		public sealed class IsOfferUpdatedNotificationDecorator : Decorator
		{
			public IsOfferUpdatedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is OfferUpdatedNotification;
			}
		}

		public sealed class IsExecuteOfferEventStateDecorator : Decorator
		{
			private OfferState state;

			public IsExecuteOfferEventStateDecorator(OfferState state, Composite<object> child)
				: base(child)
			{
				this.state = state;
			}

			protected override bool Check(object o)
			{
				// Expects o to be an ExecuteOfferEvent, as filtered by IsExecuteOfferEvent.
				return this.state == (o as ExecuteOfferEvent).OfferItem.State;
			}
		}

		public sealed class IsCreateOfferItemsEvent : Decorator
		{
			public IsCreateOfferItemsEvent(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is CreateOfferItemsEvent;
			}
		}

		public sealed class IsCreateOfferItemsEmptyDecorator : Decorator
		{
			public IsCreateOfferItemsEmptyDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				// Expects a CreateOfferItemsEvent, as filtered by IsCreateOfferItemsEvent; passes
				// when its OfferDefinitions holds no entries.
				return 0 == (o as CreateOfferItemsEvent).OfferDefinitions.Count();
			}
		}

		public sealed class IsExecuteOfferEvent : Decorator
		{
			public IsExecuteOfferEvent(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is ExecuteOfferEvent;
			}
		}

		public sealed class IsUpdatedOfferStateDecorator : Decorator
		{
			private OfferState state;

			public IsUpdatedOfferStateDecorator(OfferState state, Composite<object> child)
				: base(child)
			{
				this.state = state;
			}

			protected override bool Check(object o)
			{
				var notification = (o as NotificationEvent).Notification as OfferUpdatedNotification;
				// Expects a NotificationEvent with an OfferUpdatedNotification, as filtered by
				// IsOfferUpdatedNotificationDecorator.
				return this.state == notification.OfferItem.State;
			}
		}

		/// <summary>
		/// Passes when the updated offer is in state LimitExceeded.
		/// </summary>
		public sealed class IsUpdatedOfferExceedsLimitDecorator : Decorator
		{
			public IsUpdatedOfferExceedsLimitDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				var notification = (o as NotificationEvent).Notification as OfferUpdatedNotification;
				// Same comparison as IsUpdatedOfferStateDecorator with the state fixed, so it
				// needs no constructor argument.
				return OfferState.LimitExceeded == notification.OfferItem.State;
			}
		}

		public sealed class UpdatedOfferContainsDeficienciesDecorator : Decorator
		{
			private string[] currencyAssets;

			public UpdatedOfferContainsDeficienciesDecorator(string[] currencyAssets, Composite<object> child)
				: base(child)
			{
				this.currencyAssets = currencyAssets;
			}

			protected override bool Check(object o)
			{
				OfferItem offerItem = ((o as NotificationEvent).Notification as OfferUpdatedNotification).OfferItem;
				// Same deficiency rule as the created-offer variant, applied to the one updated
				// offer item.
				return offerItem.Invoices.Any(invoice => invoice.Underflow && this.currencyAssets.Any(u => u == invoice.FeeDefinition.Asset));
			}
		}

		public sealed class IsViewEventOfferStateDecorator : Decorator
		{
			private OfferState state;

			public IsViewEventOfferStateDecorator(OfferState state, Composite<object> child)
				: base(child)
			{
				this.state = state;
			}

			protected override bool Check(object o)
			{
				// The view-event decorators below expect ViewEventArguments whose ObjectParameter
				// holds an OfferItem.
				OfferItem offerItem = (o as ViewEventArguments).ObjectParameter as OfferItem;
				return this.state == offerItem.State;
			}
		}

		public sealed class IsViewEventOfferTileObjectDecorator : Decorator
		{
			public IsViewEventOfferTileObjectDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				OfferItem offerItem = (o as ViewEventArguments).ObjectParameter as OfferItem;
				// Passes when Definition.B() returns a TileObjectDefinition or a subclass; a null
				// result fails the `is` test.
				return offerItem.Definition.B() is TileObjectDefinition;
			}
		}

		public sealed class IsViewEventOfferDefinitionIdDecorator : Decorator
		{
			private uint[] ids;

			public IsViewEventOfferDefinitionIdDecorator(uint[] ids, Composite<object> child)
				: base(child)
			{
				this.ids = ids;
			}

			protected override bool Check(object o)
			{
				OfferItem offerItem = (o as ViewEventArguments).ObjectParameter as OfferItem;
				// Passes when the offer definition's Id equals any entry in ids.
				return this.ids.Any(id => id == offerItem.Definition.Id);
			}
		}

		public sealed class HasViewEventOfferOwnerDefinitionIdDecorator : Decorator
		{
			private uint offerOwnerDefinitionId;

			public HasViewEventOfferOwnerDefinitionIdDecorator(uint offerOwnerDefinitionId, Composite<object> child)
				: base(child)
			{
				this.offerOwnerDefinitionId = offerOwnerDefinitionId;
			}

			protected override bool Check(object o)
			{
				OfferItem offerItem = (o as ViewEventArguments).ObjectParameter as OfferItem;
				// Passes when any element returned by the offer definition's c() has an Id equal
				// to the stored value.
				return offerItem.Definition.c().Any(v => v.Id == this.offerOwnerDefinitionId);
			}
		}

		public sealed class ViewEventOfferContainsDeficienciesDecorator : Decorator
		{
			private string[] currencyAssets;

			public ViewEventOfferContainsDeficienciesDecorator(string[] currencyAssets, Composite<object> child)
				: base(child)
			{
				this.currencyAssets = currencyAssets;
			}

			protected override bool Check(object o)
			{
				OfferItem offerItem = (o as ViewEventArguments).ObjectParameter as OfferItem;
				// Same deficiency rule again, with the offer item taken from the view event's
				// ObjectParameter.
				return offerItem.Invoices.Any(invoice => invoice.Underflow && this.currencyAssets.Any(u => u == invoice.FeeDefinition.Asset));
			}
		}

		public sealed class IsUserUpdateManagerEntryNotificationDecorator : Decorator
		{
			public IsUserUpdateManagerEntryNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is UserUpdateManagerEntryNotification;
			}
		}

		/// <summary>
		/// Abstract and generic so each subclass fixes the item type to look for by choosing T; the
		/// static predicate exists separately for each closed generic type, so typeof(T) differs
		/// per subclass.
		/// </summary>
		public abstract class IsUserUpdateManagerEntryTypeDecorator<T> : Decorator where T : RootItem
		{
			protected IsUserUpdateManagerEntryTypeDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				var notification = (o as NotificationEvent).Notification as UserUpdateManagerEntryNotification;
				// Expects a NotificationEvent with a UserUpdateManagerEntryNotification, as
				// filtered by IsUserUpdateManagerEntryNotificationDecorator.
				return notification.AffectedItemTypes.Contains(typeof (T));
			}
		}

		/// <summary>
		/// Closes the generic check over PlayfieldZoneItem; other item types need another subclass
		/// like this one.
		/// </summary>
		public sealed class IsUserUpdateManagerEntryPlayfieldZoneDecorator : IsUserUpdateManagerEntryTypeDecorator<PlayfieldZoneItem>
		{
			public IsUserUpdateManagerEntryPlayfieldZoneDecorator(Composite<object> child) : base(child)
			{
			}
		}

		public sealed class IsUserRewardedNotificationDecorator : Decorator
		{
			public IsUserRewardedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is UserRewardedNotification;
			}
		}

		public sealed class IsDisplayObjectChangedNotificationDecorator : Decorator
		{
			public IsDisplayObjectChangedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is UnityDisplayObjectChangedNotification;
			}
		}

		public sealed class IsChangedActionStateDecorator : Decorator
		{
			private TileObjectActionState actionState;

			public IsChangedActionStateDecorator(TileObjectActionState actionState, Composite<object> child)
				: base(child)
			{
				this.actionState = actionState;
			}

			protected override bool Check(object o)
			{
				// Compares with the tile object's ActionState after the change; expects the filter
				// of IsActionStateChangedNotificationDecorator above it.
				return this.actionState == ((o as NotificationEvent).Notification as PlayfieldTileObjectActionStateChangedNotification).TileObjectItem.ActionState;
			}
		}

		public sealed class IsPaymentRetrievedNotificationDecorator : Decorator
		{
			public IsPaymentRetrievedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is PaymentRetrievedNotification;
			}
		}

		public sealed class IsPaymentRetrievedResultDecorator : Decorator
		{
			private PaymentResult result;

			public IsPaymentRetrievedResultDecorator(PaymentResult result, Composite<object> child)
				: base(child)
			{
				this.result = result;
			}

			protected override bool Check(object o)
			{
				// Expects a PaymentRetrievedNotification under a NotificationEvent, as filtered by
				// IsPaymentRetrievedNotificationDecorator.
				return this.result == ((o as NotificationEvent).Notification as PaymentRetrievedNotification).Result;
			}
		}

		public sealed class IsPaymentPurchasedNotificationDecorator : Decorator
		{
			public IsPaymentPurchasedNotificationDecorator(Composite<object> child)
				: base(OnEvaluate, child)
			{
			}

			private static bool OnEvaluate(object o)
			{
				return null != o && o is NotificationEvent && (o as NotificationEvent).Notification is PaymentPurchasedNotification;
			}
		}

		public sealed class IsPaymentPurchasedResultDecorator : Decorator
		{
			private PaymentResult result;

			public IsPaymentPurchasedResultDecorator(PaymentResult result, Composite<object> child)
				: base(child)
			{
				this.result = result;
			}

			protected override bool Check(object o)
			{
				// Same as the retrieved-result check, for PaymentPurchasedNotification.
				return this.result == ((o as NotificationEvent).Notification as PaymentPurchasedNotification).Result;
			}
		}

		#endregion

		#endregion

		#region Actions

		public sealed class AudioPlayGroupAction : TreeAction
		{
			private IFacadeBehaviour behaviour;
			private string id;

			/// <summary>
			/// Takes the sound id first and the behaviour second, the reverse of OpenPromptAction's
			/// argument order.
			/// </summary>
			public AudioPlayGroupAction(string id, IFacadeBehaviour behaviour)
			{
				this.behaviour = behaviour;
				this.id = id;
			}

			protected override void Execute(object o)
			{
				// Plays the stored id through the behaviour's view proxy audio manager; the event
				// object is ignored.
				this.behaviour.ViewProxy.AudioManager.PlaySound(id);
			}
		}

		/// <summary>
		/// Leaf whose action does nothing, for tree slots that require a TreeAction where no work
		/// is wanted.
		/// </summary>
		public sealed class EmptyAction : TreeAction
		{
			public EmptyAction()
				: base(OnAction)
			{
			}

			/// <summary>
			/// Static and empty, so the same method serves every instance.
			/// </summary>
			private static void OnAction(object o)
			{
				//No Action
			}
		}

		public sealed class TileObjectEditDisableAction : TreeAction
		{
			private IViewBehaviour behaviour;

			public TileObjectEditDisableAction(IViewBehaviour behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object o)
			{
				// Sends a new disable notification to the view's observers each time; the event
				// object is ignored.
				this.behaviour.View.NotifyObservers(new UnityTileObjectEditDisableNotification());
			}
		}

		public sealed class TileObjectEditEnableAction : TreeAction
		{
			private IViewBehaviour behaviour;

			public TileObjectEditEnableAction(IViewBehaviour behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object o)
			{
				// Counterpart of TileObjectEditDisableAction, sending the enable notification
				// through the same view.
				this.behaviour.View.NotifyObservers(new UnityTileObjectEditEnableNotification());
			}
		}

		#endregion
	}
}
