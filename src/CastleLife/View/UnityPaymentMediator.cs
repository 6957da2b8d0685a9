/*
 * Turns payment results into player-facing popups. A successful purchase asks the controller for a
 * reward popup and then raises a rent-success prompt on the view. Failed retrievals and failed
 * purchases both go to PromptToEnableBilling, and only purchases pass a message along. Cancel and
 * Busy show nothing, and with DisplayErrorType.None every error stays silent.
 */
using System.Collections.Generic;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.View;

namespace CastleLife.View
{
	public sealed class UnityPaymentMediator : UnityMediator<UnityPaymentMediator>
	{
		public enum DisplayErrorType
		{
			None,
			NativeAlert,
			UI
		}

		/// <summary>
		/// Fixed at construction; None matches no case in PromptToEnableBilling, so errors are
		/// ignored.
		/// </summary>
		private DisplayErrorType displayError;

		public UnityPaymentMediator(DisplayErrorType displayType = DisplayErrorType.None)
		{
			displayError = displayType;
		}

		public override void RegisterNotificationInterests()
		{
			base.GetView().RegisterMediator(this, new string[] { PaymentRetrievedNotification.ID, PaymentPurchasedNotification.ID });
		}

		public override void HandleNotification(IViewNotification notification)
		{
			if (notification.GetID() == PaymentRetrievedNotification.ID)
			{
				PaymentRetrievedNotification paymentRetrievedNotification = notification as PaymentRetrievedNotification;
				// Any result other than Success or Busy counts as a retrieval failure. No message
				// is passed, so NativeAlert mode falls back to the in-game prompt.
				if (paymentRetrievedNotification.Result != PaymentResult.Success && paymentRetrievedNotification.Result != PaymentResult.Busy)
				{
					PromptToEnableBilling(null);
				}
			}
			else if (notification.GetID() == PaymentPurchasedNotification.ID)
			{
				PaymentPurchasedNotification paymentPurchasedNotification = notification as PaymentPurchasedNotification;
				switch (paymentPurchasedNotification.Result)
				{
				case PaymentResult.Success:
					// The reward request goes through the controller, and the rent prompt is then
					// raised on the view.
					ShowRewardPopup();
					ShowRentIslandPopup();
					break;
				case PaymentResult.Cancel:
					break;
				case PaymentResult.Busy:
					break;
				default:
					PromptToEnableBilling(paymentPurchasedNotification.Message);
					break;
				}
			}
		}

		private void ShowRewardPopup()
		{
			// Wraps the single reward definition with id 8322 in a list for the rewards
			// notification.
			base.GetController().SendNotification(new PlayerRewardsNotification
			{
				RewardDefinitions = new List<RewardDefinition>
				{
					base.Facade.c().Rewards.Get(8322u)
				}
			});
		}

		private void ShowRentIslandPopup()
		{
			base.GetView().NotifyObservers(new UnityOpenPromptNotification(new UnityPromptGenericAlertViewComponent(this, base.Facade, "rent_success.generic_title", "rent_success.generic_content", "generic.ok", "generic.yes", "generic.no"), this, null));
		}

		private void PromptToEnableBilling(string message)
		{
			switch (displayError)
			{
			case DisplayErrorType.UI:
				PromptToEnableBillingUI();
				break;
			case DisplayErrorType.NativeAlert:
				// A native alert needs text, so a null or empty message falls back to the in-game
				// UI prompt instead.
				if (!string.IsNullOrEmpty(message))
				{
					new UnityNativeDialogAlert(base.Facade.d().GetValue("generic.error"), message, base.Facade.d().GetValue("generic.ok"), null).Show();
				}
				else
				{
					PromptToEnableBillingUI();
				}
				break;
			}
		}

		private void PromptToEnableBillingUI()
		{
			base.GetView().NotifyObservers(new UnityOpenPromptNotification(new UnityPromptGenericAlertViewComponent(this, base.Facade, "generic.error", "payment.prompt.content", "generic.ok", "generic.yes", "local.notification.button.cancel"), this, null));
		}
	}
}
