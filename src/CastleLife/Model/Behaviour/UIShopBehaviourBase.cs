/*
 * Builds a shop screen's behaviour tree from reusable nested nodes that share the state of one
 * UIShopBehaviourBase instance. Decorators, choices and conditions test the tree's context object,
 * and actions respond by changing that state, calling the shop mediator, notifying the view or
 * sending a notification through the controller. Contexts come in two shapes: a NotificationEvent
 * wrapping a model notification, or a ViewEventArguments from the view, usually with the selected
 * object as the first element of an object[] ObjectParameter. The mediator and inherence must be
 * set through the A overloads before most nodes run, because they reach the view, controller,
 * facade and owner through them. CreateOfferListAction stores the visible categories under the
 * inherence in the mediator's SelectedCategoryIndexs, and OpenCategoryAction later reads that list
 * back.
 */
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Life.Unity.View;
using System.Collections.Generic;
using CastleLife.View;
using Common.Linq;
using Common.Mvc;
using Common.Tree;

namespace CastleLife.Model.Behaviour
{
	/// <summary>
	/// Subclasses supply the tree through CreateBehaviour, and the nested node types below take
	/// this instance in their constructors, so every node in one tree reads and writes the same
	/// four fields.
	/// </summary>
	public abstract class UIShopBehaviourBase : IViewBehaviour
	{
		/// <summary>
		/// The mediator is the source of the view, the controller and the facade for every action,
		/// so it must be assigned through A(UnityShopMediator) before the view or any action is
		/// used.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private UnityShopMediator mediator;
		/// <summary>
		/// The inherence is the owner that the owner decorators compare against, the owner stamped
		/// on outgoing offer and payment notifications, and the key under which visible categories
		/// are stored in the mediator.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private InherenceDefinition inherence;
		/// <summary>
		/// SetActiveCategoryAction writes the category; HasMultipleCategoriesChoice and
		/// OpenCategoryAction read it.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private CategoryDefinition category;
		/// <summary>
		/// The offers stay null unless the latest category event carried an OfferDefinition[] as
		/// its second argument.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private OfferDefinition[] offers;
		
		public abstract Composite<object> CreateBehaviour();
		
		/// <summary>
		/// The explicit interface member forwards to A(), so the view is fetched from the current
		/// mediator each time it is read, not cached.
		/// </summary>
		IView IViewBehaviour.View { get { return A(); } }

		public IView A()
		{
			// The cast to CustomMediator<UnityShopMediator> is what exposes GetView; a call before
			// the mediator is assigned has no mediator to use.
			return ((CustomMediator<UnityShopMediator>) B()).GetView();
		}
		
		public UnityShopMediator B() {
			return mediator;
		}
		/// <summary>
		/// The setters are all overloads of A, chosen by argument type, so passing a null literal
		/// needs a cast, as SetActiveCategoryAction does with (OfferDefinition[]) null.
		/// </summary>
		public void A(UnityShopMediator value) {
			mediator = value;
		}
		
		public InherenceDefinition b() {
			return inherence;
		}
		public void A(InherenceDefinition value) {
			inherence = value;
		}
		
		public CategoryDefinition C() {
			return category;
		}
		public void A(CategoryDefinition value) {
			category = value;
		}
		
		public OfferDefinition[] c() {
			return offers;
		}
		public void A(OfferDefinition[] value) {
			offers = value;
		}
		
		/// <summary>
		/// The four owner decorators share one pattern: they pass only when a notification's Owner
		/// equals this behaviour's inherence, so several shops sharing one notification stream each
		/// react only to their own events.
		/// </summary>
		internal class IsOfferCreatedOwnerDecorator : Decorator
		{
			/// <summary>
			/// Binding Evaluate on a small Predicate object captures the behaviour for the base
			/// predicate delegate without a lambda; later nested Predicate and Handler classes
			/// follow the same pattern with other captured values.
			/// </summary>
			public IsOfferCreatedOwnerDecorator(UIShopBehaviourBase behaviour, Composite<object> child)
				: base(new Predicate { behaviour = behaviour }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal UIShopBehaviourBase behaviour;
				
				internal bool Evaluate(object context) {
					// The context must be a NotificationEvent carrying an
					// OfferCreatedNotification; Equals is called on b(), so the inherence must be
					// set before this runs.
					return behaviour.b().Equals(((context as NotificationEvent).Notification as OfferCreatedNotification).Owner);
				}
			}
		}
		
		internal class IsOfferUpdatedOwnerDecorator : Decorator
		{
			public IsOfferUpdatedOwnerDecorator(UIShopBehaviourBase behaviour, Composite<object> child)
				: base(new Predicate { behaviour = behaviour }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal UIShopBehaviourBase behaviour;
				
				internal bool Evaluate(object context) {
					// This is the same ownership test, but the context must carry an
					// OfferUpdatedNotification.
					return behaviour.b().Equals(((context as NotificationEvent).Notification as OfferUpdatedNotification).Owner);
				}
			}
		}
		
		internal class IsCustomEventOwnerDecorator : Decorator
		{
			public IsCustomEventOwnerDecorator(UIShopBehaviourBase behaviour, Composite<object> child)
				: base(new Predicate { behaviour = behaviour }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal UIShopBehaviourBase behaviour;
				
				internal bool Evaluate(object context) {
					// This is the same ownership test for a UnityDefaultCustomEventNotification.
					return behaviour.b().Equals(((context as NotificationEvent).Notification as UnityDefaultCustomEventNotification).Owner);
				}
			}
		}
		
		internal class IsPaymentRetrievedOwnerDecorator : Decorator
		{
			public IsPaymentRetrievedOwnerDecorator(UIShopBehaviourBase behaviour, Composite<object> child)
				: base(new Predicate { behaviour = behaviour }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal UIShopBehaviourBase behaviour;
				
				internal bool Evaluate(object context) {
					// This is the same ownership test for a PaymentRetrievedNotification.
					return behaviour.b().Equals(((context as NotificationEvent).Notification as PaymentRetrievedNotification).Owner);
				}
			}
		}
		
		internal class IsShopEventDecorator : Decorator
		{
			public IsShopEventDecorator(ViewEventAction evt, Composite<object> child)
				: base(new Predicate { evt = evt }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal ViewEventAction evt;
				
				internal bool Evaluate(object context) {
					// The type test runs first, so a NotificationEvent or any other context fails
					// here instead of reaching the Action comparison.
					return context is ViewEventArguments && evt == (context as ViewEventArguments).Action;
				}
			}
		}
		
		internal class IsShopEventParameterNameDecorator : Decorator
		{
			public IsShopEventParameterNameDecorator(string name, Composite<object> child)
				: base(new Predicate { name = name }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal string name;
				
				internal bool Evaluate(object context) {
					// Calling Equals on the captured name lets a null Parameter simply fail; the
					// name passed to the constructor therefore must not be null.
					return context is ViewEventArguments && name.Equals((context as ViewEventArguments).Parameter);
				}
			}
		}
		
		internal class HasPaymentOffersDecorator : Decorator
		{
			
			/// <summary>
			/// The static field holds one delegate, created on first construction and reused by
			/// every later instance, instead of allocating a new delegate per node.
			/// </summary>
			static System.Func<object, bool> evaluateCache;
			
			
			static System.Func<OfferItem, bool> requiresPaymentCache;

			public HasPaymentOffersDecorator(Composite<object> child)
				: base(evaluateCache ?? (evaluateCache = Evaluate), child)
			{
			}
			
			
			static bool Evaluate(object context) {
				var notif = (context as NotificationEvent).Notification as OfferCreatedNotification;
				var offers = notif.OfferItems;
				// Passes when at least one created offer item is in the RequiresPayment state; an
				// empty OfferItems list fails.
				return offers.Any(requiresPaymentCache ?? (requiresPaymentCache = RequiresPayment));
			}
			
			static bool RequiresPayment(OfferItem item) {
				return OfferState.RequiresPayment == item.B();
			}
		}
		
		internal class IsSelectedOfferedItemTileObjectDecorator : Decorator
		{
			
			static System.Func<object, bool> evaluateCache;

			public IsSelectedOfferedItemTileObjectDecorator(Composite<object> child)
				: base(evaluateCache ?? (evaluateCache = Evaluate), child)
			{
			}
			
			static bool Evaluate(object context) {
				var data = context as ViewEventArguments;
				// This and the following selected-offer predicates read the OfferItem from element
				// 0 of an object[] ObjectParameter, so the view must send the item wrapped in an
				// array.
				var args = data.ObjectParameter as object[];
				var evt = args[0] as OfferItem;
				// An `is` test yields false when the value is null, so no separate null guard is
				// needed here.
				return evt.e().B() is TileObjectDefinition;
			}
		}
		
		internal class IsSelectedOfferedItemFamilyDecorator : Decorator
		{
			public IsSelectedOfferedItemFamilyDecorator(Family family, Composite<object> child)
				: base(new Predicate { family = family }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal Family family;
				
				internal bool Evaluate(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var evt = args[0] as OfferItem;
					// Both sides are cast to EntityDefinitionBase so the null test compares at
					// that type, and a missing value fails before Family is read.
					if ((EntityDefinitionBase) null == (EntityDefinitionBase) evt.e().B()) {
						return false;
					}
					return family == evt.e().B().Family;
				}
			}
		}
		
		internal class IsSelectedOfferedItemResourceDecorator : Decorator
		{
			
			static System.Func<object, bool> evaluateCache;

			public IsSelectedOfferedItemResourceDecorator(Composite<object> child)
				: base(evaluateCache ?? (evaluateCache = Evaluate), child)
			{
			}
			
			static bool Evaluate(object context) {
				var data = context as ViewEventArguments;
				var args = data.ObjectParameter as object[];
				var evt = args[0] as OfferItem;
				return evt.e().B() is ResourceDefinition;
			}
		}
		
		internal class IsSelectedOfferedIdDecorator : Decorator
		{
			public IsSelectedOfferedIdDecorator(uint id, Composite<object> child)
				: base(new Predicate { id = id }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal uint id;
				
				internal bool Evaluate(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var evt = args[0] as OfferItem;
					if ((EntityDefinitionBase) null == (EntityDefinitionBase) evt.e().B()) {
						return false;
					}
					// The same null guard as the family decorator comes first, so X is only read
					// from a present value.
					return id == evt.e().B().X;
				}
			}
		}
		
		internal class IsSelectedOfferNpcRequirementDecorator : Decorator
		{
			
			static System.Func<object, bool> evaluateCache;
			
			
			static System.Func<RequirementDefinition, bool> hasNpcRootCache;
			
			
			static System.Func<RootDefinition, bool> isNpcCache;

			public IsSelectedOfferNpcRequirementDecorator(Composite<object> child)
				: base(evaluateCache ?? (evaluateCache = Evaluate), child)
			{
			}
			
			static bool Evaluate(object context) {
				var data = context as ViewEventArguments;
				var args = data.ObjectParameter as object[];
				var offer = args[0] as OfferItem;
				var requirements = offer.e().B().RequirementsList;
				// The nested Any calls stop at the first match: with two requirements where only
				// the second observes a QuestNpc root, the first yields false, the second true,
				// and the predicate passes.
				return requirements.Any(hasNpcRootCache ?? (hasNpcRootCache = HasNpcRoot));
			}
			
			static bool HasNpcRoot(RequirementDefinition requirement) {
				var roots = requirement.ObserveDefinitions;
				return roots.Any(isNpcCache ?? (isNpcCache = IsNpc));
			}
			
			static bool IsNpc(RootDefinition root) {
				return root.Family==Family.QuestNpc;
			}
		}
		
		internal class IsSelectedOfferAssetNameDecorator : Decorator
		{
			public IsSelectedOfferAssetNameDecorator(string asset, Composite<object> child)
				: base(new Predicate { asset = asset }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal string asset;
				
				internal bool Evaluate(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var offer = args[0] as OfferItem;
					// An empty asset matches an offer with no asset: asset "" with an offer asset
					// of null gives true, while asset null with an offer asset of "x" reaches the
					// next line and gives false.
					if (string.IsNullOrEmpty(asset) && string.IsNullOrEmpty(offer.e().Asset)) {
						return true;
					}
					// A non-empty offer asset must equal the captured asset exactly, using ordinal
					// string equality.
					return !string.IsNullOrEmpty(offer.e().Asset) && offer.e().Asset.Equals(asset);
				}
			}
		}
		
		internal sealed class IsSelectedItemDefinitionIdDecorator : Decorator
		{
			public IsSelectedItemDefinitionIdDecorator(uint definitionId, Composite<object> child)
				: base(new Predicate { definitionId = definitionId }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal uint definitionId;
				
				internal bool Evaluate(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var offer = args[0] as OfferItem;
					// Unlike the id decorator, this compares X on e() itself rather than on
					// e().B(), and it has no null guard.
					return offer.e().X == definitionId;
				}
			}
		}
		
		internal class IsSelectedOfferItemStateDecorator : Decorator
		{
			public IsSelectedOfferItemStateDecorator(OfferState state, Composite<object> child)
				: base(new Predicate { state = state }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal OfferState state;
				
				internal bool Evaluate(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var offer = args[0] as OfferItem;
					return offer.B() == state;
				}
			}
		}
		
		internal sealed class HasSelectedItemOwnerDefinitionIdDecorator : Decorator
		{
			public HasSelectedItemOwnerDefinitionIdDecorator(uint definitionId, Composite<object> child)
				: base(new Predicate { definitionId = definitionId }.Evaluate, child)
			{
			}

			internal sealed class Predicate {
				
				internal uint definitionId;
				
				internal bool Evaluate(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var offer = args[0] as OfferItem;
					// The delegate is bound to this Predicate instance to reach definitionId, so a
					// new one is created on each evaluation instead of being cached statically.
					return offer.e().c().Any(new System.Func<RootDefinition, bool>(HasDefinitionId));
				}
				
				internal bool HasDefinitionId(RootDefinition root) {
					return root.X == definitionId;
				}
			}
		}
		
		internal class HasMultipleCategoriesChoice : Choice
		{
			public HasMultipleCategoriesChoice(UIShopBehaviourBase behaviour, Composite<object> first, Composite<object> second)
				: base(new Predicate { behaviour = behaviour }.Evaluate, first, second)
			{
			}

			internal sealed class Predicate {
				
				internal UIShopBehaviourBase behaviour;
				
				internal bool Evaluate(object context) {
					// Reads the stored category, so SetActiveCategoryAction (or
					// A(CategoryDefinition)) must run first; the first branch is chosen when
					// either test is true.
					return behaviour.C().IsRoot() || behaviour.C().HasSubCategories();
				}
			}
		}
		
		internal class HasSubCategoryCondition : Condition
		{
			
			static System.Func<object, bool> evaluateCache;

			public HasSubCategoryCondition(UIShopBehaviourBase behaviour, Composite<object> child)
				: base(evaluateCache ?? (evaluateCache = Evaluate), child)
			{
			}
			
			static bool Evaluate(object context) {
				// Any context other than a ViewEventArguments, including null, takes the false
				// branch instead of being cast.
				if (null != context && context is ViewEventArguments) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var category = args[0] as CategoryDefinition;
					return category.HasSubCategories();
				}
				return false;
			}
		}
		
		internal class IsSubCategoryCondition : Condition
		{
			
			static System.Func<object, bool> evaluateCache;

			public IsSubCategoryCondition(UIShopBehaviourBase behaviour, Composite<object> child)
				: base(evaluateCache ?? (evaluateCache = Evaluate), child)
			{
			}
			
			static bool Evaluate(object context) {
				if (null != context && context is ViewEventArguments) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var category = args[0] as CategoryDefinition;
					// The test result comes from IsRoot() on the category passed in element 0, not
					// from the stored category.
					return category.IsRoot();
				}
				return false;
			}
		}
		
		internal class IsSelectedItemPaymentProductChoice : Choice
		{
			
			
			static System.Func<object, bool> evaluateCache;

			public IsSelectedItemPaymentProductChoice(Composite<object> first, Composite<object> second)
				: base(evaluateCache ?? (evaluateCache = Evaluate), first, second)
			{
			}
			
			static bool Evaluate(object context) {
				var data = context as ViewEventArguments;
				var args = data.ObjectParameter as object[];
				var paymentProduct = args[0] as PaymentProduct;
				// The first branch is taken only when element 0 is a PaymentProduct; an OfferItem
				// or any other value selects the second branch.
				return paymentProduct != null;
			}
		}
		
		internal class SetActiveCategoryAction : TreeAction
		{
			public SetActiveCategoryAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					// Contexts that are not view events leave all state unchanged.
					if (null != context && context is ViewEventArguments) {
						var data = context as ViewEventArguments;
						var args = data.ObjectParameter as object[];
						if (0 < args.Length && args[0] is CategoryDefinition) {
							// The category is replaced only when element 0 is a
							// CategoryDefinition, so an event without one keeps the earlier
							// category.
							behaviour.A(args[0] as CategoryDefinition);
						}
						if (1 < args.Length && args[1] is OfferDefinition[]) {
							behaviour.A(args[1] as OfferDefinition[]);
						}
						else {
							// The offers are cleared whenever a second OfferDefinition[] argument
							// is missing, so offers from an earlier selection never carry over:
							// args { cat } sets the category to cat and the offers to null.
							behaviour.A((OfferDefinition[]) null);
						}
					}
				}
			}
		}
		
		internal sealed class OpenOverviewAction : TreeAction
		{
			public OpenOverviewAction(UIShopBehaviourBase behaviour, string asset)
				: base(new Handler { behaviour = behaviour, asset = asset }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal string asset;
				
				static System.Func<CategoryDefinition, bool> isRootCategoryCache;
				
				internal void Execute(object context) {
					// Every category in the inherence's manager is the source for the overview
					// list, not just the stored category.
					var categories = behaviour.b().Manager.Categories.Entries;
					// Keep only categories whose IsRoot() is false. The overview lists these and leaves
					// out the rest.
					var overviewCategories = categories.Where(isRootCategoryCache ?? (isRootCategoryCache = IsRootCategory)).ToList();
					behaviour.B().ShowOverview(overviewCategories, behaviour.b(), asset);
				}
				
				static bool IsRootCategory(CategoryDefinition category) {
					return !category.IsRoot();
				}
			}
		}
		
		internal sealed class OpenCategoryAction : TreeAction
		{
			public OpenCategoryAction(UIShopBehaviourBase behaviour, string asset)
				: base(new Handler { behaviour = behaviour, asset = asset }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal string asset;
				
				internal void Execute(object context) {
					var notif = (context as NotificationEvent).Notification as OfferCreatedNotification;
					// Combines the stored category, the category list stored for this inherence by
					// CreateOfferListAction, the freshly created offer items and the stored
					// offers, so the list must already be present for b() when the created
					// notification arrives.
					behaviour.B().ShowCategoryOffers(behaviour.C(), behaviour.B().SelectedCategoryIndexs[behaviour.b()], notif.OfferItems, behaviour.b(), asset, behaviour.c());
				}
			}
		}
		
		internal sealed class OpenItemAction : TreeAction
		{
			public OpenItemAction(UIShopBehaviourBase behaviour, string asset)
				: base(new Handler { behaviour = behaviour, asset = asset }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal string asset;
				
				internal void Execute(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					// The item is the first element of the event's array, as in the selected-offer
					// decorators.
					var item = args[0] as OfferItem;
					behaviour.B().ShowOfferPurchase(item, behaviour.b(), asset);
				}
			}
		}
		
		internal sealed class CreateParentOfferListAction : TreeAction
		{
			public CreateParentOfferListAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var category = args[0] as CategoryDefinition;
					// Only the first parent category is used; with no parents, FirstOrDefault
					// yields null, and that null becomes the category passed on.
					var parent = category.ParentCategories().FirstOrDefault();
					// Rewraps the parent in a new event that keeps the original Action and
					// Parameter, so the shared list-building code runs as if the parent had been
					// selected.
					CreateOfferListAction.Execute(behaviour, new ViewEventArguments(data.Action, data.Parameter, new object[] { parent }));
				}
			}
		}
		
		internal class CreateOfferListAction : TreeAction
		{
			public CreateOfferListAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			/// <summary>
			/// The method is static so CreateParentOfferListAction can call it with its own rebuilt
			/// context; both handlers end up running the same code.
			/// </summary>
			internal static void Execute(UIShopBehaviourBase behaviour, object context) {
				var data = context as ViewEventArguments;
				var args = data.ObjectParameter as object[];
				var category = args[0] as CategoryDefinition;
				// Offers are grouped per category in the returned dictionary, and the loop visits
				// the categories in that dictionary's enumeration order.
				var offerDefinitions = category.GetAllOffersRelatedToOwner(behaviour.b()) as IDictionary<CategoryDefinition, IEnumerable<OfferDefinition>>;
				var visibleCategories = new List<CategoryDefinition>();
				var visibleItems = new LinkedList<OfferDefinition>();
				var fetch = false;
				// Example: K1 fails the check below and is skipped; K2 has IsRoot() true and no
				// offers and is left out; K3 has IsRoot() true and 2 offers and is added; K4 has
				// IsRoot() false and no offers, so it is added and sets fetch. Result: [K3, K4]
				// and 2 offers are sent.
				foreach (var pair in offerDefinitions) {
					
					// A category rejected by this check adds neither itself nor its offers to the
					// lists.
					if (!pair.Key.A(((ViewProxy) ((UnityMediator<UnityShopMediator>) behaviour.B()).Facade).D(), new Family[0])) {
						continue;
					}
					
					// The count is taken before and after appending, because the offers of all
					// categories accumulate in one shared list.
					var numVisibleItems = visibleItems.Count;
					foreach (var def in pair.Value) {
						visibleItems.AddLast(def);
					}
					numVisibleItems = visibleItems.Count - numVisibleItems; // number of added offers
					var isLeaf = pair.Key.IsRoot();
					if (!(0 >= numVisibleItems && isLeaf)) { // only add non-empty or top-level categories
						visibleCategories.Add(pair.Key);
						if (!fetch) { // fetch if any added category is top-level
							fetch = !isLeaf;
						}
					}
				}
				// If no added category has a false IsRoot(), nothing is stored and no request is sent.
				// The stored list for this inherence then keeps its earlier value.
				if (fetch) {
					// Replaces any earlier list stored under this inherence, and
					// OpenCategoryAction reads this value later.
					behaviour.B().SelectedCategoryIndexs[behaviour.b()] = visibleCategories;
					var controller = ((CustomMediator<UnityShopMediator>) behaviour.B()).GetController();
					var notif = new OfferCreateListNotification();
					notif.Definitions = visibleItems;
					notif.Owner = behaviour.b();
					// The request carries every visible offer across all added categories, owned
					// by this shop's inherence.
					controller.SendNotification(notif);
				}
			}
			
			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					CreateOfferListAction.Execute(behaviour, context);
				}
			}
		}
		
		internal sealed class UpdateOfferItemAction : TreeAction
		{
			public UpdateOfferItemAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				/// <summary>
				/// Sends a single-item update request for the selected offer to the controller,
				/// owned by this shop's inherence.
				/// </summary>
				internal void Execute(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var item = args[0] as OfferItem;
					var controller = ((CustomMediator<UnityShopMediator>) behaviour.B()).GetController();
					var notif = new OfferUpdateSingleNotification();
					notif.OfferItem = item;
					notif.Owner = behaviour.b();
					controller.SendNotification(notif);
				}
			}
		}
		
		internal sealed class CheckUpdatedOfferAction : TreeAction
		{
			public CheckUpdatedOfferAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					var notif = (context as NotificationEvent).Notification as OfferUpdatedNotification;
					// Passes the owner carried by the notification, not the stored inherence, to
					// the mediator's purchase call.
					behaviour.B().BuyItem(notif.OfferItem, notif.Owner);
				}
			}
		}
		
		internal sealed class ExecuteViewEventOfferAction : TreeAction
		{
			public ExecuteViewEventOfferAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					// This handler expects ObjectParameter to be the OfferItem itself, not an
					// array wrapping it.
					var evt = (context as ViewEventArguments).ObjectParameter as OfferItem;
					var controller = ((CustomMediator<UnityShopMediator>) behaviour.B()).GetController();
					var notif = new OfferExecuteNotification();
					notif.OfferItem = evt;
					// Here the owner is the mediator returned by B(), whereas the other offer
					// notifications use the inherence.
					notif.Owner = behaviour.B();
					controller.SendNotification(notif);
				}
			}
		}
		
		internal sealed class PurchaseSelectedItemAction : TreeAction
		{
			public PurchaseSelectedItemAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					// The product comes from element 0; the purchase notification carries only the
					// product and no owner.
					var item = args[0] as PaymentProduct;
					var controller = ((CustomMediator<UnityShopMediator>) behaviour.B()).GetController();
					var notif = new PaymentPurchaseNotification();
					notif.PaymentProduct = item;
					controller.SendNotification(notif);
				}
			}
		}
		
		internal sealed class SendSelectedPaymentProductAction : TreeAction
		{
			public SendSelectedPaymentProductAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					var data = context as ViewEventArguments;
					var args = data.ObjectParameter as object[];
					var item = args[0] as OfferItem;
					// The selection goes to the view's observers, not to the controller.
					var presenter = ((CustomMediator<UnityShopMediator>) behaviour.B()).GetView();
					var notif = new UnityShopOfferItemSelectedNotification();
					notif.OfferItem = item;
					presenter.NotifyObservers(notif);
				}
			}
		}
		
		internal sealed class OpenPurchasePromptAction : TreeAction
		{
			public OpenPurchasePromptAction(UIShopBehaviourBase behaviour, string asset, string icon)
				: base(new Handler { behaviour = behaviour, asset = asset, icon = icon }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal string asset;
				
				internal string icon;
				
				internal void Execute(object context) {
					var notif = (context as NotificationEvent).Notification as OfferUpdatedNotification;
					// The prompt component receives the inherence, facade, asset, icon and updated
					// item, and the outer notification passes the inherence as owner plus the item
					// as its only argument.
					behaviour.A().NotifyObservers(new UnityOpenPromptNotification(
						new UnityPromptPurchaseViewComponent(behaviour.b(), ((UnityMediator<UnityShopMediator>) behaviour.B()).Facade, asset, icon, notif.OfferItem), 
						behaviour.b(), new object[] { notif.OfferItem }));
				}
			}
		}
		
		internal sealed class OpenResourceBoughtSuccessAction : TreeAction
		{
			public OpenResourceBoughtSuccessAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					// The generic alert uses the mediator both as the component's first argument
					// and as the notification owner, with no argument array.
					behaviour.A().NotifyObservers(new UnityOpenPromptNotification(
						new UnityPromptGenericAlertViewComponent(behaviour.B(), ((UnityMediator<UnityShopMediator>) behaviour.B()).Facade, za.bhw.HT(), za.bhw.Ht(), za.bhw.Ho(), za.bhw.HP(), za.bhw.HU()), 
						behaviour.B(), null));
				}
			}
		}
		
		internal sealed class OpenUpdatedOfferDeficienciesPromptAction : TreeAction
		{
			public OpenUpdatedOfferDeficienciesPromptAction(UIShopBehaviourBase behaviour, string asset, string icon)
				: base(new Handler { behaviour = behaviour, asset = asset, icon = icon }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal string asset;
				
				internal string icon;
				
				internal void Execute(object context) {
					var notif = (context as NotificationEvent).Notification as OfferUpdatedNotification;
					// The deficiencies component receives the mediator rather than the inherence,
					// while the outer notification still names the inherence as owner and carries
					// the item.
					behaviour.A().NotifyObservers(new UnityOpenPromptNotification(
						new UnityPromptChargeDeficienciesViewComponent(behaviour.B(), ((UnityMediator<UnityShopMediator>) behaviour.B()).Facade, asset, icon, notif.OfferItem, null),
						behaviour.b(), new object[] { notif.OfferItem }));
				}
			}
		}
		
		internal sealed class OpenViewEventOfferDeficienciesPromptAction : TreeAction
		{
			public OpenViewEventOfferDeficienciesPromptAction(UIShopBehaviourBase behaviour, string asset, string icon)
				: base(new Handler { behaviour = behaviour, asset = asset, icon = icon }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal string asset;
				
				internal string icon;
				
				internal void Execute(object context) {
					// The same prompt as the previous action, but the item comes directly from
					// ObjectParameter of a view event instead of from an updated-offer
					// notification.
					var evt = (context as ViewEventArguments).ObjectParameter as OfferItem;
					behaviour.A().NotifyObservers(new UnityOpenPromptNotification(
						new UnityPromptChargeDeficienciesViewComponent(behaviour.B(), ((UnityMediator<UnityShopMediator>) behaviour.B()).Facade, asset, icon, evt, null),
						behaviour.b(), new object[] { evt }));
				}
			}
		}
		
		internal sealed class RetrievePaymentAction : TreeAction
		{
			public RetrievePaymentAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				static System.Func<OfferItem, bool> requiresPaymentCache;
				
				internal void Execute(object context) {
					var notif = (context as NotificationEvent).Notification as OfferCreatedNotification;
					// Example: of three created items, if two are in RequiresPayment state, a
					// single request with those two is sent; if none are, no request is sent.
					var items = notif.OfferItems.Where(requiresPaymentCache ?? (requiresPaymentCache = RequiresPayment)).ToList();
					if (0 < items.Count) {
						var controller = ((CustomMediator<UnityShopMediator>) behaviour.B()).GetController();
						var req = new PaymentRetrieveNotification();
						req.OfferItems = items;
						req.Owner = behaviour.b();
						controller.SendNotification(req);
					}
				}
				
				static bool RequiresPayment(OfferItem item) {
					return item.B() == OfferState.RequiresPayment;
				}
			}
		}
		
		internal sealed class UpdateRetrievedPaymentOffersAction : TreeAction
		{
			public UpdateRetrievedPaymentOffersAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					var notif = (context as NotificationEvent).Notification as PaymentRetrievedNotification;
					// Hands the retrieved products to the mediator together with this shop's
					// inherence.
					behaviour.B().ProcessPendingPaymentProducts(notif.PaymentProducts, behaviour.b());
				}
			}
		}
		
		internal sealed class PlaceOfferStartAction : TreeAction
		{
			public PlaceOfferStartAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					// The notification has no payload and goes to the current view.
					behaviour.A().NotifyObservers(new UnityTileObjectPlaceOfferEnableNotification());
				}
			}
		}
		
		internal sealed class PlaceOfferSetItemAction : TreeAction
		{
			public PlaceOfferSetItemAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					// As with ExecuteViewEventOfferAction, ObjectParameter is expected to be the
					// OfferItem itself.
					var item = (context as ViewEventArguments).ObjectParameter as OfferItem;
					var view = behaviour.A();
					var notif = new UnityTileObjectPlaceOfferSetItemNotification();
					notif.OfferItem = item;
					view.NotifyObservers(notif);
				}
			}
		}
		
		internal sealed class BackAction : TreeAction
		{
			public BackAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					// Navigation back is scoped to this shop's inherence.
					behaviour.B().GoBack(behaviour.b());
				}
			}
		}
		
		internal sealed class CloseAction : TreeAction
		{
			public CloseAction(UIShopBehaviourBase behaviour)
				: base(new Handler { behaviour = behaviour }.Execute)
			{
			}

			internal sealed class Handler {
				
				internal UIShopBehaviourBase behaviour;
				
				internal void Execute(object context) {
					// The mediator's stack cleanup is likewise scoped to this shop's inherence.
					behaviour.B().CleanupStack(behaviour.b());
				}
			}
		}
	}
}
