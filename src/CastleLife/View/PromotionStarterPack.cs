namespace CastleLife.View
{
	using Common.Mvc;
	using Life.Model;
	using Life.Model.Remote;
	using Life.Unity.Common.Mvc;
	using Life.Unity.Model;
	using Life.Unity.View;
	using System;
	using System.Collections.Generic;
	using System.Linq;


	/// <summary>
	/// Promotion to display when available.
	/// </summary>
	internal class PromotionStarterPack : IPromotion, IDisposable
	{
		private readonly IUnityModuleMediator parentMediator;
		private readonly Func<IUnityModuleMediator, PromoStarterPackViewComponent> viewComponentDelegate;

		/// <summary>
		/// The four ids are fixed definition ids resolved once in the constructor; each must exist
		/// in the loaded definitions, or the fields built from them do not hold the intended
		/// definitions.
		/// </summary>
		private readonly uint offerPackageBundle01Id = 5408;
		private readonly uint artifactStarterPackId = 5409;
		private readonly uint categoryResourcesId = 102;
		private readonly uint taskAchievementLevel03Id = 1967;

		private readonly OfferDefinition offerPackageBundle01Definition;
		private readonly ArtifactDefinition artifactStartPackDefinition;
		private readonly CategoryDefinition categoryResourcesDefinition;
		private readonly TaskDefinition taskAchievementLevelDefinition;

		private Action<IPromotion> FinishedCallback;
		private PromoStarterPackViewComponent viewComponent;
		/// <summary>
		/// Any click counts as using the promotion, so after the first press IsQueuedOrUsed is true
		/// for the rest of this instance's life.
		/// </summary>
		private int clickCount = 0;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="PromotionStarterPack" /> class.
		/// </summary>
		/// <param name="parentMediator">The parent mediator.</param>
		/// <param name="viewComponentDelegate">The view component delegate.</param>
		public PromotionStarterPack(IUnityModuleMediator parentMediator, Func<IUnityModuleMediator, PromoStarterPackViewComponent> viewComponentDelegate)
		{
			this.parentMediator = parentMediator;
			this.viewComponentDelegate = viewComponentDelegate;
			this.offerPackageBundle01Definition = this.parentMediator.Facade.c().Offers.A(this.offerPackageBundle01Id);
			this.artifactStartPackDefinition = this.parentMediator.Facade.c().Artifacts.A(this.artifactStarterPackId);
			this.categoryResourcesDefinition = this.parentMediator.Facade.c().Categories.A(this.categoryResourcesId);
			this.taskAchievementLevelDefinition = this.parentMediator.Facade.c().Tasks.A(this.taskAchievementLevel03Id);
		}

		#endregion

		#region IPromotion Interface

		/// <summary>
		/// Occurs when [promotion finished callback].
		/// </summary>
		public event Action<IPromotion> PromotionFinishedCallback
		{
			add
			{
				this.FinishedCallback += value;
			}
			remove
			{
				this.FinishedCallback -= value;
			}
		}

		/// <summary>
		/// Presents the promotion.
		/// </summary>
		public void PresentPromotion()
		{ 
			// A new view component is built on every call; the previous one is not disposed here,
			// so this relies on PresentPromotion being called once per view start.
			this.viewComponent = this.viewComponentDelegate(this.parentMediator);

			this.viewComponent.Selected += OnCallToActionButtonPressed;

			// SwitchService runs only while the pack is still buyable; otherwise the view stays in
			// the state the delegate created.
			if (this.CanBuyStarterPack())
			{
				this.viewComponent.Activate();
			}
		}

		/// <summary>
		/// Determines whether this instance can present promotion.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance can present promotion; otherwise, <c>false</c>.
		/// </returns>
		public bool CanPresentPromotion()
		{
			return !IsQueuedOrUsed();
		}

		/// <summary>
		/// Handles the notification.
		/// </summary>
		/// <param name="notification">The notification.</param>
		public void HandleNotification(IViewNotification notification)
		{
			// Before PresentPromotion, and again after DisposePromotion, there is no view, so
			// every notification is dropped.
			if (this.viewComponent == null)
			{
				// ignore notifications
				return;
			}

			// While the view is unfinished, an item value update re-checks buyability so the view
			// can switch once the resource condition becomes true.
			if (!this.viewComponent.Activated && UserUpdateItemValueNotification.ID == notification.GetID())
			{
				if (this.CanBuyStarterPack())
				{
					this.viewComponent.Activate();
				}
			}
			else if (OfferExecutedNotification.ID == notification.GetID())
			{
				// The cast assumes the id match means the type matches; a mismatched type would
				// give null and throw on OfferItem.
				var offerExecutedNotification = notification as OfferExecutedNotification;

				if (this.offerPackageBundle01Definition == offerExecutedNotification.OfferItem.e())
				{
					// The view is disposed before the finished callback runs, so handlers see the
					// promotion already torn down. FinishedCallback must have a subscriber or this
					// call throws.
					DisposePromotion();

					// notify promotion is finished
					this.FinishedCallback(this);
				}
			}
			else if (QuestTaskFinishedNotification.ID == notification.GetID())
			{
				var questTaskFinishedNotification = notification as QuestTaskFinishedNotification;

				if (this.taskAchievementLevelDefinition == questTaskFinishedNotification.TaskDefinition)
				{
					// Reaching the level task changes whether the pack is buyable, so the view is
					// told the current result.
					this.viewComponent.Activate(this.CanBuyStarterPack());
				}
			}
		}

		/// <summary>
		/// Dispose the instance of this promotion
		/// </summary>
		public void Dispose()
		{
			this.DisposePromotion();
		}

		#endregion

		/// <summary>
		/// Methods for handling sale package
		/// </summary>
		private void OnCallToActionButtonPressed()
		{
			// Counting before the shop request means the IsQueuedOrUsed check below is always true
			// and the view is always disposed after a press.
			this.clickCount++;

			// update the page of the shop
			var notifierView = this.parentMediator.GetView();
			var notification = new UnityShopEventNotification();
			notification.Event = ViewEventAction.SelectCategory;
			// The shop page comes from the first entry of the offer's list; if that entry is not
			// an InherenceDefinition, ShopDefinition is null.
			notification.ShopDefinition = this.offerPackageBundle01Definition.c().FirstOrDefault() as InherenceDefinition;
			notification.ObjectParameters = new object[] { this.offerPackageBundle01Definition.e().FirstOrDefault(), new OfferDefinition[] { this.offerPackageBundle01Definition } };
			notifierView.NotifyObservers(notification);

			if (this.IsQueuedOrUsed())
			{
				this.DisposePromotion();
			}
		}

		/// <summary>
		/// Determines whether [has already queued or used artifact crate] [the specified begin time].
		/// </summary>
		/// <returns></returns>
		private bool IsQueuedOrUsed()
		{
			// check if resource crate artifact is queued or already used
			var artifactGroupUsed = this.parentMediator.Facade.D().j().A(this.artifactStartPackDefinition, false);
			var queuedCount = artifactGroupUsed.Count;

			// Used means either a click in this session or a queued count that reaches the
			// artifact's ap limit; for example, with ap 1 a single queued artifact hides the
			// promotion.
			return this.clickCount > 0 || queuedCount >= this.artifactStartPackDefinition.Limit;
		}

		/// <summary>
		/// Determines whether this instance can buy starter pack.
		/// </summary>
		private bool CanBuyStarterPack()
		{
			// Buyable only when unused and the resources category accepts the current user data.
			return !this.IsQueuedOrUsed() && this.categoryResourcesDefinition.A(this.parentMediator.Facade.D());
		}

		private void DisposePromotion()
		{
			// dispose the promo disable component handler
			if (this.viewComponent != null)
			{
				this.viewComponent.Dispose();
				this.viewComponent = null;
			}
		}
	}


	/// <summary>
	/// Holds only the promotions that could be presented at start and forwards view notifications
	/// to them.
	/// </summary>
	internal sealed class PromotionsMediator : UnityMediator<PromotionsMediator>
	{
		private readonly IEnumerable<Func<IUnityModuleMediator, IPromotion>> promotionDelegates;
		private List<IPromotion> promotions;

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="PromotionsMediator"/> class.
		/// </summary>
		/// <param name="promotionDelegates">List of promo delegates.</param>
		public PromotionsMediator(IEnumerable<Func<IUnityModuleMediator, IPromotion>> promotionDelegates)
		{
			this.promotionDelegates = promotionDelegates;
		}
		#endregion

		#region PureMVC overrides
		/// <summary>
		/// Called when the mediator is registered.
		/// </summary>
		public override void RegisterNotificationInterests()
		{
			this.GetView().RegisterMediator(this, CustomNotificationBase<ViewStartedNotification>.ID, CustomNotificationBase<OfferExecutedNotification>.ID,
				CustomNotificationBase<QuestTaskFinishedNotification>.ID, CustomNotificationBase<UserUpdateItemValueNotification>.ID);
		}

		/// <summary>
		/// Called ones a notification is handled.
		/// </summary>
		/// <param name="notification">Notification to handle.</param>
		public override void HandleNotification(IViewNotification notification)
		{
			if (ViewStartedNotification.ID == notification.GetID())
			{
				// ViewStartedNotification presents every kept promotion; every other subscribed
				// notification goes to HandleNotification.
				foreach (var promo in this.promotions)
				{
					promo.PresentPromotion();
				}
			}
			else
			{
				foreach (var promo in this.promotions)
				{
					promo.HandleNotification(notification);
				}
			}
		}

		/// <summary>
		/// Call to start the instance.
		/// </summary>
		public override void OnRegister()
		{
			// The list is built in a() and not in the constructor, so A(notification) and B()
			// assume a() has already run.
			this.promotions = new List<IPromotion>();

			foreach (var promotionDelegate in this.promotionDelegates)
			{
				var promotion = promotionDelegate(this);

				// Promotions that cannot be presented are dropped without being disposed or
				// subscribed.
				if (promotion.CanPresentPromotion())
				{
					promotion.PromotionFinishedCallback += this.OnPromotionFinished;
					promotions.Add(promotion);
				}
			}

			this.Loaded();
		}

		/// <summary>
		/// Previous to doing a reset of this instance.
		/// </summary>
		public override void OnRemove()
		{
			// call the Dispose method of every promotion
			foreach (var promotion in this.promotions)
			{
				// Each promotion is disposed before base cleanup, while the mediator is still in
				// place.
				promotion.Dispose();
			}

			base.OnRemove();
		}

		#endregion

		/// <summary>
		/// Registering on the view already ran OnRegister, which attached OnPromotionFinished to
		/// every kept promotion; nothing is left to set up here.
		/// </summary>
		internal void SetupHandler()
		{
		}

		/// <summary>
		/// Called when a promotion has finished.
		/// </summary>
		/// <param name="promotion">The promotion that finished.</param>
		private void OnPromotionFinished(IPromotion promotion)
		{
		}
	}
}
