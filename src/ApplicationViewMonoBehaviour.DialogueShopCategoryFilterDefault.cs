using System;
using System.Collections.Generic;
using Common.Linq;
using Life.Model;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// Abstraction of the shop filter component, adapted to ApplicationViewMonoBehaviour
    /// </summary>
    public abstract class DialogueShopCategoryFilterDefaultBase : MonoBehaviour
    {
        #region Designer properties

        /// <summary>
        /// This is the state description array.
        /// </summary>
        public State[] States;

        /// <summary>
        /// This is the description of the state description array.
        /// </summary>
        public string[] Tags;

        /// <summary>
        /// This is the array of <see cref="CategoryDefinition.asset"/>.
        /// </summary>
        public string[] SupportedCategoryAssetNames;

        /// <summary>
        /// Possible states of a category item.
        /// </summary>
        [Serializable]
        public enum State
        {
            /// <summary>
            /// The player can gain the category items of this category.
            /// </summary>
            OK,

            /// <summary>
            /// The player cannot gain the category items of this category because of requirements.
            /// </summary>
            NoRequirements,

            /// <summary>
            /// The player cannot gain the category items of this category because no item offers reference the categories.
            /// </summary>
            NoOffers,
        }

        #endregion

        #region Private properties

        /// <summary>
        /// This is used as a conversion for <see cref="States"/> and <see cref="Tags"/>.
        /// </summary>
        Dictionary<State, string> tagByState;

        #endregion

        #region Methods
        /// <summary>
        /// Gets the subCategories, which are needed in the listview
        /// </summary>
        public virtual Dictionary<CategoryDefinition, string> GetSubCategories(IEnumerable<CategoryDefinition> allCategories, InherenceDefinition machine, ItemManager shopGroupManager)
        {
            // Overriding classes can call the protected getSubCategories to keep the default
            // filtering.
            return this.getSubCategories(allCategories, machine, shopGroupManager);
        }

        /// <summary>
        /// Gets the subCategories, which are needed in the listview
        /// </summary>
        protected Dictionary<CategoryDefinition, string> getSubCategories(IEnumerable<CategoryDefinition> allCategories, InherenceDefinition machine, ItemManager shopGroupManager)
        {
            // The state to tag lookup is built once and cached, so later changes to States or Tags
            // are not picked up.
            if (null == this.tagByState)
            {
                this.tagByState = new Dictionary<State, string>();
                // Only pairs up to the shorter array are used; for example, 3 States with 2 Tags
                // map only the first two states.
                for (int i = 0; i < Mathf.Min(States.Length, Tags.Length); ++i)
                {
                    // A State listed twice throws here, because the dictionary does not accept
                    // duplicate keys.
                    this.tagByState.Add(States[i], Tags[i]);
                }
            }

            var subCategories = new Dictionary<CategoryDefinition, string>();
            try
            {
                foreach (var category in allCategories)
                {
                    // Only categories whose asset name is in SupportedCategoryAssetNames are
                    // considered.
                    if (!this.SupportedCategoryAssetNames.Contains(category.asset))
                    {
                        continue;
                    }

                    State state;
                    // Requirements are checked before offers, so a category that fails both is
                    // tagged NoRequirements.
                    if (!category.A(shopGroupManager))
                    {
                        state = State.NoRequirements;
                    }
                    else if (!category.HasOffers(machine, shopGroupManager))
                    {
                        state = State.NoOffers;
                    }
                    else
                    {
                        state = State.OK;
                    }

                    // States without a tag leave their category out of the result.
                    if (this.tagByState.ContainsKey(state))
                    {
                        subCategories.Add(category, this.tagByState[state]);
                    }
                }
            }
            catch (Exception)
            {
                // The checks below only log which input was null to help diagnose the failure; the
                // original exception is then rethrown.
                if (null == allCategories)
                {
                    Log.Error("DialogueShopCategoryFilterDefault", "Parameter null: allCategories");
                }

                if (null == shopGroupManager)
                {
                    Log.Error("DialogueShopCategoryFilterDefault", "Parameter null: shopGroupManager");
                }

                if (null == States)
                {
                    Log.Error("DialogueShopCategoryFilterDefault", "this.States is null");
                }

                if (null == Tags)
                {
                    Log.Error("DialogueShopCategoryFilterDefault", "this.Tags is null");
                }

                if (null == machine)
                {
                    Log.Error("DialogueShopCategoryFilterDefault", "Parameter null: machine");
                }

                // Indexes in the log start at 1.
                int index = 1;
                // When allCategories itself is null this loop throws a new exception, and that
                // exception replaces the one being rethrown.
                foreach (var category in allCategories)
                {
                    if (null == category)
                    {
                        Log.Error("DialogueShopCategoryFilterDefault", "CategoryDefinition is null in allCategories at index " + index + ": " + string.Join(", ", allCategories));
                    }

                    ++index;
                }

                throw;
            }

            return subCategories;
        }

        #endregion
    }
}
