/*
 * Nested abstract views fill Unity prefab UI from game model objects: offer panels with localized
 * price, name and reward placeholders plus spawned reward and charge rows, widget item slots with
 * three visual states, a quest HUD icon, and an inventory with category tabs. Each view receives
 * its model through a setter, keeps it in a field and pushes it into child components found by
 * recursive search. Icon containers get the definition, label widgets are refreshed, and every
 * custom-event button gets the model as its ObjectParameter, so a click carries it. Overrides of
 * A, B and C call their DialogueBase versions. The advanced offer panel and the inventory destroy
 * the children they spawned before rebuilding or closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CastleLife.View;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;

using TabButtons = Life.Unity.Model.TabButtons<Life.Model.RepositoryItem>;

public partial class ApplicationViewMonoBehaviour
{
	//
	// MonoBehaviour that populates a Advanced Offer Panel's UI Text components on a Unity Prefab
	//
	public abstract partial class DialogueAdvancedOfferItemContainerBase : LifeViewMonoBehaviour.DialogueBase
	{
		//
		// Public methods
		//

		public void SetOfferItem(Life.Model.OfferItem f, Life.Model.PaymentProduct g, System.Collections.Generic.IEnumerable<Life.Model.RewardDefinition> h = null)
		{
			// Buttons are pointed at the offer right away; RefreshContent later replaces this with
			// the payment product when one is stored.
			foreach(LifeViewMonoBehaviour.ButtonCustomEventBase buttonCustomEventBase in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this, true))
			{
				buttonCustomEventBase.ObjectParameter = f;
			}

			// A null h, the default, sets no reward placeholders, as an empty list does.
			if ( null != h && 0 < h.Count() )
			{
				// Only the first reward whose gain is a ResourceDefinition feeds the placeholders.
				// With none, the amount is 0 and the icon is an empty string, so a list of only
				// non-resource rewards still overwrites earlier values.
				Life.Model.RewardDefinition l = h.FirstOrDefault(( Life.Model.RewardDefinition reward ) => reward.GainDefinition is Life.Model.ResourceDefinition);
				i18nPlaceholders.Set(za.bhw.xP(), ( null != l ? l.GainAmount : 0 ));
				i18nPlaceholders.Set(za.bhw.xp(), ( null != l ? Life.Unity.Utility.UnityUIHelper.GetIconString(l.GainDefinition.Asset) : string.Empty ));
			}

			// The offer and product are only stored here; reward rows, charge rows and the
			// remaining placeholders are built from these fields when RefreshContent runs.
			offerItem = f;
			paymentProduct = g;
		}

		//
		// LifeViewMonoBehaviour.DialogueBase Methods
		//

		#region DialogueBase

		protected override void C()
		{
			// RefreshContent runs before F() and base.C(), so rows and placeholders already exist
			// when those calls run.
			RefreshContent();
			F();

			base.C();
		}
		#endregion DialogueBase
		//
		// Private methods
		//
		private void RefreshContent()
		{
			// Each spawned row gets B() before its GameObject is destroyed, and both lists are
			// cleared, so repeated refreshes do not stack rows left from the previous offer.
			foreach( LifeViewMonoBehaviour.DialogueContainerRewardBase i in rewardPrefabInstances ) {
				i.B();
				UnityEngine.Object.Destroy(i.gameObject);
			}
			rewardPrefabInstances.Clear();

			foreach( LifeViewMonoBehaviour.DialogueChargeInvoiceContainerBase j in chargePrefabInstances ) {
				j.B();
				UnityEngine.Object.Destroy(j.gameObject);
			}
			chargePrefabInstances.Clear();

			UpdateDefinitionIcons(offerItem);

			CreateRewardItems();
			CreateChargeInvoiceItems();

			UpdatePlaceholders(offerItem, paymentProduct);

			// Buttons carry the payment product when there is one, else the offer item; this
			// overrides the value SetOfferItem assigned.
			if ( null != paymentProduct ) {
				SetButtonParameter(paymentProduct);
			}
			else
			{
				SetButtonParameter(offerItem);
			}
		}
		private void UpdatePlaceholders(Life.Model.OfferItem f, Life.Model.PaymentProduct g)
		{
			Life.Model.I18nPlaceholderObject l = Life.Unity.Utility.UnityUIHelper.GetOfferLocalizationTag(f.e()).ToI18nPlaceholder(null);

			// The price placeholder starts as a dash mask computed by GetPriceMask on each
			// evaluation. When a payment product is present, its LocalePrice replaces the mask, so
			// the mask only shows while no product is stored.
			I18nPlaceholders.Set(za.bhw.Mn(), new Life.Model.I18nPlaceholderObject(new Func<Life.Model.I18nPlaceholderObject, object>(GetPriceMask), null));

			if (null != g)
			{
				I18nPlaceholders.Set(za.bhw.Mn(), g.LocalePrice);
			}

			I18nPlaceholders.Set(za.bhw.gF(), l);
			I18nPlaceholders.Set(za.bhw.xQ(), f.E());

			// Placeholders returned by base.A for the offer's e().B() and e() are added to the
			// set. These read the offerItem field rather than f; the two match when called from
			// RefreshContent.
			i18nPlaceholders.Add(base.A(offerItem.e().B()));
			i18nPlaceholders.Add(base.A(offerItem.e()));

			// Labels are refreshed only once a view proxy is attached; without one the placeholder
			// values are set, but no label is refreshed here.
			if (null != viewProxy)
			{
				foreach (LifeViewMonoBehaviour.WidgetLabelBase i in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true))
				{
					i.a();
				}
			}
		}

		/// <summary>
		/// Every ButtonCustomEventBase found under this GameObject gets the same parameter object.
		/// </summary>
		private void SetButtonParameter(object f)
		{
			LifeViewMonoBehaviour.ButtonCustomEventBase[] g = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(base.gameObject, true);
			foreach (LifeViewMonoBehaviour.ButtonCustomEventBase h in g) {
				h.ObjectParameter = f;
			}
		}

		private void UpdateDefinitionIcons(Life.Model.OfferItem f)
		{
			// Each icon container receives the offer's e() definition and is then given the view
			// proxy through A.
			LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] g = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(this, true);
			foreach (LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase h in g) {
				h.SetDefinition(f.e());
				h.A(viewProxy);
			}
		}

		private void CreateRewardItems()
		{
			// Rows are created only when the view proxy, prefab and offer are all present; if any
			// is missing, the lists stay empty after RefreshContent cleared them.
			if (null == viewProxy) return;
			if (null == RewardItemPrefab) return;
			if (null == offerItem) return;

			// A root-definition row comes first, followed by one row per reward from
			// offerItem.e().G().A(viewProxy.D()). Each row is registered in rewardPrefabInstances
			// so the next refresh can remove it. It is activated only after its data and view
			// proxy are set.
			if (null != offerItem.e().B())
			{
				LifeViewMonoBehaviour.DialogueContainerRewardBase i = (UnityUIHelper.CreateChild(rewardPrefabParentTransform.gameObject, RewardItemPrefab.gameObject, false)).FindComponent<LifeViewMonoBehaviour.DialogueContainerRewardBase>(true);
				i.name = za.bhw.dL();
				i.SetRootDefinition(offerItem.e().B(), offerItem.E());
				rewardPrefabInstances.Add(i);
				i.A(viewProxy);
				i.gameObject.SetActive(true);
			}

			foreach (Life.Model.RewardDefinition j in offerItem.e().G().A(viewProxy.D()))
			{
				LifeViewMonoBehaviour.DialogueContainerRewardBase k = (UnityUIHelper.CreateChild(rewardPrefabParentTransform.gameObject, RewardItemPrefab.gameObject, false)).FindComponent<LifeViewMonoBehaviour.DialogueContainerRewardBase>(true);
				// Each row's name is formatted from the reward's SortOrder value, which keeps the rows
				// apart in the hierarchy.
				k.name = string.Format(za.bhw.xq(), j.SortOrder);
				k.SetRewardDefinition(j, (int)offerItem.C(), offerItem.c());
				rewardPrefabInstances.Add(k);
				k.A(viewProxy);
				k.gameObject.SetActive(true);
			}
		}

		private void CreateChargeInvoiceItems()
		{
			if (null == viewProxy) return;
			if (null == ChargeInvoicePrefab) return;
			if (null == offerItem) return;

			// One row is made per visible invoice, and hidden invoices get no row. Each row
			// receives a one-element list holding just the current offer.
			foreach (Life.Model.ChargeDefinition.ChargeInvoice m in offerItem.Invoices.Where((Life.Model.ChargeDefinition.ChargeInvoice charge) => charge.IsVisible()))
			{
				LifeViewMonoBehaviour.DialogueChargeInvoiceContainerBase n = (UnityUIHelper.CreateChild(chargePrefabParentTransform.gameObject, ChargeInvoicePrefab.gameObject, false)).FindComponent<LifeViewMonoBehaviour.DialogueChargeInvoiceContainerBase>(true);
				n.SetChargeInvoice(m);
				n.SetCustomOfferItemModels(new List<Life.Model.OfferItem>
				{
					offerItem
				});
				chargePrefabInstances.Add(n);
				((LifeViewMonoBehaviour.DialogueBase)n).A(viewProxy);
				n.gameObject.SetActive(true);
			}
		}

		private object GetPriceMask(Life.Model.I18nPlaceholderObject sender)
		{
			// The value is divided by TicksPerSecond to get whole seconds, then taken mod 3,
			// doubled and reduced by 1. A remainder of 0 gives -1, which becomes 5; 1 gives 1; 2
			// gives 3. The mask therefore cycles through 5, 1 and 3 dashes as seconds pass, and
			// any result below 1 becomes 5.
			int stringLength = ((int)(( viewProxy.D().a() / System.TimeSpan.TicksPerSecond ) % 3L) * 2) - 1;
			if( stringLength < 1 )
				stringLength = 5;

			string repeat = new string( '-', stringLength );

			return repeat;
		}
	}

	//
	// MonoBehaviour that populates a OfferItem Panel's UI Text components on a Unity Prefab
	//
	public abstract class DialogueOfferItemContainerBase : LifeViewMonoBehaviour.DialogueBase
	{
		/// <summary>
		/// Only Highlight has an effect in A(State); Normal leaves the panel as it is.
		/// </summary>
		public enum State
		{
			Normal,
			Highlight
		}

		public Life.Model.OfferItem c()
		{
			return offerItem;
		}

		private void SetOfferItem(Life.Model.OfferItem f)
		{
			offerItem = f;
		}

		#region DialogueBase
		public override void A(Life.Unity.Model.UnityViewProxy f)
		{
			base.A(f);
			e();
			E();
		}

		protected override void C()
		{
			base.C();
			F();
		}
		#endregion DialogueBase

		/// <summary>
		/// The item is stored first because the icon and invoice updates read it back through c().
		/// Buttons then carry the product when one is given, else the offer.
		/// </summary>
		internal void A(Life.Model.OfferItem f, Life.Model.PaymentProduct g)
		{
			SetOfferItem(f);

			UpdateDefinitionIcons(c());
			UpdateChargeInvoices(c());

			UpdatePlaceholders(f, g);

			if (null != g)
			{
				SetButtonParameter(g);
			}
			else
			{
				SetButtonParameter(f);
			}
		}

		internal void UpdateDemandItem(Life.Model.OfferItem f, Life.Model.PaymentProduct g) { A(f, g); }

		private void UpdatePlaceholders(Life.Model.OfferItem f, Life.Model.PaymentProduct g)
		{
			Life.Model.I18nPlaceholderObject l = Life.Unity.Utility.UnityUIHelper.GetOfferLocalizationTag(f.e()).ToI18nPlaceholder(null);

			// Price placeholder precedence: the dash mask, built with the same formula as
			// GetPriceMask, is replaced by the first visible invoice's TotalFeeAmount, which is in
			// turn replaced by the product's LocalePrice. With both a product and a visible
			// invoice, the label shows LocalePrice while the sprites still get the fee asset.
			I18nPlaceholders.Set(za.bhw.Mn(), new Life.Model.I18nPlaceholderObject(new Func<Life.Model.I18nPlaceholderObject, object>(delegate(Life.Model.I18nPlaceholderObject o) {
				int stringLength = ((int)(( viewProxy.D().a() / System.TimeSpan.TicksPerSecond ) % 3L) * 2) - 1;
				if( stringLength < 1 )
					stringLength = 5;

				string repeat = new string( '-', stringLength );

				return repeat;
			}), null));

			Life.Model.ChargeDefinition.ChargeInvoice h = c().Invoices.FirstOrDefault((Life.Model.ChargeDefinition.ChargeInvoice charge) => charge.IsVisible());
			if (null != h)
			{
				I18nPlaceholders.Set(za.bhw.Mn(), h.TotalFeeAmount.ToString());
				// Every WidgetSpriteBase under this transform is given the visible invoice's fee
				// asset; without a visible invoice, the sprites are left unchanged.
				Life.Unity.Utility.UnityBehaviourHelper<LifeViewMonoBehaviour.WidgetSpriteBase>.Call(transform, delegate(LifeViewMonoBehaviour.WidgetSpriteBase i)
				{
					i.SetSprite(new string[]{ h.FeeDefinition.Asset });
				});
			}

			if (null != g)
			{
				I18nPlaceholders.Set(za.bhw.Mn(), g.LocalePrice);
			}

			I18nPlaceholders.Set(za.bhw.gF(), l);
			I18nPlaceholders.Set(za.bhw.xQ(), f.E());

			i18nPlaceholders.Add(base.A(c().e().B()));
			i18nPlaceholders.Add(base.A(c().e()));

			if (null != viewProxy)
			{
				foreach (LifeViewMonoBehaviour.WidgetLabelBase i in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true))
				{
					i.a();
				}
			}
		}

		private void SetButtonParameter(object f)
		{
			LifeViewMonoBehaviour.ButtonCustomEventBase[] g = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(base.gameObject, true);
			foreach (LifeViewMonoBehaviour.ButtonCustomEventBase h in g) {
				h.ObjectParameter = f;
			}
		}

		/// <summary>
		/// Icons are queued in PendingLoadContent rather than given the proxy here; the Contains
		/// check keeps a container from being queued twice when A(f, g) runs again.
		/// </summary>
		private void UpdateDefinitionIcons(Life.Model.OfferItem f)
		{
			LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] g = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(this, true);
			foreach (LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase h in g) {
				h.SetDefinition(f.e());
				if (! PendingLoadContent.Contains(h)) {
					PendingLoadContent.Add(h);
				}
			}
		}

		private void UpdateChargeInvoices(Life.Model.OfferItem f)
		{
			// Only the first visible invoice is used, and it goes to every invoice container
			// found. With no visible invoice, the containers keep whatever they held before.
			Life.Model.ChargeDefinition.ChargeInvoice h = f.Invoices.FirstOrDefault((Life.Model.ChargeDefinition.ChargeInvoice charge) => charge.IsVisible());
			if (h != null)
			{
				LifeViewMonoBehaviour.DialogueChargeInvoiceContainerBase[] g = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueChargeInvoiceContainerBase>(this, true);
				foreach (LifeViewMonoBehaviour.DialogueChargeInvoiceContainerBase i in g) {
					i.SetCustomOfferItemModels(new List<Life.Model.OfferItem>
					{
						f
					});
					i.SetChargeInvoice(h);
					i.b();
				}
			}
		}

		/// <summary>
		/// Only Highlight acts, turning on every WidgetHighlightIconBase; passing Normal does not
		/// turn them off again.
		/// </summary>
		internal void A(ApplicationViewMonoBehaviour.DialogueOfferItemContainerBase.State f)
		{
			if (f == ApplicationViewMonoBehaviour.DialogueOfferItemContainerBase.State.Highlight)
			{
				LifeViewMonoBehaviour.WidgetHighlightIconBase[] g = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetHighlightIconBase>(base.gameObject, true);
				foreach (LifeViewMonoBehaviour.WidgetHighlightIconBase h in g)
				{
					h.gameObject.SetActive(true);
				}
			}
		}

		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Life.Model.OfferItem offerItem;
	}

	//
	// MonoBehaviour that populates a WidgetItem's Panel UI Text components on a Unity Prefab
	//
	public abstract class DialogueWidgetItemContainerBase : LifeViewMonoBehaviour.DialogueBase
	{
		public enum State
		{
			Empty,
			Normal,
			Highlight
		}

		/// <summary>
		/// After SetState exactly one of these three objects is active. All three must be assigned
		/// in the prefab, since SetState calls SetActive on each.
		/// </summary>
		public UnityEngine.GameObject Empty;
		public UnityEngine.GameObject Normal;
		public UnityEngine.GameObject Highlight;

		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Life.Model.WidgetItem widgetItem;

		public Life.Model.WidgetItem c()
		{
			return widgetItem;
		}

		public Life.Model.WidgetItem WidgetItem { get { return widgetItem; } }

		private void SetWidgetItem(Life.Model.WidgetItem f)
		{
			widgetItem = f;
		}

		#region DialogueBase
		public override void A(Life.Unity.Model.UnityViewProxy f)
		{
			base.A(f);
			e();
			E();
		}

		/// <summary>
		/// After base.C, labels are refreshed from the stored item when one exists, and then F()
		/// runs.
		/// </summary>
		protected override void C()
		{
			base.C();

			if( null != c() )
			{
				UpdateLabels(c());
			}

			F();
		}
		#endregion DialogueBase

		/// <summary>
		/// A null item clears the label text and the button parameters and skips the icon update;
		/// SetState still runs last in every case.
		/// </summary>
		public void SetWidget(Life.Model.WidgetItem f, State g)
		{
			SetWidgetItem(f);

			UpdateDefinitionIcons(c());
			UpdateLabels(f);
			SetButtonParameter(f);

			SetState(g);
		}

		public void SetState(State f)
		{
			Empty.SetActive(f == State.Empty);
			Normal.SetActive(f == State.Normal);
			Highlight.SetActive(f == State.Highlight);
		}

		private void UpdateLabels(Life.Model.WidgetItem f)
		{
			if (null != viewProxy)
			{
				// With no item the name placeholder is an empty string; otherwise its text comes
				// from viewProxy.d().GetValue for the definition's LocalizationTag.
				I18nPlaceholders.Set(za.bhw.gF(), null == f ? string.Empty : viewProxy.d().GetValue(f.Definition.LocalizationTag));

				foreach (LifeViewMonoBehaviour.WidgetLabelBase i in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true))
				{
					i.a();
				}
			}
		}

		private void SetButtonParameter(Life.Model.WidgetItem f)
		{
			LifeViewMonoBehaviour.ButtonCustomEventBase[] g = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(base.gameObject, true);
			foreach (LifeViewMonoBehaviour.ButtonCustomEventBase h in g)
			{
				h.ObjectParameter = f;
			}
		}

		private void UpdateDefinitionIcons(Life.Model.RootItem f)
		{
			if (null != f)
			{
				LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] g = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(this, true);
				foreach (LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase h in g)
				{
					h.SetDefinition(f.Definition);
					// The Contains check keeps repeated SetWidget calls from queuing the same icon
					// container twice.
					if (! PendingLoadContent.Contains(h)) {
						PendingLoadContent.Add(h);
					}
				}
			}
		}
	}

	//
	// MonoBehaviour that populates a hud with Player information
	//
	public abstract class DialogueHudPlayerBase : DialogueHudBase
	{
	}

	//
	// MonoBehaviour that populates a hud with Quest information
	//
	public abstract class DialogueHudQuestBase : DialogueHudBase, IUnityQuestStateProcessor
	{
		/// <summary>
		/// Sprite asset names for the quest icon: one each for unaccepted, yield and updated
		/// quests, plus a pending one used when story quests are open but none is flagged.
		/// </summary>
		public string StateUnacceptedAsset = string.Empty;
		public string StateUpdatedAsset = string.Empty;
		public string StateYieldAsset = string.Empty;
		public string StatePending = string.Empty;

		public UnityEngine.GameObject IconContainer;

		private readonly string defaultIconAsset = string.Empty;
		/// <summary>
		/// Keyed by the quest's an value. SortedDictionary keeps its keys ascending, so First()
		/// yields the entry with the lowest key.
		/// </summary>
		private readonly SortedDictionary<uint, Life.Model.QuestViewState> questStates = new SortedDictionary<uint, QuestViewState>();
		private int totalQuests;

		//
		// Public Methods
		//

		public void QuestStateUpdate(Life.Model.QuestItem f, Life.Model.QuestViewState g)
		{
			// Only story-family quests affect the icon; any other quest returns without changes.
			if (Life.Model.Family.QuestStory == f.c().Family)
			{
				Life.Model.QuestViewState h = f.State;
				// The count of story quests that are unaccepted, running or yielding is taken
				// before the early return, so QuestsOpened() can still show the pending icon.
				totalQuests = viewProxy.D().J().Count(( Life.Model.QuestItem item ) => Life.Model.Family.QuestStory == item.c().Family && ( QuestViewState.Unaccepted == item.State || QuestViewState.Running == item.State || QuestViewState.Yield == item.State ));

				// When g equals the quest's current State, only the recount above takes effect.
				if (g == h)
				{
					return;
				}

				// Removing and then re-adding means each quest holds at most one entry, and only
				// while it is Yield or Unaccepted; any other state drops it.
				if (questStates.ContainsKey(f.an))
				{
					questStates.Remove(f.an);
				}

				if (QuestViewState.Yield == h || QuestViewState.Unaccepted == h)
				{
					questStates.Add(f.an, h);
				}

				string i = defaultIconAsset;
				bool highlight = false;

				// Worked case: with entries {3: Yield, 7: Unaccepted}, key 3 wins and the yield
				// asset shows highlighted. With no entries but totalQuests 2, StatePending shows
				// without highlight. With both at zero, the empty default asset hides the icon.
				if (0 < questStates.Count)
				{
					var q = questStates.First();
					switch (q.Value)
					{
						case Life.Model.QuestViewState.Unaccepted:
							i = StateUnacceptedAsset;
							break;
						case Life.Model.QuestViewState.Yield:
							i = StateYieldAsset;
							break;
						default:
							i = StateUpdatedAsset;
							break;
					}
					highlight = true;
				}
				else if (0 < totalQuests )
				{
					i = StatePending;
				}
				else
				{
					i = defaultIconAsset;
				}

				A(i, highlight);
			}
		}

		/// <summary>
		/// Clears all flagged quests. Using the count from the last story update, it shows the
		/// pending asset without highlight if any such quests remain, or an empty asset that hides
		/// the icon.
		/// </summary>
		public void QuestsOpened()
		{
			questStates.Clear();
			A(0 >= totalQuests ? string.Empty : StatePending, false);
		}

		//
		// Private Methods
		//

		private void A(string f, bool g)
		{
			// A null or empty asset name hides every sprite under IconContainer and skips
			// SetSprite.
			bool active = !string.IsNullOrEmpty(f);
			IconContainer.Call<LifeViewMonoBehaviour.WidgetSpriteBase>(delegate(LifeViewMonoBehaviour.WidgetSpriteBase widgetSprite)
			{
				widgetSprite.gameObject.SetActive(active);
				if (active)
				{
					widgetSprite.SetSprite(new string[]
					{
						f
					});
				}
			}, true);
			// Each tweener is disabled and reset to its start before being re-enabled, so a
			// highlight restarts from the beginning. It only runs when highlighted and the icon is
			// visible.
			IconContainer.Call<UITweener>(delegate(UITweener tweener)
			{
				tweener.enabled = false;
				tweener.ResetToBeginning();
				tweener.enabled = (g && active);
			}, true);
		}
	}

    //
    // Components that represents player inventory and their items.
    //
    public abstract partial class DialogueInventoryBase : LifeViewMonoBehaviour.DialogueBase, IUnityInventoryItemsProcessor
    {
        //
        // Methods
        //
        [System.Reflection.ObfuscationAttribute( Exclude = true )]
        public void OnSelectInventory()
        {
            // UIButton.current is the NGUI button that fired this callback, and the tab set maps
            // it back to its RepositoryItem; a button with no mapped item is ignored.
            RepositoryItem inventoryItem = inventoryItemsTabs.GetData(UIButton.current.gameObject);

            if (null != inventoryItem)
            {
                SetActiveInventoryItem(inventoryItem);
            }
        }

        /// <summary>
        /// The caller's collection itself is stored, and later removals through a() change it. This
        /// must be called before A, which builds the tabs from it and reads its first element.
        /// </summary>
        public void SetupView(ICollection<RepositoryItem> f)
        {
            inventoryItems = f;
        }
        /// <summary>
        /// Removes each given item from the stored collection; ICollection.Remove skips items that
        /// are not present.
        /// </summary>
        public void a(ICollection<RepositoryItem> f)
        {
            foreach (var e in f)
                inventoryItems.Remove(e);
        }

        public void AddGroup(RepositoryItem f)
		{
            SetActiveInventoryItem(f);
        }

        public event EventHandler<InventoryEventArgs> OnInventoryChanged;

        public override void A(UnityViewProxy f)
        {
            // Scroll views are collected only on the first A, so B resets the same set each time.
            if (null == resetScrollViewHelpers)
            {
                resetScrollViewHelpers = UnityUIHelper.ResetScrollViewHelper.CollectScrollViews(base.gameObject, true);
            }

            base.A(f);

            // The tab set is rebuilt on each A from the two button arrays and the current items; B
            // disposes it and sets the field to null.
            inventoryItemsTabs = new TabButtons(CategoryActiveButtons, CategoryInactiveButtons, inventoryItems);

            // Each prefab's original parent is recorded once, before HidePrefabs runs; B destroys
            // all children under these recorded parents.
            if (false == parentTransformByPrefab.ContainsKey(ItemPrefab))
                parentTransformByPrefab.Add(ItemPrefab, ItemPrefab.transform.parent);
            if (false == parentTransformByPrefab.ContainsKey(LimitedItemPrefab))
                parentTransformByPrefab.Add(LimitedItemPrefab, LimitedItemPrefab.transform.parent);
            if (false == parentTransformByPrefab.ContainsKey(TileObjectPrefab))
                parentTransformByPrefab.Add(TileObjectPrefab, TileObjectPrefab.transform.parent);
            UnityUIHelper.HidePrefabs(ItemPrefab, LimitedItemPrefab, TileObjectPrefab);

            // The first item becomes active; an empty collection passes null.
            SetActiveInventoryItem(inventoryItems.FirstOrDefault());
            FillInventoryTabHeaders();
            E();
        }

        public override void B()
        {
            // Every root-item and icon dialogue inside the grid items gets B() before the parents'
            // children are destroyed. The map is then cleared, so a later A starts empty.
            foreach (GameObject itemGO in gridItemByRootDefinition.Values)
            {
                foreach (var DialogueItem in itemGO.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueRootItemContainerBase>(true))
                {
                    DialogueItem.B();
                }

                foreach (var Dialogue in itemGO.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(true))
                {
                    Dialogue.B();
                }
            }

            foreach (Transform parent in parentTransformByPrefab.Values)
            {
                parent.gameObject.DestroyAllChildren();
            }

            gridItemByRootDefinition.Clear();

            if (null != inventoryItemsTabs)
            {
                inventoryItemsTabs.Dispose();
                inventoryItemsTabs = null;
            }

            activeInventoryItem = null;

            UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers(resetScrollViewHelpers);

            // base.B runs last, after this view's own teardown.
            base.B();
        }

        protected override void C()
        {
            base.C();
            e();
            F();
        }

        //
        // Fields
        //
        public UnityEngine.GameObject[] CategoryActiveButtons;
        public UnityEngine.GameObject[] CategoryInactiveButtons;
        public UIScrollView ItemsPanel;
        public UnityEngine.GameObject ItemPrefab;
		public UnityEngine.GameObject LimitedItemPrefab;
        public UnityEngine.GameObject TileObjectPrefab;

        protected readonly string InventoryIconSmallFormat = za.bhw.xR();

        protected ICollection<RepositoryItem> inventoryItems;
        protected RepositoryItem activeInventoryItem;

        /// <summary>
        /// Maps each root definition to its grid GameObject; B walks its values for teardown and
        /// then clears it.
        /// </summary>
        private readonly Dictionary<RootDefinition, GameObject> gridItemByRootDefinition = new Dictionary<RootDefinition, GameObject>();
        private Dictionary<GameObject, Transform> parentTransformByPrefab = new Dictionary<GameObject, Transform>();
        private TabButtons inventoryItemsTabs;
        private IEnumerable<UnityUIHelper.ResetScrollViewHelper> resetScrollViewHelpers;
    }
}
