/*
 * Keeps the SMS payment dialogue's state, product and offer, and shows the dialogue once its asset
 * has loaded. Calls made before loading only record values. When the two-stage load finishes, the
 * dialogue objects are mapped by state and a recorded open is replayed. Closing resets the state
 * to UNDEFINED and hides the display.
 */
namespace CastleLife.View
{
   using System.Collections.Generic;
   using Common;
   using Life.Unity.Common.Mvc;
   using Life.Unity.View;
   using Life.Model;   
   using CastleLife.Model;
   using UnityEngine;

   public sealed class PixtelSmsPaymentViewComponent : UnityUIViewComponentBase
   {
      /// <summary>
      /// Filled once, in the content load handler, with six states. UNDEFINED has no entry, so
      /// ChangeDialogueState with UNDEFINED while loaded and open throws KeyNotFoundException.
      /// </summary>
      private readonly Dictionary<PixtelSmsPaymentState, GameObject> dialogueByState = new Dictionary<PixtelSmsPaymentState, GameObject>();

      private readonly IUnityModuleMediator parentMediator;
      private ApplicationViewMonoBehaviour.DialoguePixtelSmsPaymentBase cachedProcessor;

      private PixtelSmsPaymentState state = PixtelSmsPaymentState.UNDEFINED;
      private PaymentProduct paymentProduct;
      private OfferItem offerItem;

      /// <summary>
      /// isLoaded gates every display call, and isOpen tells the load handler whether to replay an
      /// open.
      /// </summary>
      private bool isLoaded;
      private bool isOpen;

      public PixtelSmsPaymentViewComponent(IUnityModuleMediator parentMediator, string resourcePack)
         : base(parentMediator.Facade)
      {
         this.parentMediator = parentMediator;
         this.LoadAsset(resourcePack);
      }

      public void OpenDialogue(PixtelSmsPaymentState state, PaymentProduct product, OfferItem offerItem)
      {
         this.isOpen = true;
         // isOpen is set first so ChangeDialogueState shows the state's dialogue when the asset is
         // already loaded.
         this.ChangeDialogueState(state);
         this.SetCurrentPaymentProduct(product, offerItem);
         if (isLoaded)
         {
            this.DisplayElement.SetActiveInSelf(true);
            this.DisplayElement.SelectCompatibleManager(true);
         }
      }

      public void CloseCurrentDialogue()
      {
         this.isOpen = false;
         // Resetting to UNDEFINED makes the mediator's Apply handling ignore presses until the
         // dialogue is reopened.
         this.state = PixtelSmsPaymentState.UNDEFINED;
         this.paymentProduct = null;
         this.offerItem = null;
         if (isLoaded)
         {
            this.DisplayElement.SelectCompatibleManager(false);
            this.DisplayElement.SetActiveInSelf(false);
         }
      }

      public void ChangeDialogueState(PixtelSmsPaymentState newState)
      {
         this.state = newState;
         if (isLoaded && isOpen)
         {
            this.cachedProcessor.A(this.dialogueByState[newState]);
         }
      }

      public void SetCurrentPaymentProduct(PaymentProduct product, OfferItem offerItem)
      {
         this.paymentProduct = product;
         this.offerItem = offerItem;
         if (isLoaded)
         {
            this.cachedProcessor.A(product, offerItem);
         }
      }

      public PixtelSmsPaymentState State
      {
         get
         {
            return this.state;
         }
      }

      public PaymentProduct Product
      {
         get
         {
            return this.paymentProduct;
         }
      }

      public bool IsOpen
      {
         get
         {
            return this.isOpen;
         }
      }

      /// <summary>
      /// First load stage: hides the display and loads its content. The overload below finishes
      /// setup when the content reports completion.
      /// </summary>
      protected override void OnLoadComplete()
      {
         this.DisplayElement.SetActiveInSelf(false);
         
         this.DisplayElement.Content.OnLoadComplete += this.OnLoadComplete;
         this.DisplayElement.Content.Load(this.Facade);
         
         base.OnLoadComplete();
      }

      private void OnLoadComplete(object sender, System.EventArgs e)
      {
         // Unsubscribes itself so the dictionary is filled only once; a second run would throw on
         // the duplicate keys.
         this.DisplayElement.Content.OnLoadComplete -= this.OnLoadComplete;

         this.cachedProcessor = this.DisplayElement.GetComponentInWindowGameObject<ApplicationViewMonoBehaviour.DialoguePixtelSmsPaymentBase>(false) as ApplicationViewMonoBehaviour.DialoguePixtelSmsPaymentBase;
         this.dialogueByState.Add(PixtelSmsPaymentState.CODE, this.cachedProcessor.DialogueCode);
         this.dialogueByState.Add(PixtelSmsPaymentState.CODE_RETRY, this.cachedProcessor.DialogueCodeRetry);
         this.dialogueByState.Add(PixtelSmsPaymentState.CONFIRM, this.cachedProcessor.DialogueConfirm);
         this.dialogueByState.Add(PixtelSmsPaymentState.FAILED, this.cachedProcessor.DialoguePurchaseFailed);
         this.dialogueByState.Add(PixtelSmsPaymentState.PENDING, this.cachedProcessor.DialoguePurchasePending);
         this.dialogueByState.Add(PixtelSmsPaymentState.SENDING, this.cachedProcessor.DialoguePurchaseSending);
         this.isLoaded = true;
         
         // Replays an open requested before loading, using the recorded state, product and offer.
         if (isOpen)
         {
            this.OpenDialogue(this.state, this.paymentProduct, this.offerItem);
         }
         else
         {
            this.DisplayElement.SetActiveInSelf(false);
         }
      }
   }
}
