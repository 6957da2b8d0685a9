/*
 * Opens the condition when the listed definitions are all fulfilled, or when none of them are,
 * measured against the model proxy. CheckLogic calls base.CheckLogic first. It then instantiates
 * the definition for each id and stops at the first one that settles the result. Evaluation
 * happens on property changes, after CheckAutoRefresh, and every frame in Update while a
 * Substitute exists and RefreshFlag is set.
 */
using System;
using Life.Model;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionRequirementsBase : ConditionBase
    {
        public enum ComparisonType
        {
            FulfillsAll,
            FulfillsNone
        }

        public int[] DefinitionIds;

        public ComparisonType Comparison;

        protected override void HandlePropertyChanged(object sender, EventArgs e)
        {
            CheckAutoRefresh();
            CheckLogic();
        }

        public override void CheckLogic()
        {
            base.CheckLogic();

            // validated starts as true, so an empty DefinitionIds opens the condition under both
            // comparisons.
            bool validated = true;

            switch(Comparison)
            {
                // FulfillsAll looks ids up in the Root definitions and FulfillsNone looks them up
                // in the Requirements definitions, so what an id refers to depends on Comparison.
                case ComparisonType.FulfillsAll:
                    foreach (int id in DefinitionIds)
                    {
                        // The id is cast to uint without a range check, so a negative value wraps;
                        // -1 becomes 4294967295.
                        RootDefinition rootDefinition = Substitute.ViewProxy.Definitions.Root.Instantiate((uint)id);

                        if (!rootDefinition.Fulfilled(Substitute.ViewProxy.ModelProxy))
                        {
                            validated = false;
                            break;
                        }
                    }
                    break;

                case ComparisonType.FulfillsNone:
                    foreach (int id in DefinitionIds)
                    {
                        RequirementDefinition reqDef = Substitute.ViewProxy.Definitions.Requirements.Instantiate((uint)id);

                        if (reqDef.Fulfilled(Substitute.ViewProxy.ModelProxy))
                        {
                            validated = false;
                            break;
                        }
                    }
                    break;
            }

            if (false == validated)
            {
                TriggerClose();
            }

            else
            {
                TriggerOpen();
            }
        }

        private void Update()
        {
            if (null != Substitute && RefreshFlag)
            {
                CheckLogic();
            }
        }
    }
}
