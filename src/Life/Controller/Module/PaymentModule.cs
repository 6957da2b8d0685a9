/*
 * Bridges a payment implementor and the MVC controller. The constructor registers only the startup
 * command. Setup hands two callbacks to the implementor's Startup, and when startup succeeds
 * HandleSetupResults registers the retrieve, purchase and shutdown commands and can restore
 * purchase history. Purchases go through the PaymentProxy created in that callback, after first
 * asking any registered remote handler for a nonce. Verification requests from the implementor get
 * an unverified answer that needs an online check unless a remote verifier replaces it, and
 * purchased entries become offers through the offer create and execute notifications. Executed
 * records whether startup succeeded, so Dispose runs Shutdown only when it is still owed.
 */
using System;
using System.Diagnostics;

using Common.Collection;
using Common.Diagnostics;
using Common.Linq;
using Common.Mvc;

using Life.Controller.Commands;
using Life.Model.Data;

namespace Life.Controller.Module
{
  /// <summary>
  /// Payment module. Connects the payment implementor with the controller.
  /// </summary>
  public sealed class PaymentModule : IModule, IDisposable
  {
    /// <summary>Payment proxy member field.</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Model.PaymentProxy paymentProxy = null;

    /// <summary>Executed field.</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool executed = false;

    #region Private fields

    private readonly Common.Mvc.IMvcHandler mvc;
    /// <summary>
    /// Name used to look up the user model proxy on every UserProxy access, so a proxy registered
    /// after construction is still found.
    /// </summary>
    private readonly string userProxyName;
    /// <summary>
    /// Receives both Startup callbacks in Setup and the event subscriptions that Dispose removes.
    /// </summary>
    private readonly Model.IPaymentImplementor paymentImplementor;
    /// <summary>
    /// Volatile because Setup writes it and HandleSetupResults reads it from the startup callback,
    /// which may run on another thread.
    /// </summary>
    private volatile bool handleHistoryOnStartup;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Module.PaymentModule" /> class.</summary>
    /// <param name="mvc">Mvc.</param>
    /// <param name="userProxyName">User proxy name.</param>
    /// <param name="paymentImplementor">Payment implementor.</param>
    public PaymentModule(Common.Mvc.IMvcHandler mvc, string userProxyName, Model.IPaymentImplementor paymentImplementor)
    {
      this.mvc = mvc;
      this.userProxyName = userProxyName;
      this.paymentImplementor = paymentImplementor;

      // Only the startup command exists before Setup runs; Dispose removes it last.
      mvc.GetController().RegisterCommand(PaymentStartupNotification.ID, new PaymentStartupCommand(this));
    }

    /// <summary>Gets the user proxy.</summary>
    /// <value>The user proxy.</value>
    internal Model.IUserProxy UserProxy
    {
      get
      {
        // Looked up fresh each time, and the as cast yields null when the named model is not an
        // IUserProxy. HandleSetupResults and HandleMandatePurchase therefore need the user proxy
        // registered under userProxyName before they run.
        return mvc.ModelHandler.RetrieveModelProxy(userProxyName) as Model.IUserProxy;
      }
    }

    /// <summary>Gets or sets the payment proxy.</summary>
    /// <value>The payment proxy.</value>
    internal Model.PaymentProxy PaymentProxy
    {
      // Null until HandleSetupResults runs; each setup callback replaces it with a new proxy.
      get { return paymentProxy; }
      private set { paymentProxy = value; }
    }

    /// <summary>Gets or sets a value indicating whether this <see cref="PaymentModule"/> is executed.</summary>
    /// <value><c>true</c> if executed; otherwise, <c>false</c>.</value>
    internal bool Executed
    {
      // Set from the startup result and cleared by Shutdown; Dispose uses it to decide whether
      // Shutdown is still owed.
      get { return executed; }
      private set { executed = value; }
    }

    public void Dispose()
    {
      // Unsubscribes before Shutdown so no verification or result event reaches this module while
      // its commands are being removed.
      paymentImplementor.PurchaseVerification -= HandleRetrieveMandate;
      paymentImplementor.PurchaseResult -= HandlePurchaseMandate;

      // Shutdown sets Executed to false, so a module whose startup failed, or one already shut
      // down by command, skips a second cleanup.
      if (Executed)
      {
        Shutdown();
      }

      // Removed last, because it is the only command the constructor registered.
      mvc.GetController().RemoveCommand(PaymentStartupNotification.ID);
    }

    #region Module methods

    /// <summary>Startup this module.</summary>
    /// <param name="handleHistoryOnStartup">Handle history.</param>
    internal void Setup(bool handleHistoryOnStartup)
    {
      // Stored before Startup is called because the startup callback reads it.
      this.handleHistoryOnStartup = handleHistoryOnStartup;

      // Subscribed before Startup so verification requests raised during startup are answered.
      paymentImplementor.PurchaseVerification += HandleRetrieveMandate;
      paymentImplementor.PurchaseResult -= HandlePurchaseMandate;
      // HandleSetupResults receives the startup outcome, and HandleMandatePurchase is called with
      // an identifier and purchase state for each entry.
      paymentImplementor.Startup(HandleSetupResults, HandleMandatePurchase);
    }

    /// <summary>Purchases an payment product.</summary>
    /// <param name="product">Product.</param>
    /// <exception cref="System.ArgumentNullException">Thrown if <paramref name="product"/> is null.</exception>
    /// <exception cref="System.ArgumentException">Thrown if the product identifier is null or empty.</exception>
    internal void Purchase(Model.PaymentProduct product)
    {
      if (product == null)
      {
        throw new ArgumentNullException("product");
      }
      var productId = product.ProductId;
      // Stays empty unless a remote handler calls back before SendNotification returns; an empty
      // nonce is passed on unchanged.
      var nonce = string.Empty;

      // A product with a null or empty id is rejected before any notification is sent.
      if (string.IsNullOrEmpty(productId))
      {
        throw new ArgumentException("Product payload is empty.");
      }

      try
      {
        // The nonce request is optional: when no handler is registered, the purchase goes ahead
        // with the empty nonce.
        if (mvc.GetController().IsRegistered(RemotePurchaseMandateRequestNotification.ID))
        {
          var notification = new RemotePurchaseMandateRequestNotification();
          notification.Package = productId;
          // The callback ignores the echoed package and keeps only the nonce.
          notification.Callback = (package, nonceValue) => { nonce = nonceValue; };

          mvc.GetController().SendNotification(notification);
        }

        // Uses the proxy created in HandleSetupResults. Exceptions from here or from the nonce
        // request are swallowed, so the caller gets no failure signal.
        PaymentProxy.A(productId, nonce);
      }
      catch (Exception)
      {
        // no action
      }
    }

    /// <summary>Shutdown this module.</summary>
    internal void Shutdown()
    {
      // Cleared first so a later Dispose does not call Shutdown again.
      Executed = false;

      // Undoes the three registrations made by a successful HandleSetupResults; the startup
      // command stays until Dispose.
      mvc.GetController().RemoveCommand(PaymentRetrieveNotification.ID);
      mvc.GetController().RemoveCommand(PaymentPurchaseNotification.ID);
      mvc.GetController().RemoveCommand(PaymentShutdownNotification.ID);

      if (paymentImplementor != null)
      {
        // Cleanup is called on every Shutdown, whether it comes from the shutdown command or from
        // Dispose.
        paymentImplementor.Cleanup();
      }
    }

    #endregion

    #region Mandate handling methods

    /// <summary>Handles the retrieve mandate.</summary>
    /// <param name="purchaseData">Purchase data.</param>
    /// <param name="receipt">Transaction information.</param>
    /// <param name="signature">Transaction signature.</param>
    /// <returns>A local mandate to be verified later.</returns>
    private Model.PaymentVerifyData HandleRetrieveMandate(string purchaseData, string receipt, string signature)
    {
      // Default answer when no remote verifier is registered or the request throws: unverified,
      // needing an online check, and echoing the three inputs.
      var verifyDataReturn = new Model.PaymentVerifyData()
                             {
                               Verified = false,
                               NeedsOnlineCheck = true,
                               PurchaseData = purchaseData,
                               Receipt = receipt,
                               Signature = signature,
                             };

      try
      {
        if (mvc.GetController().IsRegistered(RemotePurchaseVerifyRequestNotification.ID))
        {
          var notification = new RemotePurchaseVerifyRequestNotification();
          notification.PurchaseData = purchaseData;
          notification.Signature = signature;
          notification.Receipt = receipt;
          // The remote verifier replaces the whole result object, not just its flags, and only if
          // it calls back before SendNotification returns.
          notification.Callback = (verifyData) => { verifyDataReturn = verifyData; };

          mvc.GetController().SendNotification(notification);
        }
      }
      catch
      {
        // no action
      }

      // Becomes the return value of the implementor's PurchaseVerification event.
      return verifyDataReturn;
    }

    /// <summary>Handles the purchase mandate.</summary>
    /// <param name="result">Result.</param>
    /// <param name="verifyData">Verify data.</param>
    private void HandlePurchaseMandate(Model.PaymentResult result, Model.PaymentVerifyData verifyData)
    {
      if ((result == Model.PaymentResult.Success) && verifyData.Verified && !verifyData.NeedsOnlineCheck)
      {
      }
    }

    /// <summary>Handles the setup results.</summary>
    /// <param name="startupSuccess">Startup success.</param>
    private void HandleSetupResults(bool startupSuccess)
    {
      // Executed mirrors the startup result even on failure, so Dispose then skips Shutdown.
      Executed = startupSuccess;
      PaymentProxy = new Model.PaymentProxy(paymentImplementor);

      // The proxy is created and registered even when startup failed, so Purchase finds a proxy
      // either way.
      mvc.ModelHandler.RegisterModelProxy(PaymentProxy);

      // On failure no payment commands are registered and history is not restored.
      if (startupSuccess == false)
      {
        Log.Error("Payment initalization failed", "Payment initalization callback returned negative result.");
        return;
      }

      if (handleHistoryOnStartup)
      {
        // Passes the PaymentIdentifier of every paid offer to the implementor, with HandleOfferId
        // doing the mapping.
        paymentImplementor.PurchaseHistoryRestore(UserProxy.ItemManager.Definitions.Offers.GetPaidOffers().Select(HandleOfferId));
      }

      // Registered only after a successful startup and after history restore.
      mvc.GetController().RegisterCommand(PaymentRetrieveNotification.ID, new PaymentRetrieveCommand(this));
      mvc.GetController().RegisterCommand(PaymentPurchaseNotification.ID, new PaymentPurchaseCommand(this));
      mvc.GetController().RegisterCommand(PaymentShutdownNotification.ID, new PaymentShutdownCommand(this));
    }

    #region Payment import methods

    /// <summary>Handles the mandate purchase.</summary>
    /// <param name="paymentIdentifier">Mandate unique identifier.</param>
    /// <param name="purchaseState">Purchase state.</param>
    /// <returns>True if history handling was successful; otherwise, false.</returns>
    private bool HandleMandatePurchase(string paymentIdentifier, Model.PaymentPurchaseState purchaseState)
    {
      // Becomes true only if the execute callback reports success with a non-empty list before the
      // outer SendNotification returns.
      var purchaseResult = false;

      // Entries in any state other than Purchased count as handled and grant nothing.
      if (purchaseState != Model.PaymentPurchaseState.Purchased)
      {
        return true;
      }

      // try to find the offer
      var definition = UserProxy.ItemManager.Definitions.Offers.GetDefinition(paymentIdentifier);

      // An identifier with no matching offer definition is reported as a failure.
      if (null == definition)
      {
        Log.Error("Payment handling failed", "Definition by remote identifier could not be found.");
        return false;
      }

      // Both offer notifications must be handled, or the create-then-execute chain below could not
      // complete.
      if (!mvc.GetController().IsRegistered(OfferCreateSingleNotification.ID) ||
          !mvc.GetController().IsRegistered(OfferExecuteNotification.ID))
      {
        Log.Error("Payment handling failed", "Could not buy offer, command notifications not available.");
        return false;
      }

      try
      {
        // Chain: create a single offer from the definition, mark it with
        // offer.A(OfferState.Purchased), execute it, and on success push a Forced progress score.
        var notification = new OfferCreateSingleNotification();
        notification.Definition = definition;
        notification.Callback = offer =>
        {
          offer.A(Model.OfferState.Purchased);

          var execute = new OfferExecuteNotification();
          execute.OfferItem = offer;
          execute.Callback = (success, list) =>
          {
            // An empty result list counts as failure even when success is true.
            if (success && 0 < list.Count)
            {
              var notifyProgress = new ProgressPushScoreNotification();
              notifyProgress.Weight = ProgressScoreWeight.Forced;

              mvc.GetController().SendNotification(notifyProgress);

              purchaseResult = true;
            }
          };

          mvc.GetController().SendNotification(execute);
        };

        mvc.GetController().SendNotification(notification);
      }
      catch (Exception ex)
      {
        // Logged, and reported as false unless the flag was already set.
        Log.Error("Payment handling failed", ex);
      }

      return purchaseResult;
    }

    /// <summary>Handles the offer identifier.</summary>
    /// <param name="offerDefinition">Offer definition.</param>
    /// <returns>Offer identifier.</returns>
    private static string HandleOfferId(Model.OfferDefinition offerDefinition)
    {
      // Projection used for PurchaseHistoryRestore; a definition without a payment identifier
      // contributes null to the sequence.
      return offerDefinition.PaymentIdentifier;
    }

    #endregion

    #endregion
  }
}
