/*
 * Drives an SMS payment dialogue as a small state machine between a payment object and a lazily
 * created view component. Static entry points reach the single live instance, recorded in the
 * constructor and cleared in OnRemove, and open the dialogue in the code, confirm or pending
 * state. View button events move the dialogue between states and start or cancel a transaction
 * check. The check's result callback then closes the dialogue or shows the failed or pending
 * state. Regaining focus asks the payment object to restore a purchase request.
 */
namespace CastleLife.View
{
   using System;
   using CastleLife.Model;
   using Common.Mvc;
   using Life.Controller;
   using Life.Unity.Common.Mvc;
   using Life.Unity.Model;
   using Life.Unity.View;
   using UnityEngine;

   using PaymentProduct = Life.Model.PaymentProduct;

   internal sealed class PixtelSmsPaymentMediator : UnityMediator<PixtelSmsPaymentMediator>
   {
      /// <summary>
      /// Only one mediator is reachable statically. A later construction replaces the earlier one,
      /// and after OnRemove the static methods do nothing.
      /// </summary>
      private static PixtelSmsPaymentMediator instance;

      private readonly UnityPixtelSmsPayment payment;
      /// <summary>
      /// Factory for the view component. It is called when OpenDialogue finds no component, so the
      /// view is not created until a dialogue is first needed.
      /// </summary>
      private readonly Func<IUnityModuleMediator, PixtelSmsPaymentViewComponent> viewComponentDelegate;
      /// <summary>
      /// Handle returned by CheckTransaction for the transaction being sent. It is used only to
      /// cancel while the dialogue is in SENDING and is not cleared when the check finishes.
      /// </summary>
      private PixtelSmsPaymentManager paymentManager;

      private PixtelSmsPaymentViewComponent viewComponent;

      public PixtelSmsPaymentMediator(UnityPixtelSmsPayment payment, Func<IUnityModuleMediator, PixtelSmsPaymentViewComponent> viewComponentDelegate)
      {
         instance = this;
         this.payment = payment;
         // Unsubscribed in OnRemove so the payment object no longer calls back into a destroyed
         // mediator.
         this.payment.CompletePurchaseRequest += PaymentOnProductCanceled;
         this.viewComponentDelegate = viewComponentDelegate;
      }

      /// <summary>
      /// Chooses PENDING or CONFIRM for the product; does nothing when no mediator is registered.
      /// </summary>
      public static void OpenPendingServerDialogue(PaymentProduct product)
      {
         if (null != instance)
         {
            instance.OpenPendingServerDialogueInternal(product);
         }
      }

      /// <summary>
      /// Opens the code entry dialogue without a product; does nothing when no mediator is
      /// registered.
      /// </summary>
      public static void StartSms()
      {
         if (null != instance)
         {
            instance.StartSmsInternal();
         }
      }

      public static void SetPixtelWebViewType(UnityPixtelSmsPayment.WebViewType webViewType)
      {
         if (null != instance)
         {
            instance.SetPixtelWebViewTypeInternal(webViewType);
         }
      }

      /// <summary>
      /// Is called when the extended MediatorBase instance is initialized (Not). M.e. OnRegister is (not) called before OnInitialize.
      /// </summary>
      public override void RegisterNotificationInterests()
      {
         // Focus regain is the only notification followed. Dialogue changes come from view events
         // and payment callbacks instead.
         GetView().RegisterMediator(this, new[] { UnityFocusRegainedNotification.ID });
      }

      /// <summary>
      /// Initializes the mediator completely. There are no elements in here that need to be async, like for
      /// example UI. In this manner the required Dependencies for the Rootview are instantiated first and the
      /// rootview can be accessed fully directly after instantiation.
      /// </summary>
      public override void OnRegister()
      {
         base.OnRegister();
      }

      /// <summary>
      /// Is called when a followed notifications is dispatched.
      /// </summary>
      /// <param name = "viewNotification">The specific ViewNotification instance</param>
      public override void HandleNotification(IViewNotification viewNotification)
      {
         if (viewNotification.GetID() == UnityFocusRegainedNotification.ID)
         {
            // Runs on every focus regain, whether or not a dialogue is open.
            payment.RestorePurchaseRequest();
         }
      }

      public override void OnRemove()
      {
         // Disposes the view only if it was ever created, then drops the reference.
         if (viewComponent != null)
         {
            viewComponent.Dispose();
         }
         viewComponent = null;
         payment.CompletePurchaseRequest -= PaymentOnProductCanceled;
         // Clearing the static reference turns later static calls into no-ops.
         instance = null;
         base.OnRemove();
      }

      private void OpenPendingServerDialogueInternal(PaymentProduct product)
      {
         // If the payment object reports a completed purchase request for this product id, the
         // dialogue opens in PENDING; otherwise it asks the user to confirm.
         if (payment.CheckCompletePurchaseRequest(product.ProductId))
         {
            OpenDialogue(PixtelSmsPaymentState.PENDING, product);
         }
         else
         {
            OpenDialogue(PixtelSmsPaymentState.CONFIRM, product);
         }
      }

      private void StartSmsInternal()
      {
         OpenDialogue(PixtelSmsPaymentState.CODE);
      }

      private void SetPixtelWebViewTypeInternal(UnityPixtelSmsPayment.WebViewType webViewType)
      {
         payment.ShowWebView(webViewType);
      }

      /// <summary>
      /// With no product, the dialogue opens at once with a null product and offer. With a product,
      /// it opens only after an offer item has been created for it.
      /// </summary>
      private void OpenDialogue(PixtelSmsPaymentState nextState, PaymentProduct product = null)
      {
         if (viewComponent == null)
         {
            viewComponent = viewComponentDelegate(this);
            // Subscribed only when the component is created, so the handler is attached once per
            // component.
            viewComponent.OnEvent += DialogueOnStateChange;
         }
         // An already open dialogue is left as it is; the requested state and product are dropped,
         // not queued.
         if (viewComponent.IsOpen == false)
         {
            if (product != null)
            {
               Life.Model.OfferDefinition offerDefinition = Facade.Definitions.Offers.GetDefinition(product.PaymentIdentifier);
               // If the payment identifier has no offer definition, nothing opens and nothing is
               // logged.
               if (null != offerDefinition)
               {
                  // The dialogue opens inside the callback, applying the state and product
                  // captured here when the offer item arrives. The open check above is not
                  // repeated at that point.
                  GetController().SendNotification(new OfferCreateSingleNotification
                                            {
                                               Definition = offerDefinition,
                                               Callback = offerItem => viewComponent.OpenDialogue(nextState, product, offerItem)
                                            });
               }
            }
            else
            {
               viewComponent.OpenDialogue(nextState, null, null);
            }
         }
      }

      private void CloseCurrentDialogue()
      {
         if (viewComponent != null)
         {
            viewComponent.CloseCurrentDialogue();
         }
      }

      private PixtelSmsPaymentState GetStateOfDialogue()
      {
         if (viewComponent != null)
         {
            return viewComponent.State;
         }
         // With no view, UNDEFINED is returned, and it matches none of the Apply branches in
         // DialogueOnStateChange.
         return PixtelSmsPaymentState.UNDEFINED;
      }

      /// <summary>
      /// State changes before the view exists are dropped; once it exists, the component stores
      /// them even if its asset has not loaded.
      /// </summary>
      private void SetStateOfDialogue(PixtelSmsPaymentState state)
      {
         if (viewComponent != null)
         {
            viewComponent.ChangeDialogueState(state);
         }
      }

      /// <summary>
      /// Subscribed to the payment object's CompletePurchaseRequest event. It opens the code entry
      /// dialogue and has no effect while a dialogue is already open.
      /// </summary>
      private void PaymentOnProductCanceled(UnityPixtelSmsPayment.Product product)
      {
         this.OpenDialogue(PixtelSmsPaymentState.CODE);
      }

      private void DialogueOnStateChange(object view, ViewEventArguments args)
      {
         switch (args.Action)
         {
            // Apply acts on the current state. CONFIRM starts the transaction check, PENDING or
            // FAILED return to CONFIRM for another try, and CODE or CODE_RETRY validate the code
            // in args.Parameter. Other states ignore Apply.
            case ViewEventAction.Apply:
               
               // book product
               if (GetStateOfDialogue() == PixtelSmsPaymentState.CONFIRM)
               {
                  // SENDING is set before CheckTransaction. A callback that runs before the call
                  // returns therefore keeps its result, and a Cancel during the check goes to the
                  // payment manager.
                  SetStateOfDialogue(PixtelSmsPaymentState.SENDING);
                  // The product comes from the view component, set when the dialogue opened; the
                  // result arrives in CheckForProductBookComplete.
                  this.paymentManager = payment.CheckTransaction(viewComponent.Product.ProductId, this.CheckForProductBookComplete);
               }
               else if (GetStateOfDialogue() == PixtelSmsPaymentState.PENDING || GetStateOfDialogue() == PixtelSmsPaymentState.FAILED)
               {
                  SetStateOfDialogue(PixtelSmsPaymentState.CONFIRM);
               }
               else if (GetStateOfDialogue() == PixtelSmsPaymentState.CODE || GetStateOfDialogue() == PixtelSmsPaymentState.CODE_RETRY)
               {
                  // A valid code closes the dialogue; an invalid one switches to CODE_RETRY, where
                  // Apply can be pressed again.
                  if (payment.CheckInAppPurchase(args.Parameter))
                  {
                     CloseCurrentDialogue();
                  }
                  else
                  {
                     SetStateOfDialogue(PixtelSmsPaymentState.CODE_RETRY);
                  }
               }
               break;
            case ViewEventAction.Cancel:
            case ViewEventAction.Close:
               // While SENDING, Cancel and Close do not close the dialogue; they only ask the
               // payment manager to cancel. The dialogue then changes only through the check
               // callback, and if no manager exists the press is ignored.
               if (GetStateOfDialogue() == PixtelSmsPaymentState.SENDING)
               {
                  if (null != this.paymentManager)
                  {
                     this.paymentManager.InvokeCancel();
                  }
               }
               else
               {
                  CloseCurrentDialogue();
               }
               break;
            // Continue switches to code entry whatever the current state.
            case ViewEventAction.Continue:
               this.SetStateOfDialogue(PixtelSmsPaymentState.CODE);
               break;
         }
      }

      /// <summary>
      /// Maps the check result onto the dialogue: Booked and Canceled close it, Failed shows
      /// FAILED, and SentOnly and Pending both show PENDING. Any other value leaves it unchanged.
      /// </summary>
      private void CheckForProductBookComplete(UnityPixtelSmsPayment.CheckState checkState)
      {
         if (checkState == UnityPixtelSmsPayment.CheckState.Booked)
         {
            CloseCurrentDialogue();
         }
         else if (checkState == UnityPixtelSmsPayment.CheckState.Failed)
         {
            this.SetStateOfDialogue(PixtelSmsPaymentState.FAILED);
         }
         else if (checkState == UnityPixtelSmsPayment.CheckState.SentOnly)
         {
            this.SetStateOfDialogue(PixtelSmsPaymentState.PENDING);
         }
         else if (checkState == UnityPixtelSmsPayment.CheckState.Pending)
         {
            this.SetStateOfDialogue(PixtelSmsPaymentState.PENDING);
         }
         else if (checkState == UnityPixtelSmsPayment.CheckState.Canceled)
         {
            CloseCurrentDialogue();
         }
      }
   }
}
