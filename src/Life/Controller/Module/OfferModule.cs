/*
 * Builds, recalculates and books offer items, wired into the MVC controller. The constructor
 * registers an OfferProxy and five commands that call back into Create, UpdateOfferItem and
 * Execute, and Dispose removes them again. Every recalculation runs UpdateResourceRequirement and
 * then UpdateCharges, which ends by passing RetrieveState's result to the item; Create hands both
 * methods to the proxy as delegates. Execute refreshes that result and sends the debit, booking
 * and reward notifications only for OK or Purchased items. If a PlayerModuleException escapes,
 * Execute sends a refund notification. The user proxy is looked up by name on first use, so it
 * must be registered before any offer is computed.
 */
namespace Life.Controller.Module
{
    using Common.Linq;
    using Common.Mvc;
    using Common.Utility;
    using Life.Model;
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public sealed class OfferModule : IModule, IDisposable
    {
        private readonly IMvcHandler mvc;
        /// <summary>
        /// Name under which the user proxy is looked up in the model handler.
        /// </summary>
        private readonly string userProxyName;
        /// <summary>
        /// Owned by this module: registered in the constructor and removed in Dispose.
        /// </summary>
        private readonly OfferProxy offerProxy;
        /// <summary>
        /// Cached by UserProxy and stays null until a lookup returns an IUserProxy.
        /// </summary>
        private IUserProxy userProxy;

        /// <summary>
        /// Commands can arrive as soon as construction ends. Each create ID and each update ID gets
        /// its own instance of the shared command type.
        /// </summary>
        public OfferModule(IMvcHandler handler, string userProxyName)
        {
            this.mvc = handler;
            this.userProxyName = userProxyName;
            this.offerProxy = new OfferProxy();
            this.mvc.ModelHandler.RegisterModelProxy(this.offerProxy);
            this.mvc.GetController().RegisterCommand(CustomNotificationBase<OfferCreateSingleNotification>.ID, new Commands.OfferCreateCommand(this));
            this.mvc.GetController().RegisterCommand(CustomNotificationBase<OfferCreateListNotification>.ID, new Commands.OfferCreateCommand(this));
            this.mvc.GetController().RegisterCommand(CustomNotificationBase<OfferUpdateSingleNotification>.ID, new Commands.OfferUpdateCommand(this));
            this.mvc.GetController().RegisterCommand(CustomNotificationBase<OfferUpdateListNotification>.ID, new Commands.OfferUpdateCommand(this));
            this.mvc.GetController().RegisterCommand(CustomNotificationBase<OfferExecuteNotification>.ID, new Commands.OfferExecuteCommand(this));
        }

        /// <summary>
        /// While the cached value is null, the lookup is retried on every access, so a proxy
        /// registered later is still found.
        /// </summary>
        private IUserProxy UserProxy
        {
            get
            {
                if (this.userProxy == null)
                {
                    this.userProxy = this.mvc.ModelHandler.RetrieveModelProxy(this.userProxyName) as IUserProxy;
                }
                return this.userProxy;
            }
        }

        /// <summary>
        /// Removes exactly the five command IDs and the proxy type that the constructor registered.
        /// </summary>
        public void Dispose()
        {
            this.mvc.GetController().RemoveCommand(new string[] { CustomNotificationBase<OfferCreateSingleNotification>.ID, CustomNotificationBase<OfferCreateListNotification>.ID, CustomNotificationBase<OfferUpdateSingleNotification>.ID, CustomNotificationBase<OfferUpdateListNotification>.ID, CustomNotificationBase<OfferExecuteNotification>.ID });
            this.mvc.ModelHandler.RemoveModelProxy<OfferProxy>();
        }

        /// <summary>
        /// Rejects a null definition, then passes the arguments to the proxy together with both
        /// update methods as delegates.
        /// </summary>
        internal OfferItem Create(OfferDefinition definition, ushort count, float share, object owner, short limitOffset, RootItem[] tradeIns = null)
        {
            if (null == definition)
            {
                throw new ArgumentNullException("definition");
            }
            return this.offerProxy.A(definition, new Action<OfferItem>(this.UpdateResourceRequirement), new Action<OfferItem>(this.UpdateCharges), count, share, owner, limitOffset, tradeIns);
        }

        /// <summary>
        /// Only the collection itself is checked for null; its elements reach the proxy unchecked
        /// here.
        /// </summary>
        internal ICollection<OfferItem> Create(ICollection<OfferDefinition> definitions, object owner, short limitOffset, RootItem[] tradeIns = null)
        {
            if (definitions == null)
            {
                throw new ArgumentNullException("definitions");
            }
            return this.offerProxy.A(definitions, new Action<OfferItem>(this.UpdateResourceRequirement), new Action<OfferItem>(this.UpdateCharges), owner, limitOffset, tradeIns);
        }

        /// <summary>
        /// A null count or share leaves that part alone, but the recomputation below runs in either
        /// case. UpdateCharges runs after UpdateResourceRequirement and finishes with
        /// RetrieveState, so the state reflects both. Execute passes notificationPerProxy as false,
        /// which skips the final proxy call.
        /// </summary>
        internal void UpdateOfferItem(OfferItem offerItem, ushort? count, float? share, object owner = null, bool notificationPerProxy = true)
        {
            if (null == offerItem)
            {
                throw new ArgumentNullException("offerItem");
            }
            if (count.HasValue)
            {
                offerItem.A(count.Value);
            }
            if (share.HasValue)
            {
                offerItem.A(share.Value);
            }
            this.UpdateResourceRequirement(offerItem);
            this.UpdateCharges(offerItem);
            if (notificationPerProxy)
            {
                this.offerProxy.A(offerItem, owner);
            }
        }

        /// <summary>
        /// Returns true only when B() ends as OfferState.Booked. bookedItems always gets the list
        /// filled by the booking callback, which is empty when nothing was booked or the item was
        /// not bookable.
        /// </summary>
        internal bool Execute(OfferItem offerItem, out IList<RootItem> bookedItems, object owner = null)
        {
            Action<IList<RootItem>> action = null;
            if (null == offerItem)
            {
                throw new ArgumentNullException("offerItem");
            }
            if (offerItem.B() == OfferState.Booked)
            {
                throw new ArgumentException("You tried to execute a booked offer again! Anything wrong?");
            }
            // For Purchased items the recomputation is skipped. Other items rerun UpdateOfferItem
            // with their own C() and c() values and no proxy call, so the check below uses a fresh
            // result.
            if (offerItem.B() != OfferState.Purchased)
            {
                this.UpdateOfferItem(offerItem, new ushort?(offerItem.C()), new float?(offerItem.c()), owner, false);
            }
            List<RootItem> newlyBookedItems = new List<RootItem>();
            // Not bookable: the proxy is called once with null and index 0, nothing is charged,
            // and the method returns false with an empty list.
            if ((offerItem.B() != OfferState.OK) && (offerItem.B() != OfferState.Purchased))
            {
                this.offerProxy.A(offerItem, null, 0, owner);
            }
            else
            {
                // The debit is sent before any booking; the catch below mirrors it with a refund
                // that uses the same definitions, count and share.
                this.mvc.GetController().SendNotification(new PlayerChargesDebitNotification { ChargeDefinitions = offerItem.e().d(), Count = offerItem.C(), Share = offerItem.c() });
                try
                {
                    // Booking is requested only when e().B() is set. Its callback adds the
                    // received items to newlyBookedItems and sends a bailment notification for
                    // each collected item that is not a ResourceItem.
                    if (null != offerItem.e().B())
                    {
                        IController controller = this.mvc.GetController();
                        PlayerBookNotification localNotification = new PlayerBookNotification {
                            Amount = offerItem.e().bA,
                            DefinitionId = offerItem.e().B().X
                        };
                        if (action == null)
                        {
                            action = delegate (IList<RootItem> i) {
                                if (0 < i.Count)
                                {
                                    newlyBookedItems.AddRange(i);
                                    newlyBookedItems.Where<RootItem>(r => !(r is ResourceItem)).ToList().ForEach(delegate (RootItem b) {
                                        this.mvc.GetController().SendNotification(new PlayerChargesBailmentNotification { ChargeDefinitions = offerItem.e().d(), Share = offerItem.c(), LinkedItem = b });
                                    });
                                }
                            };
                        }
                        localNotification.Callback = action;
                        controller.SendNotification(localNotification);
                    }
                    // Both reward lists scale by C() times c(); for example, 2 and 0.5 give a
                    // factor of 1. ParentItem is the owner only when it is a RootItem.
                    if (0 < offerItem.e().G().Count)
                    {
                        this.mvc.GetController().SendNotification(new PlayerRewardsNotification { RewardDefinitions = offerItem.e().G(), Factor = offerItem.C() * offerItem.c(), Silent = true, ParentItem = owner as RootItem });
                    }
                    if (0 < offerItem.e().H().Count)
                    {
                        this.mvc.GetController().SendNotification(new PlayerRewardsNotification { RewardDefinitions = offerItem.e().H(), Factor = offerItem.C() * offerItem.c(), RewardType = RewardDefinition.RewardType.Upfront, Silent = true, ParentItem = owner as RootItem });
                    }
                    offerItem.A(OfferState.Booked);
                }
                catch (PlayerModuleException)
                {
                    this.mvc.GetController().SendNotification(new PlayerChargesRefundNotification { ChargeDefinitions = offerItem.e().d(), Count = offerItem.C(), Share = offerItem.c() });
                    throw;
                }
                // Only items added before SendNotification returned are seen here. The proxy is
                // called once per item with its index (three items give indexes 0, 1 and 2), or
                // once with null and 0.
                if (newlyBookedItems.Count == 0)
                {
                    this.offerProxy.A(offerItem, null, 0, owner);
                }
                else
                {
                    for (int i = 0; i < newlyBookedItems.Count; i++)
                    {
                        this.offerProxy.A(offerItem, newlyBookedItems[i], i, owner);
                    }
                }
            }
            bookedItems = newlyBookedItems;
            return (OfferState.Booked == offerItem.B());
        }

        /// <summary>
        /// Passes to A the excess of offeredCount plus requestedCount over the limit, never below
        /// zero: 8 plus 5 against a limit of 10 gives 3, and 2 plus 5 gives 0. Skipped when e().B()
        /// or the ItemManager is null.
        /// </summary>
        private void UpdateResourceRequirement(OfferItem offerItem)
        {
            if (((null == offerItem.e().B()) || (this.UserProxy.ItemManager == null)) ? false : true)
            {
                long limit = 0L;
                ResourceDefinition requiredResourceDefinition = offerItem.e().B() as ResourceDefinition;
                // A ResourceDefinition supplies its maximum stock limit, if it has one; any other
                // definition supplies Limit. A limit of 0 skips the check.
                if (null != requiredResourceDefinition)
                {
                    if (requiredResourceDefinition.HasMaximumStockLimit())
                    {
                        limit = requiredResourceDefinition.GetMaximumStockLimit();
                    }
                }
                else
                {
                    limit = offerItem.e().B().Limit;
                }
                if (limit != 0L)
                {
                    uint requestedCount = offerItem.E();
                    long offeredCount = this.offerProxy.A(offerItem, this.UserProxy.ItemManager);
                    offerItem.A(Math.Max(0L, (offeredCount + requestedCount) - limit));
                }
            }
        }

        /// <summary>
        /// For each entry of b(), subtracts the c() value of every one-time charge item whose d()
        /// matches an invoice's ChargeDefinition.X. Only the first matching invoice is reduced.
        /// Invoices left above zero are kept: a fee of 100 minus 30 stays at 70, while 100 minus
        /// 100 is dropped.
        /// </summary>
        private void UpdateCharges(OfferItem offerItem)
        {
            ItemManager itemManager = this.UserProxy.ItemManager;
            ICollection<ChargeDefinition.ChargeInvoice> invoices = ChargeDefinition.Invoice(offerItem, itemManager);
            // With no invoices, Invoices keeps its earlier value; the state is recomputed either
            // way.
            if (0 < invoices.Count)
            {
                if (offerItem.b() != null)
                {
                    for (int i = 0; i < offerItem.b().Length; i++)
                    {
                        using (var enumerator = itemManager.E().GetOneTimeChargeItems(offerItem.b()[i]).GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                var bailment = enumerator.Current;

                                ChargeDefinition.ChargeInvoice invoice = invoices.FirstOrDefault<ChargeDefinition.ChargeInvoice>(c => c.ChargeDefinition.X == bailment.d());
                                if (invoice != null)
                                {
                                    invoice.TotalFeeAmount -= bailment.c();
                                }
                            }
                        }
                    }
                }
                offerItem.Invoices = invoices.Where<ChargeDefinition.ChargeInvoice>(CheckSufficientBalance);
            }
            offerItem.A(this.RetrieveState(offerItem));
        }

        /// <summary>
        /// Returns the first failing check in a fixed order: requirements, offered requirements,
        /// limit, charge balance, repository space, then payment identifier. Unknown results when
        /// the count is 0 or the definition is null; OK results only when all checks pass.
        /// </summary>
        private OfferState RetrieveState(OfferItem offerItem)
        {
            OfferState state = OfferState.Unknown;
            OfferDefinition definition = offerItem.e();
            ushort count = offerItem.C();
            int amount = Common.Math.MathFunctions.Clamp((float)count);
            if ((0 < count) && (null != definition))
            {
                if (!this.CheckRequirements(definition))
                {
                    state = OfferState.NoRequirements;
                }
                else if (!this.CheckRequirements(definition.B()))
                {
                    state = OfferState.NoOfferedRequirements;
                }
                else if (this.ReachedOfferLimit(definition, amount, offerItem.D()))
                {
                    state = OfferState.LimitExceeded;
                }
                else if (!this.SufficientChargeBalance(offerItem))
                {
                    state = OfferState.NoChargeBalance;
                }
                else if (!this.SufficientRepositorySpace(definition, amount))
                {
                    state = OfferState.NoRepositorySpace;
                }
                else if (!string.IsNullOrEmpty(definition.PaymentIdentifier))
                {
                    state = OfferState.RequiresPayment;
                }
                else
                {
                    state = OfferState.OK;
                }
            }
            return state;
        }

        private bool SufficientRepositorySpace(OfferDefinition offerDefinition, int countNum)
        {
            return true;
        }

        /// <summary>
        /// False as soon as any invoice has Underflow set; an empty list gives true.
        /// </summary>
        private bool SufficientChargeBalance(OfferItem offerItem)
        {
            return !offerItem.Invoices.Any<ChargeDefinition.ChargeInvoice>(IsPayable);
        }

        /// <summary>
        /// True when TotalFeeAmount is above 0; UpdateCharges keeps only such invoices.
        /// </summary>
        private static bool CheckSufficientBalance(ChargeDefinition.ChargeInvoice invoice)
        {
            return (0L < invoice.TotalFeeAmount);
        }

        /// <summary>
        /// Limit amount is count times the offered amount plus limitOffset; e.g. 2 times 3 plus -1 is
        /// 5. A result of 0 or less never counts as reached.
        /// </summary>
        private bool ReachedOfferLimit(OfferDefinition offerDefinition, int countNum, short limitOffset)
        {
            int limitAmount = (countNum * (int) offerDefinition.bA) + limitOffset;
            if (0 >= limitAmount)
            {
                return false;
            }
            // A positive limit goes to ExceedsLimit on the definition's B() with the user's
            // ItemManager; when B() is null, the limit is never reached.
            return ((null != offerDefinition.B()) && offerDefinition.B().ExceedsLimit(this.UserProxy.ItemManager, limitAmount));
        }

        /// <summary>
        /// A null requirement counts as met; otherwise A decides, given the user's ItemManager and
        /// an empty Family array.
        /// </summary>
        private bool CheckRequirements(RootDefinition requirements)
        {
            return (null == requirements) || requirements.A(this.UserProxy.ItemManager, new Family[0]);
        }

        private static bool IsPayable(ChargeDefinition.ChargeInvoice invoice)
        {
            return invoice.Underflow;
        }
    }
}
