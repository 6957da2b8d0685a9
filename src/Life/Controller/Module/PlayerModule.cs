/*
 * Connects a player model proxy to the MVC loop and carries out the bookkeeping behind the player
 * commands: booking items together with the deposit items ("loans") their definitions carry,
 * collecting those items again, and recording charges, upfront rewards and bank transactions. The
 * constructor creates and registers the proxy and binds one command instance per notification ID
 * to this module; Dispose removes the same IDs and the proxy. Booking runs DepositExist on a
 * definition, then PrepareLoot, then the private BookLoans, which builds the deposit tree
 * depth-first and writes a RewardItem of type 1 linking each deposit item to the item it was
 * booked for. Collecting reverses this: CollectBookLoans follows those type 1 records down the
 * tree, while CollectCharges turns one-time charges back into fee items. When an update handler is
 * given, a per-frame callback feeds the current tick to the proxy and a per-minute callback sends
 * a debit notification for expired items.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Mvc;
using Common.Utility;
using Life.Controller.Commands;
using Life.Model;

namespace Life.Controller.Module
{

    /// <summary>
    /// A controller module holding the player's proxy. It registers the proxy and
    /// the player commands to the MVC loop and keeps the proxy's time up to date.
    /// </summary>
    public sealed class PlayerModule : IModule, IDisposable
    {
        /// <summary>
        /// Returns the maximum number of loan deepth.
        /// Reward (parent) --> 0 (depth)
        /// |
        /// --Loan #0 (child and parent) --> 1
        ///    |
        ///    --Loan #0_1 (child and parent) --> 2
        ///       |
        ///       --Loan #0_1_1 (child and parent) --> 3
        ///          |
        ///          --Loan #0_1_1_1 (child and parent) --> 4
        ///             |
        ///             --Loan #0_1_1_1_1 (child and parent) --> 5
        /// </summary>
        internal const int MaxBookLoanDepth = 5;

        /// <summary>
        /// Zero is the value the transaction paths treat as "no transaction": BookCountableItem
        /// stores a transaction only for ids above 0, and HandleTransactions neither skips nor
        /// counts id 0.
        /// </summary>
        internal const long DefaultTransaction = 0;

        /// <summary>
        /// Zero matches the "no expiration" case of HandleTransactions, which sets an expiration
        /// only when the value is greater than 0.
        /// </summary>
        internal const long InfinityExpiration = 0;

        /// <summary>
        /// Held only around the resource removal in CollectCountableItem.
        /// </summary>
        readonly object syncRoot = new object();
        /// <summary>
        /// Created in the constructor and registered as a model proxy there; Dispose removes it by
        /// type.
        /// </summary>
        internal readonly PlayerProxy PlayerProxy;
        private readonly IMvcHandler mvc;
        /// <summary>
        /// Drives both the sub-reward chance roll and the choice among candidates in
        /// RecursiveReward.
        /// </summary>
        private Random random = new Random();
        /// <summary>
        /// Read once at construction and again on every Update call.
        /// </summary>
        private readonly Func<long> getTickDelegate;
        /// <summary>
        /// May be null. In that case neither Update nor UpdateMinute is registered, so the proxy
        /// keeps the tick from construction and no expiry check runs.
        /// </summary>
        private readonly UpdateHandler updateHandler;

        /// <summary>
        /// The steps run in this order: create the proxy, pass it the current tick, register it
        /// with the model handler, optionally hook the update callbacks, then register the
        /// commands. Every command is constructed with this module.
        /// </summary>
        public PlayerModule(IMvcHandler mvc, ItemManager itemManager, UpdateHandler updateHandler, TransactionManager transactionManager, Func<long> tickDelegate, uint container)
        {
            this.mvc = mvc;
            this.getTickDelegate = tickDelegate;
            this.updateHandler = updateHandler;

            this.PlayerProxy = new PlayerProxy(itemManager, transactionManager, container);
            // The proxy receives its first tick before it is registered, so it never sits in the
            // model handler without one.
            this.PlayerProxy.a(getTickDelegate());
            this.mvc.ModelHandler.RegisterModelProxy(PlayerProxy);

            if (this.updateHandler != null)
            {
                this.updateHandler.Register(this.Update);
                this.updateHandler.Register(this.UpdateMinute);
            }

            // Charges.
            this.mvc.GetController().RegisterCommand(PlayerChargesDebitNotification.ID, new PlayerChargeCommand(this));
            // Debit, bailment and refund notifications each get their own PlayerChargeCommand
            // instance, all bound to this module.
            this.mvc.GetController().RegisterCommand(PlayerChargesBailmentNotification.ID, new PlayerChargeCommand(this));
            this.mvc.GetController().RegisterCommand(PlayerChargesRefundNotification.ID, new PlayerChargeCommand(this));

            // Rewards.
            this.mvc.GetController().RegisterCommand(PlayerRewardUpfrontNotification.ID, new PlayerRewardUpfrontCommand(this));
            // PlayerRewardCommand is registered for both this ID and the dismiss-rewards ID below,
            // as two separate instances.
            this.mvc.GetController().RegisterCommand(PlayerRewardsNotification.ID, new PlayerRewardCommand(this));
            this.mvc.GetController().RegisterCommand(PlayerBookNotification.ID, new PlayerBookCommand(this));
            // The single and list debit notifications share the PlayerDebitCommand type. The list
            // form is the one DebitRewards and UpdateMinute send.
            this.mvc.GetController().RegisterCommand(PlayerDebitSingleNotification.ID, new PlayerDebitCommand(this));
            this.mvc.GetController().RegisterCommand(PlayerDebitListNotification.ID, new PlayerDebitCommand(this));
            this.mvc.GetController().RegisterCommand(PlayerDismissRewardsNotification.ID, new PlayerRewardCommand(this));

            // Repositories.
            this.mvc.GetController().RegisterCommand(PlayerSwitchRepositoryNotification.ID, new PlayerSwitchRepositoryCommand(this));
            this.mvc.GetController().RegisterCommand(PlayerRemoveFromRepositoriesNotification.ID, new PlayerRemoveFromRepositoriesCommand(this));

            // Collection.
            this.mvc.GetController().RegisterCommand(PlayerHandleTransactionsNotification.ID, new PlayerHandleTransactionsCommand(this));

            // Start up.
            this.mvc.GetController().RegisterCommand(PlayerSetupRepositoriesNotification.ID, new PlayerSetupRepositoriesCommand(this));
            // Tile-object setup and both expiry notifications are start-up handlers. The two
            // expiry IDs each get a separate PlayerExpireCommand.
            this.mvc.GetController().RegisterCommand(PlayerSetupTileObjectsNotification.ID, new PlayerSetupTileObjectsCommand(this));
            this.mvc.GetController().RegisterCommand(PlayerExpireDurationNotification.ID, new PlayerExpireCommand(this));
            this.mvc.GetController().RegisterCommand(PlayerExpireFixedNotification.ID, new PlayerExpireCommand(this));


            // Bank.
            this.mvc.GetController().RegisterCommand(PlayerTrustAccountStoreNotification.ID, new PlayerTrustAccountCommand(this));
            // Store, clear and debit trust-account notifications each get a
            // PlayerTrustAccountCommand instance.
            this.mvc.GetController().RegisterCommand(PlayerTrustAccountClearNotification.ID, new PlayerTrustAccountCommand(this));
            this.mvc.GetController().RegisterCommand(PlayerTrustAccountDebitNotification.ID, new PlayerTrustAccountCommand(this));
        }

        #region Dispose

        /// <inheritdoc />
        public void Dispose()
        {
            // Removes all nineteen IDs the constructor registers, in a single call.
            this.mvc.GetController().RemoveCommand(PlayerChargesDebitNotification.ID,
                PlayerChargesBailmentNotification.ID,
                PlayerChargesRefundNotification.ID,
                PlayerRewardUpfrontNotification.ID,
                PlayerRewardsNotification.ID,
                PlayerBookNotification.ID,
                PlayerDebitSingleNotification.ID,
                PlayerDebitListNotification.ID,
                PlayerDismissRewardsNotification.ID,
                PlayerSwitchRepositoryNotification.ID,
                PlayerRemoveFromRepositoriesNotification.ID,
                PlayerHandleTransactionsNotification.ID,
                PlayerSetupRepositoriesNotification.ID,
                PlayerSetupTileObjectsNotification.ID,
                PlayerExpireDurationNotification.ID,
                PlayerExpireFixedNotification.ID,
                PlayerTrustAccountStoreNotification.ID,
                PlayerTrustAccountClearNotification.ID,
                PlayerTrustAccountDebitNotification.ID
                );

            // Mirrors the constructor: callbacks are unregistered only when an update handler was
            // given.
            if (this.updateHandler != null)
            {
                this.updateHandler.Unregister(this.Update);
                this.updateHandler.Unregister(this.UpdateMinute);
            }

            // The proxy is removed last, after no command or callback can reach it through the
            // controller.
            this.mvc.ModelHandler.RemoveModelProxy<PlayerProxy>();
        }

        #endregion

        #region Rewards

        /// <summary>
        /// Books every reward in the chain of each accepted definition (definitions that fail
        /// definition.A are skipped), without checking deposits on the chain itself.
        /// BookCountableItem checks them per gained item. Each amount is GetGainAmount(chance)
        /// raised to GainMinimumAmount. For example, a gain of 2 with a minimum of 5 books 5, while
        /// a gain of 0 with a minimum of 0 is skipped. The booking uses parent 0 and transaction 0.
        /// Non-internal rewards are gathered as achievements.
        /// </summary>
        internal void BookReward(ICollection<RewardDefinition> definitions, RootItem sourceItem, float chance, bool store = true)
        {
            if (definitions == null)
            {
                throw new ArgumentNullException("definitions");
            }

            List<RewardDefinition.RewardStruct> achievements = new List<RewardDefinition.RewardStruct>();

            foreach (RewardDefinition definition in definitions)
            {
                if (!definition.A(PlayerProxy.A()))
                {
                    continue;
                }

                List<RewardDefinition> loans = new List<RewardDefinition>();
                // The list comes back in order: the definition itself first, then at most one
                // chosen sub-reward per level.
                RecursiveReward(definition, loans, false);

                foreach (RewardDefinition loan in loans)
                {
                    if (null == loan.GainDefinition)
                    {
                        continue;
                    }

                    long availableAmount = loan.GetGainAmount(chance);

                    if (availableAmount < loan.GainMinimumAmount)
                    {
                        availableAmount = loan.GainMinimumAmount;
                    }

                    // Amounts that are still zero or negative after the minimum is applied book
                    // nothing and add no achievement.
                    if (0 >= availableAmount)
                    {
                        continue;
                    }

                    BookCountableItem(loan.GainDefinition.Id, availableAmount, 0, 0);

                    if (store && false == loan.IsInternal)
                    {
                        achievements.Add(
                            new RewardDefinition.RewardStruct
                            {
                                Definition = loan.GainDefinition,
                                TotalAmount = availableAmount
                            }
                        );
                    }
                }
            }

            // Achievements are handed to PlayerProxy.A only when storing is on and a source item
            // exists. An empty list is still passed if nothing qualified.
            if (store && null != sourceItem)
            {
                PlayerProxy.A(achievements, sourceItem);
            }
        }

        /// <summary>
        /// Books items from RewardItem records using their GainUpfrontDefinitionId and
        /// GainedAmount, the fields that the private CollectRewardItem sets on type 2 records. An
        /// achievement is added only when booking created at least one item.
        /// </summary>
        internal void BookRewardItem(ICollection<RewardItem> items, RootItem targetItem, bool store = true)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            List<RewardDefinition.RewardStruct> achievements = new List<RewardDefinition.RewardStruct>();

            foreach (RewardItem item in items)
            {
                List<RootItem> loaded = BookCountableItem(item.GainUpfrontDefinitionId, item.GainedAmount, 0, 0);

                // An empty result comes from a failed deposit check on the definition, or from a
                // non-resource amount of 0 or less, which creates no items.
                if (0 == loaded.Count)
                {
                    continue;
                }

                if (store && false == item.Definition.IsInternal)
                {
                    achievements.Add(
                        new RewardDefinition.RewardStruct
                        {
                            Definition = PlayerProxy.ItemManager.Definitions.Roots[item.GainUpfrontDefinitionId],
                            TotalAmount = item.GainedAmount
                        }
                        );
                }
            }

            if (store && null != targetItem)
            {
                PlayerProxy.A(achievements, targetItem);
            }
        }

        /// <summary>
        /// Unlike BookReward, this requires a source item and resolves the chain with validateLoan
        /// set, so the top definition and every chosen sub-reward must pass DepositExist. Each
        /// reward's amount is raised to its minimum but never skipped when it is at or below zero.
        /// The gained items are created and linked to sourceItem by type 1 RewardItems, and then
        /// their own deposits are booked.
        /// </summary>
        internal void CollectReward(ICollection<RewardDefinition> definitions, RootItem sourceItem, float chance, bool store = true)
        {
            if (definitions == null)
            {
                throw new ArgumentNullException("definitions");
            }

            if (null == sourceItem)
            {
                throw new ArgumentNullException("sourceItem");
            }

            List<RewardDefinition.RewardStruct> achievements = new List<RewardDefinition.RewardStruct>();

            foreach (RewardDefinition definition in definitions)
            {
                if (!definition.A(PlayerProxy.A()))
                {
                    continue;
                }

                if (!DepositExist(definition.Id))
                {
                    continue;
                }

                // Recursively resolve loans.
                List<RewardDefinition> rewards = new List<RewardDefinition>();
                RecursiveReward(definition, rewards, true);

                // Collect them.
                foreach (RewardDefinition reward in rewards)
                {
                    if (null == reward.ItemDefinition)
                    {
                        continue;
                    }

                    long availableAmount = reward.GetGainAmount(chance);

                    if (availableAmount < reward.GainMinimumAmount)
                    {
                        availableAmount = reward.GainMinimumAmount;
                    }

                    // Resolves to the private four-argument CollectReward with transaction 0, not
                    // to this method. It returns the created items.
                    List<RootItem> items = CollectReward(reward, availableAmount, sourceItem);

                    if (null != items)
                    {
                        BookLoans(items, availableAmount);
                    }

                    if (store && false == reward.IsInternal)
                    {
                        achievements.Add(
                            new RewardDefinition.RewardStruct
                            {
                                Definition = reward.GainDefinition,
                                TotalAmount = availableAmount
                            }
                        );
                    }
                }
            }

            // sourceItem is known to be non-null here, so storing depends only on the flag.
            if (store)
            {
                PlayerProxy.A(achievements, sourceItem);
            }
        }

        /// <summary>
        /// Records upfront rewards only: each chain entry with a GainDefinition becomes a type 2
        /// RewardItem holding the amount, and no item is created. No deposit check is made, and an
        /// amount at or below zero is still recorded. BookRewardItem later turns such records into
        /// items.
        /// </summary>
        internal void CollectRewardItem(ICollection<RewardDefinition> definitions, RootItem sourceItem, float chance)
        {
            if (definitions == null)
            {
                throw new ArgumentNullException("definitions");
            }

            if (null == sourceItem)
            {
                throw new ArgumentNullException("sourceItem");
            }

            foreach (RewardDefinition definition in definitions)
            {
                if(!definition.A(PlayerProxy.A()))
                {
                    continue;
                }

                List<RewardDefinition> rewards = new List<RewardDefinition>();
                RecursiveReward(definition, rewards, false);

                foreach (RewardDefinition reward in rewards)
                {
                    if (null == reward.GainDefinition)
                    {
                        continue;
                    }

                    long availableAmount = reward.GetGainAmount(chance);

                    if (availableAmount < reward.GainMinimumAmount)
                    {
                        availableAmount = reward.GainMinimumAmount;
                    }

                    CollectRewardItem(reward, availableAmount, sourceItem);
                }
            }
        }

        /// <summary>
        /// Builds a single path through the reward tree. The definition is added first. The walk
        /// stops if there are no sub-rewards, or if a roll of NextDouble()*100 exceeds
        /// SubRewardsChance.bd (when that is set). For example, with a value of 30, a roll of 42.5
        /// stops the walk and 12.0 continues. Otherwise one candidate is picked and the walk
        /// recurses into it.
        /// </summary>
        private void RecursiveReward(RewardDefinition definition, ICollection<RewardDefinition> rewards, bool validateLoan)
        {
            rewards.Add(definition);

            // Shortcut.
            if (0 == definition.SubRewardsList.Count)
            {
                return;
            }

            if (null != definition.SubRewardsChance && random.NextDouble() * 100d > definition.SubRewardsChance.bd)
            {
                return;
            }

            // Candidates must pass the same A filter as the top definition and, when validateLoan
            // is set, DepositExist. Each candidate keeps its double value from SubRewardsList for
            // the pick.
            Dictionary<RewardDefinition, double> temp = System.Linq.Enumerable.ToDictionary(definition.SubRewardsList.
                Where(item => item.Key.A(PlayerProxy.A()) && (!validateLoan || DepositExist(item.Key.Id))),
                item => item.Key, item => item.Value);

            // If every sub-reward is filtered out, the chain ends here rather than passing an
            // empty set to the picker.
            if (0 == temp.Count)
            {
                return;
            }

            // Only one sub-reward is taken per level, so siblings are never combined in a single
            // chain.
            RewardDefinition randomReward = RandomHelper.Between(temp, random);

            RecursiveReward(randomReward, rewards, validateLoan);
        }

        /// <summary>
        /// Gathers the RewardItems whose RewardSourceItemId is the parent's id, found through the
        /// parent's Manager after casting it to EntityItemBase, and asks the debit command to
        /// remove them by id. Nothing is sent when there are none. Silent defaults to true.
        /// </summary>
        internal void DebitRewards(RootItem parentItem, bool silent = true)
        {
            List<RewardItem> rewards = ((Life.Model.Data.EntityItemBase) parentItem).Manager.d().
                Where(reward => reward.RewardSourceItemId == parentItem.Id).
                ToList();

            if (0 < rewards.Count)
            {
                this.mvc.GetController().SendNotification(
                    new PlayerDebitListNotification
                    {
                        ItemIds = rewards.Select(reward => reward.Id),
                        Silent = silent
                    });
            }
        }

        /// <summary>
        /// Shortcut with parent 0.
        /// </summary>
        internal List<RootItem> BookCountableItem(uint definitionId, long amount, long transactionId = 0)
        {
            return BookCountableItem(definitionId, amount, 0, transactionId);
        }

        /// <summary>
        /// Returns the created items followed by every deposit item booked beneath them,
        /// depth-first. If the deposit tree has an unknown definition, the result is empty and
        /// nothing is created. For example, booking 3 of a non-resource X whose LoansList holds one
        /// non-resource deposit Y with GainAmount 2 yields 3 X items plus 6 Y items, so 9 in all.
        /// </summary>
        internal List<RootItem> BookCountableItem(uint definitionId, long amount, long parentId, long transactionId)
        {
            List<RootItem> result = new List<RootItem>();

            if (!DepositExist(definitionId))
            {
                return result;
            }

            List<RootItem> items = PrepareLoot(definitionId, amount, parentId);

            if (null != items)
            {
                // Only the directly created items are tagged with the transaction. The deposits
                // below are booked with transaction 0.
                if (0 < transactionId)
                {
                    foreach (RootItem item in items)
                    {
                        PlayerProxy.StoreTransaction(item, transactionId);
                    }
                }


                result.AddRange(items);
                List<RootItem> loans = BookLoans(items, amount, 0);

                if (null != loans)
                {
                    result.AddRange(loans);
                }
            }

            return result;
        }

        /// <summary>
        /// Loots items by definition id. It considers optional parent items.
        /// </summary>
        private List<RootItem> PrepareLoot(uint definitionId, long amount, long parentId)
        {
            // A definition id that yields null is rejected with an ArgumentException, which
            // callers such as CollectCharges and HandleTransactions catch. parentId appears only
            // in that message.
            RootDefinition apply = PlayerProxy.ItemManager.Definitions.Roots[definitionId];

            if (null == apply)
            {
                throw new ArgumentException(string.Format("Tried to collect an unknown root definition by '{0}' @ '{1}'!", definitionId, parentId));
            }

            List<RootItem> rootItems = new List<RootItem>();

            ResourceDefinition resource = apply as ResourceDefinition;

            // Resources should always 'stack up'.
            if (null != resource)
            {
                // A resource definition yields one stacked item holding the whole amount (50 gives
                // one item of 50).
                ResourceItem resourceItem = PlayerProxy.A().C().CreateItem(resource, amount);
                rootItems.Add(resourceItem);
            }
            else
            {
                // Other definitions yield one item per unit, so an amount of 3 creates three items
                // and an amount of 0 or less creates none.
                for (int i = 0; i < amount; i++)
                {
                    RootItem rootItem = PlayerProxy.A<RootItem>(apply);
                    rootItems.Add(rootItem);
                }
            }


            // New items are added to every repository that their definition lists before the
            // caller sees them.
            SetupRepositories(rootItems);

            return rootItems;
        }

        /// <summary>
        /// The id is used as the index into PlayerProxy.A().b(). CollectBookLoans passes
        /// reward.GainedItemId here. The steps run left to right: remove the item, then collect its
        /// booked deposits, then its one-time charges. Because of short-circuiting, a false from
        /// CollectBookLoans skips CollectCharges.
        /// </summary>
        internal bool CollectCountableItem(uint definitionId, long amount = 1)
        {
            RootItem rootItem = PlayerProxy.A().b()[definitionId];

            return CollectCountableItem(rootItem, amount) && CollectBookLoans(rootItem) && CollectCharges(rootItem);
        }

        /// <summary>
        /// Collects the given item.
        /// </summary>
        /// <param name="rootItem">Root item.</param>
        private bool CollectCountableItem(RootItem rootItem, long amount)
        {
            if (null == rootItem)
            {
                throw new ArgumentNullException("rootItem");
            }

            // Zero is allowed. Only negative amounts throw.
            if (0 > amount)
            {
                 throw new ArgumentException("Value must not be negativ!");
            }

            ResourceItem resource = rootItem as ResourceItem;

            // Resources are reduced by the amount under syncRoot. For any other item the amount
            // plays no part, and the whole item is passed to PlayerProxy.a.
            if (null != resource)
            {
                lock (this.syncRoot)
                {
                    long toRemove = amount;

                    PlayerProxy.A().C().RemoveItem((ResourceDefinition) resource.Definition, toRemove);
                }
            }
            else
            {
                PlayerProxy.a(rootItem);
            }

            return true;
        }

        /// <summary>
        /// Collects all charges connected to the given item (e.g. loans).
        /// </summary>
        private bool CollectCharges(RootItem rootItem)
        {
            if (null == rootItem)
            {
                throw new ArgumentNullException("rootItem");
            }

            bool valid = true;

            // This goes from bottom, to the top.
            IEnumerable<ChargeItem> charges = PlayerProxy.A().E().GetOneTimeChargeItems(rootItem);

            foreach (ChargeItem charge in charges)
            {
                PlayerProxy.a(charge);

                try
                {
                    PrepareLoot(charge.d(), charge.c(), 0);
                }
                catch (ArgumentNullException)
                {
                    valid = false;
                }
                catch (ArgumentException)
                {
                    valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Removes the rewards booked for the given item and collects the items they were booked as.
        /// </summary>
        private bool CollectBookLoans(RootItem rootItem)
        {
            if (null == rootItem)
            {
                throw new ArgumentNullException("rootItem");
            }

            bool result = true;

            // Assigned null first so that the anonymous method can call itself through the
            // variable.
            Action<RootItem> debitLoansDelegate = null;
            debitLoansDelegate = delegate(RootItem item)
            {
                IEnumerable<RewardItem> rewards = ((Life.Model.Data.EntityItemBase) item).Manager.d().Where(r => r.RewardSourceItemId == item.Id);

                foreach (RewardItem reward in rewards)
                {
                    PlayerProxy.a(reward);

                    if (1 == reward.RewardType)
                    {
                        try
                        {
                            RootItem loanedItem = PlayerProxy.A().b()[reward.GainedItemId];

                            if (null != loanedItem)
                            {
                                debitLoansDelegate(loanedItem);
                                CollectCountableItem(reward.GainedItemId, reward.GainedAmount);
                            }
                            else
                            {
                                result = false;
                                Log.Error("PlayerModule", "Reward {0} points to a missing item {1} of {2}!", reward, reward.GainedItemId, item);
                            }
                        }
                        catch (ArgumentNullException)
                        {
                            result = false;
                        }
                        catch (ArgumentException)
                        {
                            result = false;
                        }
                    }
                }
            };

            // The walk starts at the collected item. Failures anywhere in the tree end up in the
            // captured result.
            debitLoansDelegate(rootItem);

            return result;
        }

        /// <summary>
        /// Removes each fee computed by CalculateFee(additionalCount, additionalRatio), but only
        /// for resource fees. Fees of other definitions are passed over, and the method returns
        /// true regardless.
        /// </summary>
        internal bool CollectChargesByDefinition(IEnumerable<ChargeDefinition> chargeDefinition, ushort additionalCount, float additionalRatio)
        {
            foreach (ChargeDefinition charge in chargeDefinition)
            {
                long amountPerCharge = charge.CalculateFee(additionalCount, additionalRatio);

                ResourceDefinition resourceDefinition = charge.FeeDefinition as ResourceDefinition;

                if (null != resourceDefinition)
                {
                    PlayerProxy.A().C().RemoveItem(resourceDefinition, amountPerCharge);
                }
            }

            return true;
        }

        /// <summary>
        /// Books each computed fee as items through BookCountableItem, ignoring whether anything
        /// was created. The method returns true regardless.
        /// </summary>
        internal bool BookLoans(IEnumerable<ChargeDefinition> chargeDefinition, ushort additionalCount, float additionalRatio)
        {
            foreach (ChargeDefinition charge in chargeDefinition)
            {
                long amountPerCharge = charge.CalculateFee(additionalCount, additionalRatio);

                this.BookCountableItem(charge.FeeDefinition.Id, amountPerCharge);
            }

            return true;
        }

        /// <summary>
        /// Records one ChargeItem for each bailment-family charge, with a fee computed for a count
        /// of 1 and the given chance as ratio. The charge also receives the fee definition id and
        /// the root item id. Charges of other families are ignored.
        /// </summary>
        internal void CollectLoans(IEnumerable<ChargeDefinition> chargeDefinition, float chance, RootItem rootItem)
        {
            if (null == rootItem)
            {
                throw new ArgumentNullException("rootItem");
            }

            foreach (ChargeDefinition charge in chargeDefinition)
            {
                if (charge.Family == Family.ChargeBailment)
                {
                    long basedAmount = charge.CalculateFee(1, chance);

                    ChargeItem item = PlayerProxy.A<ChargeItem>(charge);
                    item.a(basedAmount);
                    item.a(charge.FeeDefinition.Id);
                    item.b(rootItem.Id);
                }
            }
        }

        /// <summary>
        /// Records a ChargeItem for every invoice, using its precomputed total fee. The charge also
        /// receives the fee definition id and the root item id.
        /// </summary>
        internal void BookLoans(IEnumerable<ChargeDefinition.ChargeInvoice> chargeInvoices, RootItem rootItem)
        {
            if (null == rootItem)
            {
                throw new ArgumentNullException("rootItem");
            }

            foreach (ChargeDefinition.ChargeInvoice invoice in chargeInvoices)
            {
                ChargeItem charge = PlayerProxy.A<ChargeItem>(invoice.ChargeDefinition);
                charge.a(invoice.TotalFeeAmount);
                charge.a(invoice.ChargeDefinition.FeeDefinition.Id);
                charge.b(rootItem.Id);
                // The cast picks the nullable-bool overload of a.
                charge.a((bool?) false);
            }
        }

        /// <summary>
        /// Passes the item's repeatable charge items to PlayerProxy.a without creating any fee
        /// items. BookPrematureLoans handles the same charges but re-creates their fees.
        /// </summary>
        internal void CollectLoans(RootItem rootItem)
        {
            if (null == rootItem)
            {
                throw new ArgumentNullException("rootItem");
            }

            IEnumerable<ChargeItem> charges = PlayerProxy.A().E().GetRepeatableChargeItems(rootItem);

            // Delete them directly.
            foreach (ChargeItem charge in charges)
            {
                PlayerProxy.a(charge);
            }
        }

        #endregion

        #region Refund

        /// <summary>
        /// Refunds all charges sourced from the given item.
        /// </summary>
        internal bool BookPrematureLoans(RootItem rootItem)
        {
            if (null == rootItem)
            {
                throw new ArgumentNullException("rootItem");
            }

            bool valid = true;

            IEnumerable<ChargeItem> charges = PlayerProxy.A().E().GetRepeatableChargeItems(rootItem);

            // This goes from bottom, to the top.
            foreach (ChargeItem charge in charges)
            {
                PlayerProxy.a(charge);

                try
                {
                    PrepareLoot(charge.d(), charge.c(), 0);
                }
                catch (ArgumentNullException)
                {
                    valid = false;
                }
                catch (ArgumentException)
                {
                    valid = false;
                }
            }

            return valid;
        }

        #endregion

        #region Bank

        /// <summary>
        /// Requires a token and a non-null PlayerProxy.a(). Transactions whose non-zero id is
        /// already in the history are skipped. For each remaining transaction item, items are
        /// created, given its Json, optionally placed in a repository and given an expiration, and
        /// their deposits are booked. Then each non-zero transaction with at least one handled item
        /// gets a history entry. Returns true if any such entry was counted.
        /// </summary>
        internal bool HandleTransactions(string token, long expiration)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            if (PlayerProxy.a() == null)
            {
                throw new InvalidOperationException("Lord of rings is missing!");
            }

            Dictionary<long, uint> keys = new Dictionary<long, uint>();
            IEnumerable<TransactionHistoryItem> history = PlayerProxy.A().i();

            // Read once, so every history entry written by this call shares the same wall-clock
            // timestamp, independent of getTickDelegate.
            long ticks = DateTime.UtcNow.Ticks;

            foreach (TransactionContainer transaction in PlayerProxy.a().GetTransactions(token))
            {
                long transactionId = transaction.TransactionId;

                // Transaction id 0 is never looked up in the history, so such transactions are
                // handled again every time they appear.
                if (transactionId != 0 && history.Any(t => t.TransactionId.Equals(transactionId)))
                {
                    continue;
                }

                // Handle all items.
                foreach (TransactionItem item in transaction.Items)
                {
                    uint definitionId = item.DefinitionId;
                    long amount = item.TransactionAmount;

                    try
                    {
                        List<RootItem> rootItems = PrepareLoot(definitionId, amount, transactionId);

                        if (null != rootItems)
                        {
                            foreach (RootItem rootItem in rootItems)
                            {
                                PlayerProxy.A(rootItem, item.Json);

                                // Move this item into a desired repository.
                                if (0 < item.RepositoryId)
                                {
                                    // An unknown repository id leaves the item where
                                    // SetupRepositories placed it.
                                    RepositoryItem repositoryItem = PlayerProxy.A().D()[item.RepositoryId];
                                    if (null != repositoryItem)
                                    {
                                        repositoryItem.PersistentStock.AddItem(rootItem);
                                    }
                                }

                                // Set expiration date, if the given duration is greater 0.
                                if (0 < expiration)
                                {
                                    PlayerProxy.A(rootItem, expiration);
                                }

                                if (DepositExist(definitionId))
                                {
                                    // This call books deposits for the current item only, so each
                                    // created item's deposits are booked once.
                                    BookLoans(new RootItem[] { rootItem }, 1f, transactionId);
                                }
                            }
                        }

                        // Counts transaction items, not created items. An item of amount 5 adds 1,
                        // and so does one that created no items.
                        if (transactionId != 0)
                        {
                            if (!keys.ContainsKey(transactionId))
                            {
                                keys.Add(transactionId, 1);
                            }
                            else
                            {
                                keys[transactionId] = keys[transactionId] + 1;
                            }
                        }
                    }
                    catch (ArgumentException)
                    {
                        // An item with an unknown definition throws inside PrepareLoot and is
                        // neither created nor counted. The remaining items of the same transaction
                        // are still handled.
                        continue;
                    }
                }

                uint numberOfItems;

                // No entry exists when every item of the transaction failed. For example, a
                // transaction 7 with three items, one of them unknown, gets an entry with a count
                // of 2.
                if (keys.TryGetValue(transactionId, out numberOfItems))
                {
                    TransactionHistoryItem historyItem = PlayerProxy.F<TransactionHistoryItem>();
                    historyItem.TransactionId = transactionId;
                    historyItem.TransactionItemCount = numberOfItems;
                    historyItem.TransactionBooked = ticks;
                }

                // Runs once for each transaction that was not skipped as already booked.
                PlayerProxy.D();
            }

            // The token is unregistered after all its transactions, whether or not anything was
            // booked.
            PlayerProxy.a().Unregister(token);

            return 0 < keys.Count;
        }

        #endregion

        #region Repositories

        /// <summary>
        /// Removing first means the item ends up in the given repository only, not in any others.
        /// </summary>
        internal void SwitchRepository(RootItem rootItem, RepositoryItem repositoryDefinition)
        {
            if (null == rootItem)
            {
                throw new ArgumentNullException("rootItem");
            }

            if (null == repositoryDefinition)
            {
                throw new ArgumentNullException("repositoryDefinition");
            }

            RemoveFromRepositories(rootItem);

            repositoryDefinition.PersistentStock.AddItem(rootItem);
        }

        /// <summary>
        /// Removes an item from all repositories.
        /// </summary>
        internal void RemoveFromRepositories(RootItem rootItem)
        {
            if (null == rootItem)
            {
                throw new ArgumentNullException("rootItem");
            }

            // Every repository from ItemManager.D() that contains the item gives it up.
            IEnumerable<RepositoryItem> repositories = PlayerProxy.ItemManager.D().Where(r => r.Contains(rootItem));

            foreach (RepositoryItem repository in repositories)
            {
                repository.PersistentStock.Remove(rootItem);
            }
        }

        #endregion

        /// <summary>
        /// For each tile object from inventory.G(), adds that object to the B() of every object
        /// listed by its T().
        /// </summary>
        internal void SetupTileObjects()
        {
            ItemManager inventory = PlayerProxy.ItemManager;

            IEnumerable<TileObjectItem> tileObjects = inventory.G();

            foreach (TileObjectItem tileObject in tileObjects)
            {
                foreach (TileObjectItem extensionObject in tileObject.T())
                {
                    extensionObject.B().AddItem(tileObject);
                }
            }
        }

        /// <summary>
        /// Runs the repository placement over the items returned by PlayerProxy.ItemManager.b().
        /// </summary>
        internal void SetupRepositories()
        {
            SetupRepositories(PlayerProxy.ItemManager.b());
        }

        /// <summary>
        /// For each item that has a definition, every RepositoryItem of each RepositoryDefinition
        /// in that definition's RepositorysList receives the item. Items whose Definition is null
        /// are skipped.
        /// </summary>
        internal void SetupRepositories(IEnumerable<RootItem> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            ItemManager record = PlayerProxy.ItemManager;

            foreach (RootItem item in items)
            {
                if (null != item.Definition)
                {
                    foreach (RepositoryDefinition definition in item.Definition.RepositorysList)
                    {
                        ICollection<RepositoryItem> list = record.D().GetItemsFromDefinition(definition.Id, false);

                        foreach (RepositoryItem pointer in list)
                        {
                            pointer.PersistentStock.AddItem(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false if any definition in the deposit tree under definitionId is missing from
        /// Roots. For example, X → Y → Z with Z unknown gives false. The flag does not stop the
        /// walk of sibling branches. Trees nested deeper than MaxBookLoanDepth throw instead of
        /// returning.
        /// </summary>
        private bool DepositExist(uint definitionId)
        {
            bool b = true;

            Action<uint, long, int> collectDelegate = null;
            collectDelegate = delegate(uint itemId, long amount, int depth)
            {
                // Pre-increment: the first call passes depth -1, so the root definition is checked
                // at depth 0. That leaves five nested deposit levels before the limit of 5 throws.
                // A deposit cycle in the definitions therefore ends in this exception rather than
                // in endless recursion.
                if (++depth > MaxBookLoanDepth)
                {
                    throw new StackOverflowException(string.Format(
                        "Reached the maximum loan depth ({0})! Aborting to book charges", MaxBookLoanDepth));
                }

                RootDefinition rootDefinition = PlayerProxy.ItemManager.Definitions.Roots[itemId];

                if (null == rootDefinition)
                {
                    b = false;
                    return;
                }

                foreach (RewardDefinition deposit in rootDefinition.LoansList)
                {
                    collectDelegate(deposit.GainDefinition.Id, deposit.GainAmount, depth);
                }
            };

            collectDelegate(definitionId, 1, -1);

            return b;
        }

        /// <summary>
        /// Builds the deposit tree depth-first. For each deposit in an item's LoansList,
        /// CollectReward creates GainAmount items of the deposit's definition, each linked back by
        /// a type 1 RewardItem, and the walk then recurses into every created item.
        /// BookCountableItem and HandleTransactions call DepositExist before this, and that check
        /// throws past five nested levels.
        /// </summary>
        private List<RootItem> BookLoans(IEnumerable<RootItem> rootItems, float chance, long transactionId = 0)
        {
            List<RootItem> bookedItems = new List<RootItem>();

            Action<RootItem> bookLoansDelegate = null;
            bookLoansDelegate = delegate(RootItem rootItem)
            {
                foreach (RewardDefinition bank in rootItem.Definition.LoansList)
                {
                    List<RootItem> loaned = CollectReward(bank, bank.GainAmount, rootItem, transactionId);
                    bookedItems.AddRange(loaned);

                    foreach (RootItem bankedItem in loaned)
                    {
                        bookLoansDelegate(bankedItem);
                    }
                }
            };

            foreach (RootItem rootItem in rootItems)
            {
                bookLoansDelegate(rootItem);
            }

            return bookedItems;
        }

        /// <summary>
        /// Creates the deposit items and one type 1 RewardItem per item, which CollectBookLoans
        /// later follows. A resource item records the whole amount: 4 becomes one item with
        /// GainedAmount 4. Non-resource items record 1 each: 4 becomes four items with 1 each.
        /// </summary>
        private List<RootItem> CollectReward(RewardDefinition deposit, long amount, RootItem loanedFrom, long transactionId = 0)
        {
            RootDefinition rootDefinition = deposit.GainDefinition;

            List<RootItem> items = PrepareLoot(rootDefinition.Id, amount, transactionId);

            foreach (RootItem item in items)
            {
                long modifiedAmount = 1;

                if (item is ResourceItem)
                {
                    modifiedAmount = amount;
                }

                RewardItem reward = PlayerProxy.A<RewardItem>(deposit);
                reward.GainedAmount = modifiedAmount;
                reward.GainedItemId = item.Id;
                reward.RewardSourceItemId = loanedFrom.Id;
                reward.RewardType = 1;
            }

            return items;
        }

        /// <summary>
        /// Writes a type 2 record carrying the gained definition id and amount without creating an
        /// item. BookRewardItem later reads these fields. The public caller ignores the returned
        /// record.
        /// </summary>
        private RewardItem CollectRewardItem(RewardDefinition deposit, long amount, RootItem loanedFrom)
        {
            RootDefinition rootDefinition = deposit.GainDefinition;

            RewardItem reward = PlayerProxy.A<RewardItem>(deposit);
            reward.GainedAmount = amount;
            reward.GainUpfrontDefinitionId = rootDefinition.Id;
            reward.RewardSourceItemId = loanedFrom.Id;
            reward.RewardType = 2;

            return reward;
        }

        /// <summary>
        /// The frame time is not used. Each call passes getTickDelegate's current value to
        /// PlayerProxy.a.
        /// </summary>
        private void Update(float time)
        {
            PlayerProxy.a(getTickDelegate());
        }

        /// <summary>
        /// When PlayerProxy.A reports expired items, their ids go to the debit command in one list
        /// notification. Silent is not set here, unlike in DebitRewards.
        /// </summary>
        private void UpdateMinute(float time)
        {
            List<RootItem> expired;
            if (PlayerProxy.A(out expired))
            {
                this.mvc.GetController().SendNotification(new PlayerDebitListNotification
                    {
                        ItemIds = expired.Select(c => c.Id)
                    });
            }
        }
    }
}
