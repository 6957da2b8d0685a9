/*
 * Shows or hides tutorial highlights on UI elements from static state that every instance shares:
 * a bit mask of enabled UISection flags, a set of target definition ids and a set of category ids.
 * The static internal methods add, remove or clear those ids and flags, and the static a() resets
 * all of them. Each instance checks its own Section on every Update and on property changes.
 * Outside the HUD button sections, and only when the base's a() is not null, it opens when its
 * flag is on and the element it belongs to matches a stored id; otherwise it closes.
 */
using Common.Collection;
using Common.Utility;
using global::Life.Model;
using global::Life.Model.Data;
using global::Life.Unity.Model;
using global::Life.Unity.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static LifeViewMonoBehaviour;

public partial class ApplicationViewMonoBehaviour
{

    /// <summary>Base class for the tutorial conditions</summary>
    public abstract class TutorialConditionBase : LifeViewMonoBehaviour.ConditionBase
    {
        #region Definition

        /// <summary>Section of the game</summary>
        [Serializable]
        public enum UISection
        {
            /// <summary>Needed if you want to clear the bit-mask (mainly used for debugging)</summary>
            None,

            /// <summary>HUD - shop button</summary>
            ShopHudButton = 0x0001,

            /// <summary>Shop popup - category section</summary>
            ShopPopupCategory = 0x0002,

            /// <summary>Shop popup - offer section</summary>
            ShopPopupOffer = 0x0004,

            /// <summary>Shop popup - buy button</summary>
            ShopPopupBuyButton = 0x0008,

            /// <summary>Info popup - construction boost button</summary>
            InfoPopupConstructionBoostButton = 0x0010,

            /// <summary>Info popup - producing boost button</summary>
            InfoPopupProducingBoostButton = 0x0020,

            /// <summary>Info popup - upgrade button</summary>
            InfoPopupUpgradeButton = 0x0040,

            /// <summary>Prompt popup - certificate deficiency buy button</summary>
            PromptCertificateDeficiencyButton = 0x0080,

            /// <summary>Prompt popup - offer buy button</summary>
            PromptOfferBuyButton = 0x0100,

            /// <summary>HUD - quest book button</summary>
            QuestBookHudButton = 0x0200,

            /// <summary>Quest book popup - quest-book </summary>
            QuestBookItem = 0x0400,

            /// <summary>Prompt popup - destruct button</summary>
            PromptDestructButton = 0x0800,

            /// <summary>Shop popup - sub-category section</summary>
            ShopPopupSubCategory = 0x1000,

            /// <summary>HUD - news button</summary>
            NewsHudButton = 0x2000,

            /// <summary>Crafting popup - produce button</summary>
            CraftingPopupProduceButton = 0x4000,

            /// <summary>HUD - move tool button</summary>
            MoveToolHudButton = 0x8000
        }

        #endregion Definition

        #region Var

        /// <summary>Section which condition should be checked</summary>
        public UISection Section;

        /// <summary>Current active section bits</summary>
        private static int activeBitMask = 0;

        /// <summary>Tutorial-areas</summary>
        private static readonly EnhancedHashSet<uint> targetDefinitionIds = new EnhancedHashSet<uint>();

        /// <summary>Tutorial-categories</summary>
        private static readonly EnhancedHashSet<uint> categoryDefinitionIds = new EnhancedHashSet<uint>();

        #endregion Var

        #region Event/ Delegates

        /// <see cref="RefreshableBase.HandlePropertyChanged"/>
        protected override void HandlePropertyChanged(object sender, EventArgs e)
        {
            // Property changes reuse the per-frame check, so the state is updated at once rather
            // than on the next Update.
            this.Update();
        }

        /// <see cref="MonoBehaviour.Update"/>
        public void Update()
        {
            // HUD
            if (null != ((RefreshableBase)this).a() &&
                UISection.ShopHudButton != this.Section &&
                UISection.QuestBookHudButton != this.Section &&
                UISection.NewsHudButton != this.Section &&
                UISection.MoveToolHudButton != this.Section)
            {
                // The four HUD button sections skip this whole block, so their open or closed
                // state is never changed here; for every other section, a cleared flag closes the
                // element.
                if (IntegerHelper.IsSet(activeBitMask, (int)this.Section))
                {
                    // Every case opens and returns on a match, and a case that breaks without a
                    // match falls through to the close below. A missing parent or offer returns
                    // early and leaves the current state as it is.
                    switch (this.Section)
                    {
                        // parse category in parent
                        case UISection.ShopPopupCategory:
                        case UISection.ShopPopupSubCategory:
                            // Category and sub-category share this branch and match against the
                            // category set, not the target set.
                            DialogueShopCategoryContainerBase dialogueShopCategoryContainerBase = ((RefreshableBase)this).a() as DialogueShopCategoryContainerBase;
                            if (null == dialogueShopCategoryContainerBase ||
                                null == dialogueShopCategoryContainerBase.categoryDefinition)
                            {
                                return;
                            }

                            // Example: after A(7) has registered category id 7, a category
                            // container whose definition X is 7 opens.
                            if (categoryDefinitionIds.Contains(dialogueShopCategoryContainerBase.categoryDefinition.X))
                            {
                                this.B();
                                return;
                            }
                            break;

                        // parse offer in parent
                        case UISection.ShopPopupOffer:
                            DialogueShopOfferContainerBase dialogueShopOfferContainerBase = ((RefreshableBase)this).a() as DialogueShopOfferContainerBase;
                            if (null == dialogueShopOfferContainerBase ||
                                null == dialogueShopOfferContainerBase.Offer)
                            {
                                return;
                            }

                            // The offer's e().B() is checked for null here before its X is read.
                            if (null == dialogueShopOfferContainerBase.Offer.e().B())
                            {
                                return;
                            }

                            if (targetDefinitionIds.Contains(dialogueShopOfferContainerBase.Offer.e().B().X))
                            {
                                this.B();
                                return;
                            }
                            break;

                        // parse offer in parent
                        case UISection.ShopPopupBuyButton:
                            // The buy button matches the same offer id as the offer section, but
                            // reads it from the offer dialogue rather than the container.
                            DialogueShopOfferBase dialogueShopOfferBase = ((RefreshableBase)this).a() as DialogueShopOfferBase;
                            if (null == dialogueShopOfferBase ||
                                null == dialogueShopOfferBase.Offer)
                            {
                                return;
                            }

                            if (targetDefinitionIds.Contains(dialogueShopOfferBase.Offer.e().B().X))
                            {
                                this.B();
                                return;
                            }
                            break;

                        // prompt offer buy
                        case UISection.PromptOfferBuyButton:
                            // The purchase prompt is matched by the id of its offer's e().B()
                            // against the target set.
                            DialoguePromptPurchaseBase dialoguePromptPurchaseBase = ((RefreshableBase)this).a() as DialoguePromptPurchaseBase;
                            if (null == dialoguePromptPurchaseBase ||
                                null == dialoguePromptPurchaseBase.Offer)
                            {
                                return;
                            }

                            if (targetDefinitionIds.Contains(dialoguePromptPurchaseBase.Offer.e().B().X))
                            {
                                this.B();
                                return;
                            }
                            break;

                        // tile popup destruct
                        case UISection.PromptDestructButton:
                            // Destruct prompts match the F() id of the tile object they belong to.
                            DialoguePromptDestructingBase dialoguePromptDestructingBase = ((RefreshableBase)this).a() as DialoguePromptDestructingBase;
                            if (null == dialoguePromptDestructingBase ||
                                null == dialoguePromptDestructingBase.TileObjectOwner)
                            {
                                return;
                            }

                            if (targetDefinitionIds.Contains(dialoguePromptDestructingBase.TileObjectOwner.F().X))
                            {
                                this.B();
                                return;
                            }
                            break;

                        // building popup
                        case UISection.InfoPopupConstructionBoostButton:
                        // All three info-popup buttons share one test on the tile object's F() id,
                        // so enabling any of them highlights it for the same targets.
                        case UISection.InfoPopupProducingBoostButton:
                        case UISection.InfoPopupUpgradeButton:
                            DialogueTileObjectBase dialogueTileObjectBase = ((RefreshableBase)this).a() as DialogueTileObjectBase;
                            if (null == dialogueTileObjectBase ||
                                null == dialogueTileObjectBase.TileObjectItem)
                            {
                                return;
                            }

                            // accelerate production
                            if (targetDefinitionIds.Contains(dialogueTileObjectBase.TileObjectItem.F().X))
                            {
                                this.B();
                                return;
                            }
                            break;

                        // prompt certificate deficiency
                        case UISection.PromptCertificateDeficiencyButton:
                            // This section needs no id: an enabled flag alone opens it.
                            this.B();
                            return;

                        // parse quest-book item
                        case UISection.QuestBookItem:
                            DialogueQuestContainerBase dialogueQuestContainerBase = ((RefreshableBase)this).a() as DialogueQuestContainerBase;
                            if (null == dialogueQuestContainerBase ||
                                null == dialogueQuestContainerBase.Quest)
                            {
                                return;
                            }

                            // Quest entries match the id from the quest's c() against the target
                            // set.
                            if (targetDefinitionIds.Contains(dialogueQuestContainerBase.Quest.c().X))
                            {
                                this.B();
                                return;
                            }
                            break;

                        // crafting item
                        case UISection.CraftingPopupProduceButton:
                            DialogueOfferItemStatesContainerBase parentContent = ((RefreshableBase)this).a() as DialogueOfferItemStatesContainerBase;
                            if (null == parentContent ||
                                null == parentContent.Offer)
                            {
                                return;
                            }

                            // contains resource
                            if (targetDefinitionIds.Any(d => parentContent.Offer.e().c().Any(d1 => d1.X == d)))
                            {
                                // Opens when any target id equals the X of any element of the
                                // offer's e().c(), so a single matching entry is enough.
                                this.B();
                                return;
                            }
                            break;
                    }

                    // Reached after a case found no match, or for a section without a case.
                    this.b();
                }
                else
                {
                    this.b();
                }
            }
        }

        #endregion Event/ Delegates

        #region Function

        /// <summary>Sets the target definition</summary>
        /// <param name="definitionId">Sets the target definition ids</param>
        internal static void a(uint definitionId)
        {
            // A positive id is added to the target set, while zero empties the whole set instead
            // of being added. Example: a(12) followed by a(0) leaves the set empty.
            if (0 < definitionId)
            {
                targetDefinitionIds.Add(definitionId);
            }
            else
            {
                targetDefinitionIds.Clear();
            }
        }

        /// <summary>Sets the category definition</summary>
        /// <param name="definitionId">Sets the category definition ids</param>
        internal static void A(uint definitionId)
        {
            // The same rule applies to categories: a positive id is added and zero empties the
            // category set.
            if (0 < definitionId)
            {
                categoryDefinitionIds.Add(definitionId);
            }
            else
            {
                categoryDefinitionIds.Clear();
            }
        }

        /// <summary>Removes the target definition if exists</summary>
        /// <param name="definitionId">Removes the target definition ids</param>
        /// <returns>Indicates whether the removal was done</returns>
        internal static bool B(uint definitionId)
        {
            // Returns false when the id was not in the target set; the category set is not
            // touched.
            return targetDefinitionIds.Remove(definitionId);
        }

        /// <summary>Enable sections</summary>
        /// <param name="sections">Sections enables</param>
        internal static void A(params UISection[] sections)
        {
            // Each listed section has its flag set in the shared mask, and flags already on stay
            // on. Example: enabling ShopPopupOffer and ShopPopupBuyButton sets 0x0004 and 0x0008,
            // so instances for either section can open.
            foreach (UISection uiSection in sections)
            {
                // Several calls combine their bits.
                IntegerHelper.Set(ref activeBitMask, (int)uiSection);
            }
        }

        /// <summary>Disable sections</summary>
        /// <param name="sections">Sections disables</param>
        internal static void a(params UISection[] sections)
        {
            // Only the listed flags are cleared; other enabled sections keep their state.
            foreach (UISection uiSection in sections)
            {
                IntegerHelper.Unset(ref activeBitMask, (int)uiSection);
            }
        }

        /// <summary>Re-initialize tutorial container</summary>
        internal static void a()
        {
            // disable all sections
            activeBitMask = 0;
            // Passing zero routes to the uint overloads, which empty the category set and then the
            // target set rather than adding an id.
            A(0u);
            a(0u);
        }

        /// <summary>Shows or hides object just editor visibility</summary>
        /// <param name="show">Indicates whether to show or hide object</param>
        internal void A(bool show)
        {
            // Activates or deactivates the whole game object directly, without going through the
            // TriggerOpen or TriggerClose path that the checks use.
            this.gameObject.SetActive(show);
        }

        /// <summary>
        /// B opens and b closes; every check above either ends in one of them or leaves the state
        /// unchanged.
        /// </summary>
        private void B() { TriggerOpen(); }

        private void b() { TriggerClose(); }

        #endregion Function
    }
}
