/*
 * Decides, whenever its properties change, whether a shop offer should name the merchant house it
 * is waiting on. The offer comes from a parent offer container in the category popup, or from the
 * parent offer dialogue otherwise. A placeholder is filled with the merchant house's localization
 * tag when three things hold: the offer carries a market-license charge with a positive fee, the
 * player holds no market license, and no merchant house is found. The base handling runs after
 * that.
 */
namespace CastleLife.View
{
    using Common.Linq;
    using Life.Model;
    using Life.Model.Data;
    using Life.Unity.Model;
    using Life.Unity.Utility;
    using System;
    using UnityEngine;
    using static LifeViewMonoBehaviour;
    using static ApplicationViewMonoBehaviour;

    /// <summary>Checks whether an offer is enabled or not</summary>
    public abstract class ConditionShopLockedBase : ConditionPlaceholderBase
    {
        #region Constant

        /// <summary>Market house (market)</summary>
        private const uint MerchantHouseDefinitionId = 5620;

        /// <summary>Market license</summary>
        private const uint MarketLicenseDefinitionId = 5655;

        #endregion Constant

        #region Definition

        /// <summary>Defines the section which implements the condition</summary>
        public enum ConditionSection
        {
            /// <summary>Undefined</summary>
            Undefined,

            /// <summary>Category popup</summary>
            Category,

            /// <summary>Offer popup</summary>
            Offer
        }

        #endregion Definition

        #region Var

        /// <summary>Indicates where the condition is implemented</summary>
        public ConditionSection Section;

        #endregion Var

        #region Event/ Delegates

        /// <see cref="RefreshableBase.HandlePropertyChanged(object, EventArgs)"/>
        protected override void HandlePropertyChanged(object sender, EventArgs e)
        {
            UnityViewProxy unityViewProxy = this.ViewProxy;

            OfferItem offerItem = null;
            // Only Category reads the container; Offer and also Undefined take the offer-dialogue
            // branch.
            if (ConditionSection.Category == this.Section)
            {
                offerItem = this.gameObject.FindParentComponent<DialogueShopOfferContainerBase>(true).Offer;
            }
            else
            {
                offerItem = this.gameObject.FindParentComponent<DialogueShopOfferBase>(true).Offer;
            }

            if (null != offerItem)
            {
                // A charge counts only when its fee definition is the market license and
                // CalculateFee(1, 1f) yields more than zero, so a zero fee leaves the offer
                // untouched.
                ChargeDefinition chargeDefinition = offerItem.e().d().FirstOrDefault(d => MarketLicenseDefinitionId == d.FeeDefinition.X && 0L < d.CalculateFee(1, 1f));
                if (null != chargeDefinition)
                {
                    ResourceItem marketLicenseResourceItem = unityViewProxy.D().C().C(MarketLicenseDefinitionId);
                    // A missing resource item and an amount of zero or less are both treated as
                    // not owning the license.
                    if (null == marketLicenseResourceItem || 0L >= marketLicenseResourceItem.Amount)
                    {
                        uint checkId = MerchantHouseDefinitionId;
                        // The merchant house counts as present if any element's B() definition, or
                        // the F() definition of any of its T() entries, has that id.
                        bool hasMerchantHouse = unityViewProxy.D().c().Any(d => (checkId == d.B().X) || d.T().Any(d1 => (checkId == d1.F().X)));
                        if (!hasMerchantHouse)
                        {
                            TileObjectDefinition merchantDefinition = unityViewProxy.c().TileObjects.A(checkId);
                            this.ContentLoader.Placeholders.Set(
                                za.bhw.Zm(),
                                merchantDefinition.LocalizationTag.ToI18nPlaceholder());
                        }
                    }
                }
            }

            // Runs on every path, after the placeholder is set, so the base refresh sees the new
            // value.
            base.HandlePropertyChanged(sender, e);
        }

        #endregion Event/ Delegates
    }
}
