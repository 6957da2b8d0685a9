/*
 * Drives several dialogue views that share one pattern: a setter such as UpdateItem, UpdateList or
 * an overload of A stores the data, and the A(proxy) override then builds or switches the visible
 * child objects from that stored state, while B undoes what A created. The quest and resource
 * views read their stored fields during A(proxy), so their setters have to run first. Views with
 * several panels keep a list of GameObjects and show one at a time through SetActive. List views
 * either reuse pooled rows or clone prefabs under a grid, then call Reposition once every row is
 * in place.
 */
using Life.Unity;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    public abstract partial class DialogueMarketOffersBase : LifeViewMonoBehaviour.DialogueBase
    {
        /// <summary>
        /// Rebuilds the offer rows by reusing pooled containers first and creating new ones only
        /// when the pool runs out. usedCount counts how many pooled containers are in use, so it also
        /// marks where the unused tail starts.
        /// </summary>
        private void PrepareDialogue()
        {
            // Starts the offer-to-row map empty so it holds only the rows for the current offers.
            // Dictionary.Add further down throws if the same offer holder appears twice in
            // marketOffers.
            dialogueByMarketOffer.Clear();
            int usedCount = 0;
            if (marketOffers != null)
            {
                foreach (global::Life.Unity.Model.ViewMarketPlaceOfferHolder item in (global::System.Collections.Generic.IEnumerable<global::Life.Unity.Model.ViewMarketPlaceOfferHolder>)marketOffers)
                {
                    global::ApplicationViewMonoBehaviour.DialogueMarketOfferContainerBase dialogueMarketOfferContainerBase = null;
                    // Reuse branch: the pooled container already exists and is already registered,
                    // so only its name, offer and labels are refreshed here.
                    if (usedCount < marketOfferDialogueInstances.Count)
                    {
                        dialogueMarketOfferContainerBase = marketOfferDialogueInstances[usedCount];
                        usedCount++;
                        // The row name comes from the offer's Index and not from the pool slot, so
                        // a reused row is renamed to match its new offer.
                        dialogueMarketOfferContainerBase.name = string.Format(za.bhw.xq(), item.Index);
                        dialogueMarketOfferContainerBase.SetOffer(item);
                        // Every label under a reused row gets a(). New rows skip this step and go
                        // through A(viewProxy) or PendingLoadContent instead.
                        global::LifeViewMonoBehaviour.WidgetLabelBase[] array = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.WidgetLabelBase>(dialogueMarketOfferContainerBase, true);
                        global::LifeViewMonoBehaviour.WidgetLabelBase[] array2 = array;
                        foreach (global::LifeViewMonoBehaviour.WidgetLabelBase widgetLabelBase in array2)
                        {
                            widgetLabelBase.a();
                        }
                    }
                    else
                    {
                        // Creation branch: clones MarketOfferPrefab under MarketOffersGrid, takes
                        // its container component and adds it to the pool, so later rebuilds can
                        // reuse it.
                        dialogueMarketOfferContainerBase = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponent<global::ApplicationViewMonoBehaviour.DialogueMarketOfferContainerBase>(global::Life.Unity.Utility.UnityUIHelper.CreateChild(MarketOffersGrid.gameObject, MarketOfferPrefab.gameObject, false), true);
                        dialogueMarketOfferContainerBase.name = string.Format(za.bhw.xq(), item.Index);
                        usedCount++;
                        dialogueMarketOfferContainerBase.SetOffer(item);
                        marketOfferDialogueInstances.Add(dialogueMarketOfferContainerBase);
                        // When a view proxy is already present, the new row is started at once
                        // with A(viewProxy). Otherwise it is queued in PendingLoadContent.
                        if (viewProxy != null)
                        {
                            ((global::LifeViewMonoBehaviour.DialogueBase)dialogueMarketOfferContainerBase).A(viewProxy);
                        }
                        else
                        {
                            base.PendingLoadContent.Add((global::LifeViewMonoBehaviour.DialogueBase)dialogueMarketOfferContainerBase);
                        }
                    }
                    // Both branches activate the row, because an earlier rebuild with fewer offers
                    // may have hidden this pooled container.
                    dialogueMarketOfferContainerBase.gameObject.SetActive(true);
                    dialogueByMarketOffer.Add(item, dialogueMarketOfferContainerBase);
                }
            }
            // Hides the pooled containers left over when there are fewer offers than instances.
            // For example, with 5 pooled and 3 offers, indices 3 and 4 are hidden. When
            // marketOffers is null, usedCount stays 0 and every pooled container is hidden.
            for (int i = usedCount; i < marketOfferDialogueInstances.Count; i++)
            {
                marketOfferDialogueInstances[i].gameObject.SetActive(false);
            }
            // Reposition runs last, after every pooled row has been either activated or hidden.
            MarketOffersGrid.Reposition();
        }

        private void ProcessDefinition()
        {
            // Passes the same offer row template that PrepareDialogue clones for new rows to
            // HidePrefabs, as the only element of the array.
            global::Life.Unity.Utility.UnityUIHelper.HidePrefabs(new GameObject[1] { MarketOfferPrefab.gameObject });
        }

        private bool IsNonLocLabel(global::LifeViewMonoBehaviour.WidgetLabelBase label)
        {
            // True only when the label's a() result, cast to this dialogue type, is this very
            // instance. A different owner, or an owner of another type that casts to null, gives
            // false.
            return ((global::LifeViewMonoBehaviour.RefreshableBase)label).a() as ApplicationViewMonoBehaviour.DialogueMarketOffersBase == this;
        }
    }

    /// <summary>
    /// Migration flow shown as eight panels, of which ShowDialogue leaves exactly one active once
    /// the list is filled.
    /// </summary>
    public abstract class DialogueMigrationBase : LifeViewMonoBehaviour.DialogueBase
    {
        public GameObject DialoguePromptRegister;

        public GameObject DialoguePromptUpload;

        public GameObject DialogueFailedRegister;

        public GameObject DialogueUploadProgress;

        public GameObject DialogueFinishedFacebook;

        public GameObject DialogueFinishedIxdeRix;

        public GameObject DialogueFailedFacebook;

        public GameObject DialogueFailedIxdeRix;

        /// <summary>
        /// Filled in A(proxy). ShowDialogue ignores any object that is not in this list.
        /// </summary>
        private global::System.Collections.Generic.List<GameObject> dialogues = new global::System.Collections.Generic.List<GameObject>();

        public override void A(global::Life.Unity.Model.UnityViewProxy proxy)
        {
            // The base A runs first. The panels are then registered before the first ShowDialogue,
            // which would otherwise return early because the list is still empty.
            base.A(proxy);
            dialogues.Add(DialoguePromptRegister);
            dialogues.Add(DialoguePromptUpload);
            dialogues.Add(DialogueFailedRegister);
            dialogues.Add(DialogueUploadProgress);
            dialogues.Add(DialogueFinishedFacebook);
            dialogues.Add(DialogueFinishedIxdeRix);
            dialogues.Add(DialogueFailedFacebook);
            dialogues.Add(DialogueFailedIxdeRix);
            // The register prompt is the starting panel; A(dataSet) and c() move on from it.
            ShowDialogue(DialoguePromptRegister);
            E();
        }

        public override void b()
        {
            // Calls a() on every label found under this dialogue before calling the base b().
            // A(dataSet) calls this right after it sets a placeholder.
            global::LifeViewMonoBehaviour.WidgetLabelBase[] array = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.WidgetLabelBase>(this, true);
            global::LifeViewMonoBehaviour.WidgetLabelBase[] array2 = array;
            foreach (global::LifeViewMonoBehaviour.WidgetLabelBase widgetLabelBase in array2)
            {
                widgetLabelBase.a();
            }
            base.b();
        }

        public override void A(global::Life.Unity.Model.ViewCustomDataSet dataSet)
        {
            // The progress key takes precedence, and the result key is not read when it is
            // present. Progress states other than Pending, Completed and Failed leave the current
            // panel unchanged.
            if (dataSet.Contains(za.bhw.HG()))
            {
                global::Life.Model.ProgressStatus progressStatus = (global::Life.Model.ProgressStatus)dataSet[za.bhw.HG()];
                global::Life.Model.ProgressStatus progressStatus2 = progressStatus;
                if (progressStatus2 == global::Life.Model.ProgressStatus.Pending)
                {
                    ShowDialogue(DialogueUploadProgress);
                }
                else if (progressStatus2 == global::Life.Model.ProgressStatus.Completed)
                {
                    ShowDialogue(DialogueFinishedIxdeRix);
                }
                else if (progressStatus2 == global::Life.Model.ProgressStatus.Failed)
                {
                    ShowDialogue(DialogueFailedIxdeRix);
                }
            }
            else if (dataSet.Contains(za.bhw.Hg()))
            {
                // A result whose integer value is below 400 counts as success: the returned value
                // is stored as a placeholder under the same key it was read from, labels are
                // refreshed, and the upload prompt is shown. Any other result shows the
                // failed-register panel, whether or not it is NoConnection.
                global::Life.Model.RemoteResult remoteResult = (global::Life.Model.RemoteResult)dataSet[za.bhw.Hg()];
                // The as cast yields null when the stored value is not a string, and that null is
                // what the placeholder then receives.
                string returnedValue = dataSet[za.bhw.He()] as string;
                if ((int)remoteResult < 400)
                {
                    I18nPlaceholders.Set(za.bhw.He(), (object)returnedValue);
                    b();
                    ShowDialogue(DialoguePromptUpload);
                }
                else if (remoteResult == global::Life.Model.RemoteResult.NoConnection)
                {
                    ShowDialogue(DialogueFailedRegister);
                }
                else
                {
                    ShowDialogue(DialogueFailedRegister);
                }
            }
            // The base handler runs after the panel switch for every data set, including one that
            // holds neither key.
            base.A(dataSet);
        }

        /// <summary>
        /// Public entry that shows the upload prompt without needing a data set.
        /// </summary>
        public void c()
        {
            ShowDialogue(DialoguePromptUpload);
        }

        protected override void C()
        {
            base.C();
            e();
            F();
        }

        /// <summary>
        /// An object not in the list is ignored and the current panel stays visible. Otherwise
        /// every panel is hidden and then only the chosen one is shown.
        /// </summary>
        private void ShowDialogue(GameObject dialogueToShow)
        {
            if (!dialogues.Contains(dialogueToShow))
            {
                return;
            }
            foreach (GameObject dialogue in dialogues)
            {
                dialogue.SetActive(false);
            }
            dialogueToShow.SetActive(true);
        }
    }

    /// <summary>
    /// Payment dialogue with six panels. A(product, offer) stores the product and offer and sets
    /// placeholders, A(proxy) fills icons and hides every panel, A(GameObject) shows one panel, and
    /// B clears the state.
    /// </summary>
    public abstract class DialoguePixtelSmsPaymentBase : LifeViewMonoBehaviour.DialogueBase
    {
        public GameObject DialogueConfirm;

        public GameObject DialoguePurchaseSending;

        public GameObject DialoguePurchaseFailed;

        public GameObject DialoguePurchasePending;

        public GameObject DialogueCode;

        public GameObject DialogueCodeRetry;

        private global::Life.Model.PaymentProduct paymentProduct;

        private global::Life.Model.OfferItem offerItem;

        private readonly global::System.Collections.Generic.List<GameObject> dialogues = new global::System.Collections.Generic.List<GameObject>();

        public override void A(global::Life.Unity.Model.UnityViewProxy proxy)
        {
            base.A(proxy);
            // offerItem is set only by A(product, offer), so icons are filled here only if that
            // call came before A(proxy). A(product, offer) also fills them itself when viewProxy
            // is non-null, which covers the other call order.
            if (offerItem != null)
            {
                global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] array = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(this, true);
                global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] array2 = array;
                foreach (global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase dialogueDefinitionIconContainerBase in array2)
                {
                    dialogueDefinitionIconContainerBase.SetDefinition(offerItem.e());
                    dialogueDefinitionIconContainerBase.A(viewProxy);
                }
            }
            // The panels are registered after the icons and all start hidden. None is shown until
            // A(GameObject) is called.
            dialogues.Add(DialogueConfirm);
            dialogues.Add(DialoguePurchaseSending);
            dialogues.Add(DialoguePurchaseFailed);
            dialogues.Add(DialoguePurchasePending);
            dialogues.Add(DialogueCode);
            dialogues.Add(DialogueCodeRetry);
            foreach (GameObject dialogue in dialogues)
            {
                dialogue.SetActive(false);
            }
            e();
            E();
        }

        public override void B()
        {
            // Emptying the list here lets the next A(proxy) register the six panels fresh, without
            // duplicates. Clearing product and offer stops a later A(proxy) from filling icons
            // with old data.
            dialogues.Clear();
            global::LifeViewMonoBehaviour.DialogueRootItemContainerBase[] array = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.DialogueRootItemContainerBase>(this, true);
            foreach (global::LifeViewMonoBehaviour.DialogueRootItemContainerBase dialogueRootItemContainerBase in array)
            {
                dialogueRootItemContainerBase.B();
            }
            paymentProduct = null;
            offerItem = null;
            base.B();
        }

        public void A(GameObject dialogueToShow)
        {
            // Blanks the label text of every UIInput under the target panel before switching, so
            // text left over from earlier input is cleared.
            global::UIInput[] array = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<global::UIInput>(dialogueToShow, true);
            foreach (global::UIInput uIInput in array)
            {
                uIInput.label.text = string.Empty;
            }
            foreach (GameObject dialogue in dialogues)
            {
                // Unlike the migration dialogue, an object that is not in the list hides every
                // panel, because each comparison is false.
                dialogue.SetActive(dialogue == dialogueToShow);
            }
        }

        public void A(global::Life.Model.PaymentProduct product, global::Life.Model.OfferItem offer)
        {
            paymentProduct = product;
            offerItem = offer;
            // A non-null product needs a non-null offer, because the name placeholder reads
            // offer.e(). A null product resets both placeholders to empty strings.
            if (paymentProduct != null)
            {
                I18nPlaceholders.Set(za.bhw.gF(), (object)global::Life.Model.I18nPlaceholderExtensions.A((object)global::Life.Unity.Utility.UnityUIHelper.GetOfferLocalizationTag(offer.e()), (global::System.Func<object, object>)null));
                I18nPlaceholders.Set(za.bhw.Mn(), (object)product.LocalePrice);
            }
            else
            {
                I18nPlaceholders.Set(za.bhw.gF(), (object)string.Empty);
                I18nPlaceholders.Set(za.bhw.Mn(), (object)string.Empty);
            }
            if (null != offer && viewProxy != null)
            {
                global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] array = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(this, true);
                global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] array2 = array;
                foreach (global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase dialogueDefinitionIconContainerBase in array2)
                {
                    dialogueDefinitionIconContainerBase.SetDefinition(offer.e());
                    dialogueDefinitionIconContainerBase.A(viewProxy);
                }
            }
            // Every custom-event button under the dialogue receives the product as its parameter,
            // even when the product is null.
            global::LifeViewMonoBehaviour.ButtonCustomEventBase[] array3 = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.ButtonCustomEventBase>(this, true);
            global::LifeViewMonoBehaviour.ButtonCustomEventBase[] array4 = array3;
            foreach (global::LifeViewMonoBehaviour.ButtonCustomEventBase buttonCustomEventBase in array4)
            {
                buttonCustomEventBase.ObjectParameter = product;
            }
            // Only labels whose owner, given by a(), is this dialogue are refreshed. Labels that
            // belong anywhere else are skipped.
            global::LifeViewMonoBehaviour.WidgetLabelBase[] array5 = global::Common.Linq.Enumerable.ToArray(global::Common.Linq.Enumerable.Where<global::LifeViewMonoBehaviour.WidgetLabelBase>((global::System.Collections.Generic.IEnumerable<global::LifeViewMonoBehaviour.WidgetLabelBase>)global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.WidgetLabelBase>(this, true), new global::System.Func<global::LifeViewMonoBehaviour.WidgetLabelBase, bool>(IsOwnLabel)));
            global::LifeViewMonoBehaviour.WidgetLabelBase[] array6 = array5;
            foreach (global::LifeViewMonoBehaviour.WidgetLabelBase widgetLabelBase in array6)
            {
                widgetLabelBase.a();
            }
        }

        protected override void C()
        {
            base.C();
            F();
        }

        private bool IsOwnLabel(global::LifeViewMonoBehaviour.WidgetLabelBase label)
        {
            // Compares this dialogue with the label's owner cast to this type. An owner of another
            // type casts to null and gives false.
            return Equals(((global::LifeViewMonoBehaviour.RefreshableBase)label).a() as ApplicationViewMonoBehaviour.DialoguePixtelSmsPaymentBase);
        }
    }

    /// <summary>
    /// Two windows, poll and feedback: c() shows the poll and D() shows the feedback.
    /// </summary>
    public abstract class DialoguePollBase : LifeViewMonoBehaviour.DialogueBase
    {
        public GameObject WindowPoll;

        public GameObject WindowFeedback;

        private readonly global::System.Collections.Generic.List<GameObject> windows = new global::System.Collections.Generic.List<GameObject>();

        public override void A(global::Life.Unity.Model.UnityViewProxy proxy)
        {
            base.A(proxy);
            windows.Add(WindowPoll);
            windows.Add(WindowFeedback);
            e();
            F();
        }

        public override void B()
        {
            base.B();
        }

        public void c()
        {
            ShowWindow(WindowPoll);
        }

        public void D()
        {
            ShowWindow(WindowFeedback);
        }

        /// <summary>
        /// Sets each window active only if it is the one requested. Passing an object that is not
        /// in the list hides both windows.
        /// </summary>
        private void ShowWindow(GameObject windowToShow)
        {
            foreach (GameObject window in windows)
            {
                window.SetActive(window == windowToShow);
            }
        }
    }

    /// <summary>
    /// Prompt that shows a category, a list of offers or neither, chosen by which keys the data
    /// dictionary holds. Every child it creates is tracked in instances, then given B() and
    /// destroyed in B.
    /// </summary>
    public abstract class DialoguePromptResourceInfoBase : LifeViewMonoBehaviour.DialoguePromptBase, global::Life.Unity.View.IUnityDataProcessor
    {
        public GameObject PrefabCategory;

        public GameObject CategoryObjects;

        public GameObject OffersObjects;

        public GameObject OthersObjects;

        /// <summary>
        /// Set by A(values) and read by ShowResourceInfo during A(proxy), so A(values) must come
        /// first. B resets it to null.
        /// </summary>
        private global::System.Collections.Generic.IDictionary<string, object> data;

        /// <summary>
        /// Built once and kept across B calls, where only its Reset is called.
        /// </summary>
        private global::Life.Unity.Utility.UnityUIHelper.ResetScrollViewHelper resetScrollViewHelper;

        private readonly global::System.Collections.Generic.List<global::LifeViewMonoBehaviour.DialogueBase> instances = new global::System.Collections.Generic.List<global::LifeViewMonoBehaviour.DialogueBase>();

        public override void A(global::Life.Unity.Model.UnityViewProxy proxy)
        {
            base.A(proxy);
            global::Life.Unity.Utility.UnityUIHelper.HidePrefabs(new GameObject[1] { PrefabCategory });
            // The helper is created only the first time through, and only when ItemsGrid is
            // assigned. It wraps the UIScrollView found above the grid.
            if (null != ItemsGrid && resetScrollViewHelper == null)
            {
                resetScrollViewHelper = new global::Life.Unity.Utility.UnityUIHelper.ResetScrollViewHelper(global::Life.Unity.Utility.UnityGameObjectHelper.FindParentComponent<UIScrollView>(ItemsGrid.gameObject, true));
            }
            ShowResourceInfo();
            e();
            E();
        }

        public override void B()
        {
            // Each created child is given B() before its GameObject is destroyed, and the list is
            // then cleared.
            foreach (global::LifeViewMonoBehaviour.DialogueBase instance in instances)
            {
                instance.B();
                global::UnityEngine.Object.Destroy(instance.gameObject);
            }
            instances.Clear();
            resetScrollViewHelper.Reset();
            data = null;
            base.B();
        }

        public void A(global::System.Collections.Generic.IDictionary<string, object> values)
        {
            data = values;
        }

        protected override void C()
        {
            base.C();
            F();
        }

        private void ShowResourceInfo()
        {
            try
            {
                // The root key is read with the indexer, so a missing key or null data throws.
                // That exception is caught and logged below.
                global::Life.Model.RootDefinition rootDefinition = data[za.bhw.yo()] as global::Life.Model.RootDefinition;
                // Without a root definition nothing is built. The code only logs an error, and
                // when the offers key holds offers it appends each offer's definition X value to
                // the message. Then it returns.
                if (null == rootDefinition)
                {
                    if (data.ContainsKey(za.bhw.Xu()))
                    {
                        global::System.Collections.Generic.IEnumerable<global::Life.Model.OfferItem> enumerable = data[za.bhw.Xu()] as global::System.Collections.Generic.IEnumerable<global::Life.Model.OfferItem>;
                        if (enumerable != null)
                        {
                            string message = za.bhw.yP();
                            foreach (global::Life.Model.OfferItem item in enumerable)
                            {
                                message = message + za.bhw.DL() + item.e().X;
                            }
                            Log.Error(za.bhw.yp(), message);
                        }
                        else
                        {
                            Log.Error(za.bhw.yp(), za.bhw.yQ());
                        }
                    }
                    else
                    {
                        Log.Error(za.bhw.yp(), za.bhw.yq());
                    }
                    return;
                }
                // The category key wins over the offers key, and with neither only OthersObjects
                // is shown. Exactly one of the three groups is active afterwards.
                if (data.ContainsKey(za.bhw.yR()))
                {
                    global::Life.Model.CategoryDefinition categoryDefinition = data[za.bhw.yR()] as global::Life.Model.CategoryDefinition;
                    if (null == categoryDefinition)
                    {
                        Log.Error(za.bhw.yp(), za.bhw.yr());
                    }
                    // The category branch creates a single child from PrefabCategory and hands it
                    // the category, then records it through AddInstance.
                    global::ApplicationViewMonoBehaviour.DialogueShopCategoryContainerBase dialogueShopCategoryContainerBase = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponent<global::ApplicationViewMonoBehaviour.DialogueShopCategoryContainerBase>(global::Life.Unity.Utility.UnityUIHelper.CreateChild(ItemsGrid.gameObject, PrefabCategory, false), true);
                    if (null == dialogueShopCategoryContainerBase)
                    {
                        Log.Error(za.bhw.yp(), za.bhw.yS());
                    }
                    dialogueShopCategoryContainerBase.InitWithListView(categoryDefinition);
                    AddInstance(dialogueShopCategoryContainerBase, categoryDefinition);
                    CategoryObjects.SetActive(true);
                    OffersObjects.SetActive(false);
                    OthersObjects.SetActive(false);
                }
                else if (data.ContainsKey(za.bhw.ys()))
                {
                    global::System.Collections.Generic.IEnumerable<global::Life.Model.OfferItem> offerItems = data[za.bhw.ys()] as global::System.Collections.Generic.IEnumerable<global::Life.Model.OfferItem>;
                    if (offerItems == null)
                    {
                        Log.Error(za.bhw.yp(), za.bhw.yT());
                    }
                    // offerIndex starts at 0 and is post-incremented, so three offers give rows
                    // named with 0, 1 and 2 in list order.
                    int offerIndex = 0;
                    foreach (global::Life.Model.OfferItem offerItem in offerItems)
                    {
                        global::ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase dialogueShopOfferContainerBase = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponent<global::ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase>(global::Life.Unity.Utility.UnityUIHelper.CreateChild(ItemsGrid.gameObject, ItemPrefab, false), true);
                        if (null == dialogueShopOfferContainerBase)
                        {
                            Log.Error(za.bhw.yp(), za.bhw.yt());
                        }
                        dialogueShopOfferContainerBase.name = string.Format(za.bhw.gH(), offerIndex++);
                        dialogueShopOfferContainerBase.SetComponents(offerItem);
                        // The button receives the whole offer as its parameter, while AddInstance
                        // gives the icons only offer.e().
                        global::LifeViewMonoBehaviour.ButtonCustomEventBase buttonCustomEventBase = global::Life.Unity.Utility.UnityComponentHelper.FindComponent<global::LifeViewMonoBehaviour.ButtonCustomEventBase>(dialogueShopOfferContainerBase, true);
                        if (null != buttonCustomEventBase)
                        {
                            buttonCustomEventBase.ObjectParameter = offerItem;
                        }
                        AddInstance(dialogueShopOfferContainerBase, offerItem.e());
                    }
                    CategoryObjects.SetActive(false);
                    OffersObjects.SetActive(true);
                    OthersObjects.SetActive(false);
                }
                else
                {
                    CategoryObjects.SetActive(false);
                    OffersObjects.SetActive(false);
                    OthersObjects.SetActive(true);
                }
                // In all three branches the name placeholder comes from the root definition's
                // localization tag.
                I18nPlaceholders.Set(za.bhw.gF(), (object)global::Life.Model.I18nPlaceholderExtensions.A((object)rootDefinition.LocalizationTag, (global::System.Func<object, object>)null));
                // Reposition is called only when the grid carries a UIRepositionGrid.
                UIRepositionGrid uIRepositionGrid = global::Life.Unity.Utility.UnityComponentHelper.FindComponent<UIRepositionGrid>(ItemsGrid, true);
                if (null != uIRepositionGrid)
                {
                    uIRepositionGrid.Reposition();
                }
            }
            catch (global::System.Exception ex)
            {
                // A null data dictionary is logged with a fixed message. Any other failure is
                // logged with the exception itself.
                if (data == null)
                {
                    Log.Error(za.bhw.yp(), za.bhw.yU());
                }
                else
                {
                    Log.Error(za.bhw.yp(), ex);
                }
            }
        }

        /// <summary>
        /// Activates the child, records it in instances for B, and queues both the child and its
        /// unset icon containers in PendingLoadContent.
        /// </summary>
        private void AddInstance(global::LifeViewMonoBehaviour.DialogueBase dialogue, global::Life.Model.RootDefinition definition)
        {
            dialogue.gameObject.SetActive(true);
            instances.Add(dialogue);
            PendingLoadContent.Add(dialogue);
            global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase[] array = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(dialogue, true);
            // Only icon containers whose c() is null receive this definition. Containers that
            // already have a value keep it and are not queued.
            global::System.Collections.Generic.IEnumerable<global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase> enumerable = global::Common.Linq.Enumerable.Where<global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>((global::System.Collections.Generic.IEnumerable<global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>)array, iconContainer => null == iconContainer.c());
            foreach (global::LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase item in enumerable)
            {
                item.SetDefinition(definition);
                PendingLoadContent.Add(item);
            }
        }
    }

    /// <summary>
    /// Quest list rebuilt on each A(proxy): c() creates rows from prefabs matched by tag, and B
    /// gives every grid child B() and then destroys all of them.
    /// </summary>
    public abstract class DialogueQuestBookBase : LifeViewMonoBehaviour.DialogueBase, global::CastleLife.View.IUnityQuestListProcessor
    {
        public UIRepositionGrid ItemsGrid;

        private global::System.Collections.Generic.IList<global::Life.Model.QuestItem> questItems;

        /// <summary>
        /// Maps each UIPrefab tag to its prefab. Built only on the first A(proxy) and kept
        /// afterwards.
        /// </summary>
        private global::System.Collections.Generic.Dictionary<string, GameObject> gridItemPrefabByTag;

        public override void A(global::Life.Unity.Model.UnityViewProxy proxy)
        {
            base.A(proxy);
            if (gridItemPrefabByTag == null)
            {
                gridItemPrefabByTag = new global::System.Collections.Generic.Dictionary<string, GameObject>();
                UIPrefab uIPrefab = global::Life.Unity.Utility.UnityComponentHelper.FindComponent<UIPrefab>(ItemsGrid, true);
                string[] tags = uIPrefab.Tags;
                GameObject[] prefabs = uIPrefab.Prefabs;
                global::Life.Unity.Utility.UnityUIHelper.HidePrefabs(prefabs);
                // Tags and prefabs are paired by index, and entries past the shorter array are
                // dropped: 4 tags and 3 prefabs give 3 entries. A repeated tag makes Add throw.
                for (int i = 0; i < global::UnityEngine.Mathf.Min(tags.Length, prefabs.Length); i++)
                {
                    gridItemPrefabByTag.Add(tags[i], prefabs[i]);
                }
            }
            c();
            e();
            F();
        }

        public override void B()
        {
            // Each grid child is expected to carry a DialogueQuestContainerBase, because each one
            // found gets B() before DestroyChildren removes them all.
            for (int i = 0; i < ItemsGrid.transform.childCount; i++)
            {
                global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase dialogueQuestContainerBase = global::Life.Unity.Utility.UnityComponentHelper.FindComponent<global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase>(ItemsGrid.transform.GetChild(i), true);
                dialogueQuestContainerBase.B();
            }
            ItemsGrid.DestroyChildren();
            base.B();
        }

        public void UpdateList(global::System.Collections.Generic.IList<global::Life.Model.QuestItem> items)
        {
            // Only stores the list. c() builds the rows from it during A(proxy).
            questItems = items;
        }

        protected void c()
        {
            int rowNumber = 0;
            GameObject rowPrefab = null;
            global::System.Collections.Generic.IList<global::Life.Model.QuestItem> list = questItems;
            // Rows follow the quests' asset strings in ascending order, not the order of the input
            // list.
            global::System.Collections.Generic.IEnumerable<global::Life.Model.QuestItem> enumerable = global::Common.Linq.Enumerable.OrderBy<global::Life.Model.QuestItem, string>((global::System.Collections.Generic.IEnumerable<global::Life.Model.QuestItem>)list, quest => quest.c().Asset);
            foreach (global::Life.Model.QuestItem item in enumerable)
            {
                // Hidden quests not awaiting confirmation are skipped, and they do not consume a row
                // number.
                if (item.c().IsQuestHidden == true && item.c().AwaitsConfirmation != true)
                {
                    continue;
                }
                global::Life.Model.QuestViewState questViewState = item.State;
                // Each of the three handled states has its own prefab tag and name format. Any
                // other state adds no row and uses no row number.
                switch (questViewState)
                {
                case global::Life.Model.QuestViewState.Yield:
                {
                    // A tag missing from gridItemPrefabByTag makes the Dictionary indexer throw
                    // KeyNotFoundException.
                    rowPrefab = gridItemPrefabByTag[za.bhw.xS()];
                    // rowNumber is shared by all states and pre-incremented, so the row numbers run 1,
                    // 2, 3 across the whole list, whatever each quest's state.
                    string rowName = string.Format(za.bhw.xs(), ++rowNumber);
                    GameObject row = global::Life.Unity.Utility.UnityUIHelper.CreateChild(ItemsGrid.gameObject, rowPrefab, false);
                    row.name = rowName;
                    global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase dialogueQuestContainerBase = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponent<global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase>(row.gameObject, true);
                    dialogueQuestContainerBase.UpdateItem(item);
                    // The container gets its quest before A(viewProxy), because its A reads
                    // Quest.c() for the name placeholder and the button parameter.
                    dialogueQuestContainerBase.A(viewProxy);
                    global::LifeViewMonoBehaviour.WidgetSpriteBase[] array = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.WidgetSpriteBase>(dialogueQuestContainerBase, true);
                    global::LifeViewMonoBehaviour.WidgetSpriteBase[] array2 = array;
                    foreach (global::LifeViewMonoBehaviour.WidgetSpriteBase widgetSpriteBase in array2)
                    {
                        // Every sprite widget in the row is set to the quest's asset, wrapped in a
                        // one-element array.
                        widgetSpriteBase.SetSprite(new string[1] { item.c().Asset });
                    }
                    row.SetActive(true);
                    break;
                }
                case global::Life.Model.QuestViewState.Unaccepted:
                {
                    rowPrefab = gridItemPrefabByTag[za.bhw.xT()];
                    string rowName = string.Format(za.bhw.xt(), ++rowNumber);
                    GameObject row = global::Life.Unity.Utility.UnityUIHelper.CreateChild(ItemsGrid.gameObject, rowPrefab, false);
                    row.name = rowName;
                    global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase dialogueQuestContainerBase = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponent<global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase>(row.gameObject, true);
                    dialogueQuestContainerBase.UpdateItem(item);
                    dialogueQuestContainerBase.A(viewProxy);
                    global::LifeViewMonoBehaviour.WidgetSpriteBase[] array = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.WidgetSpriteBase>(dialogueQuestContainerBase, true);
                    global::LifeViewMonoBehaviour.WidgetSpriteBase[] array2 = array;
                    foreach (global::LifeViewMonoBehaviour.WidgetSpriteBase widgetSpriteBase in array2)
                    {
                        widgetSpriteBase.SetSprite(new string[1] { item.c().Asset });
                    }
                    row.SetActive(true);
                    break;
                }
                case global::Life.Model.QuestViewState.Running:
                {
                    rowPrefab = gridItemPrefabByTag[za.bhw.xU()];
                    string rowName = string.Format(za.bhw.xu(), ++rowNumber);
                    GameObject row = global::Life.Unity.Utility.UnityUIHelper.CreateChild(ItemsGrid.gameObject, rowPrefab, false);
                    row.name = rowName;
                    global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase dialogueQuestContainerBase = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponent<global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase>(row.gameObject, true);
                    dialogueQuestContainerBase.UpdateItem(item);
                    dialogueQuestContainerBase.A(viewProxy);
                    global::LifeViewMonoBehaviour.WidgetSpriteBase[] array = global::Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.WidgetSpriteBase>(dialogueQuestContainerBase, true);
                    global::LifeViewMonoBehaviour.WidgetSpriteBase[] array2 = array;
                    foreach (global::LifeViewMonoBehaviour.WidgetSpriteBase widgetSpriteBase in array2)
                    {
                        widgetSpriteBase.SetSprite(new string[1] { item.c().Asset });
                    }
                    row.SetActive(true);
                    break;
                }
                }
            }
            // Once all rows exist, the grid is laid out and the UIScrollView found under this
            // dialogue is reset.
            ItemsGrid.Reposition();
            global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<UIScrollView>(base.gameObject, true).ResetPosition();
        }
    }

    /// <summary>
    /// Row view for one quest. UpdateItem must come before A(proxy), which reads Quest for the name
    /// placeholder and hands the quest to the first custom-event button it finds.
    /// </summary>
    public abstract class DialogueQuestContainerBase : LifeViewMonoBehaviour.DialogueBase, global::CastleLife.View.IUnityQuestProcessor
    {
        public global::Life.Model.QuestItem Quest { get; private set; }

        public override void A(global::Life.Unity.Model.UnityViewProxy proxy)
        {
            base.A(proxy);
            I18nPlaceholders.Set(za.bhw.gF(), (object)global::Life.Model.I18nPlaceholderExtensions.A((object)Quest.c().LocalizationTag, (global::System.Func<object, object>)null));
            global::LifeViewMonoBehaviour.ButtonCustomEventBase buttonCustomEventBase = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<global::LifeViewMonoBehaviour.ButtonCustomEventBase>(base.gameObject, true);
            if (null != buttonCustomEventBase)
            {
                buttonCustomEventBase.ObjectParameter = Quest;
            }
            e();
            F();
        }

        public void UpdateItem(global::Life.Model.QuestItem quest)
        {
            Quest = quest;
        }
    }

    /// <summary>
    /// Quest-giver icon. Without a UIAdvancedTexture, e() and F() run at once. With one, they run
    /// only after OnTextureLoaded.
    /// </summary>
    public abstract class DialogueQuestGiverIconContainerBase : LifeViewMonoBehaviour.DialogueBase, global::CastleLife.View.IUnityQuestProcessor
    {
        private global::Life.Model.QuestItem questItem;

        private global::Common.Resource.IResourceLoaderJob loadJob;

        public override void A(global::Life.Unity.Model.UnityViewProxy proxy)
        {
            base.A(proxy);
            if (null == GetComponent<UIAdvancedTexture>(true))
            {
                e();
                F();
            }
            else
            {
                // The asset path is a fixed prefix joined to the quest's asset, so UpdateItem must
                // come first. The job is kept so that B can cancel it.
                loadJob = proxy.ResourceManager.Unity3dAssetBundleFileLoad<global::UnityEngine.Texture2D>(za.bhw.xV() + questItem.c().Asset, new global::Life.Unity.Model.LoadCallback<global::UnityEngine.Texture2D>(OnTextureLoaded), true);
            }
        }

        public override void B()
        {
            // Cancels a load that is still pending. loadJob is set to null once the callback has
            // run, so a finished load is not cancelled.
            if (loadJob != null)
            {
                loadJob.Cancel(true);
                loadJob = null;
            }
            base.B();
        }

        public void UpdateItem(global::Life.Model.QuestItem quest)
        {
            questItem = quest;
        }

        private void OnTextureLoaded(global::System.Collections.Generic.Dictionary<string, global::UnityEngine.Texture2D> textures, object[] arguments)
        {
            // Clears the job first. An empty result still reaches e() and F(), just without a
            // texture. With several textures, the first entry in the dictionary's enumeration is
            // used.
            loadJob = null;
            if (0 < textures.Count)
            {
                global::System.Collections.Generic.KeyValuePair<string, global::UnityEngine.Texture2D> keyValuePair = global::Common.Linq.Enumerable.First<global::System.Collections.Generic.KeyValuePair<string, global::UnityEngine.Texture2D>>((global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<string, global::UnityEngine.Texture2D>>)textures);
                GetComponent<UIAdvancedTexture>().mainTexture = keyValuePair.Value;
                global::Life.Unity.Utility.UnityUIHelper.MakePixelPerfect(base.transform);
            }
            e();
            F();
        }
    }

    public abstract partial class DialogueQuestItemBase : LifeViewMonoBehaviour.DialogueBase, global::CastleLife.View.IUnityQuestProcessor
    {
        /// <summary>
        /// Chooses the description source in c(): the outro tag when true, the quest's localization
        /// tag otherwise. Either one is suffixed with DescriptionTag.
        /// </summary>
        public bool UseOutro;

        protected global::Life.Model.QuestItem questItem;

        protected readonly string TagName = za.bhw.gF();

        protected readonly string TagDescription = za.bhw.OP();

        /// <summary>
        /// Public, so it can be set per instance, unlike the two readonly placeholder names above
        /// it.
        /// </summary>
        public string DescriptionTag = za.bhw.xD();

        public override void A(global::Life.Unity.Model.UnityViewProxy proxy)
        {
            // questItem must be set before A(proxy). A null quest throws before anything else
            // runs.
            if (null == questItem)
            {
                throw new global::System.InvalidOperationException(za.bhw.xv());
            }
            // Adding the categories, setting the placeholders and clearing PendingLoadContent all
            // happen before base.A(proxy). The nested rows and icons are queued only after it.
            requestedCategories.AddRange((global::System.Collections.Generic.IEnumerable<global::Life.Model.CategoryDefinition>)questItem.c().Categories);
            c();
            PendingLoadContent.Clear();
            base.A(proxy);
            // Nested quest rows and giver icons receive the same quest, and each found array is
            // queued as a whole in PendingLoadContent.
            global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase[] array = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase>(base.gameObject, true);
            global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase[] array2 = array;
            foreach (global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase dialogueQuestContainerBase in array2)
            {
                dialogueQuestContainerBase.UpdateItem(questItem);
            }
            PendingLoadContent.AddRange((global::System.Collections.Generic.IEnumerable<global::LifeViewMonoBehaviour.DialogueBase>)array);
            global::ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase[] array3 = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<global::ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase>(base.gameObject, true);
            global::ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase[] array4 = array3;
            foreach (global::ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase dialogueQuestGiverIconContainerBase in array4)
            {
                dialogueQuestGiverIconContainerBase.UpdateItem(questItem);
            }
            PendingLoadContent.AddRange((global::System.Collections.Generic.IEnumerable<global::LifeViewMonoBehaviour.DialogueBase>)array3);
            // Every custom-event button under this dialogue, nested ones included, gets the quest
            // as its parameter.
            global::LifeViewMonoBehaviour.ButtonCustomEventBase[] array5 = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<global::LifeViewMonoBehaviour.ButtonCustomEventBase>(base.gameObject, true);
            global::LifeViewMonoBehaviour.ButtonCustomEventBase[] array6 = array5;
            foreach (global::LifeViewMonoBehaviour.ButtonCustomEventBase buttonCustomEventBase in array6)
            {
                buttonCustomEventBase.ObjectParameter = questItem;
            }
        }

        public override void B()
        {
            // Mirrors A: the nested quest rows and then the giver icons get B() before the base B
            // runs.
            global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase[] array = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase>(base.gameObject, true);
            global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase[] array2 = array;
            foreach (global::ApplicationViewMonoBehaviour.DialogueQuestContainerBase dialogueQuestContainerBase in array2)
            {
                dialogueQuestContainerBase.B();
            }
            global::ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase[] array3 = global::Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<global::ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase>(base.gameObject, true);
            global::ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase[] array4 = array3;
            foreach (global::ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase dialogueQuestGiverIconContainerBase in array4)
            {
                dialogueQuestGiverIconContainerBase.B();
            }
            base.B();
        }

        protected override void C()
        {
            base.C();
            F();
        }

        /// <summary>
        /// Appends DescriptionTag to a tag. For example, a tag "intro" with a DescriptionTag of
        /// "_desc" gives "intro_desc".
        /// </summary>
        protected string A(string tag)
        {
            return tag + DescriptionTag;
        }

        private void c()
        {
            // The name placeholder always uses the quest's localization tag. Only the description
            // below depends on UseOutro.
            I18nPlaceholders.Set(TagName, (object)global::Life.Model.I18nPlaceholderExtensions.A((object)questItem.c().LocalizationTag, (global::System.Func<object, object>)null));
            if (UseOutro)
            {
                I18nPlaceholders.Set(TagDescription, (object)global::Life.Model.I18nPlaceholderExtensions.A((object)A(questItem.c().QuestLocalizationOutroTag), (global::System.Func<object, object>)null));
            }
            else
            {
                I18nPlaceholders.Set(TagDescription, (object)global::Life.Model.I18nPlaceholderExtensions.A((object)A(questItem.c().LocalizationTag), (global::System.Func<object, object>)null));
            }
        }
    }
}
