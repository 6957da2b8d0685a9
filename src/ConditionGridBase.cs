/*
 * Opens or closes the condition depending on whether the number of direct children of Grid lies
 * between ChildCountMin and ChildCountMax. The check runs only when a property-changed
 * notification arrives.
 */
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionGridBase : ConditionBase
    {
        public UIRepositionGrid Grid;

        public int ChildCountMin = -1;

        public int ChildCountMax = -1;

        protected override void HandlePropertyChanged(object sender, System.EventArgs e)
        {
            // If Grid is not assigned, neither trigger fires and the condition keeps its previous
            // state.
            if (null != (Object)Grid)
            {
                // A bound of -1 or lower counts as unset. Set bounds are inclusive: with Min 2 and
                // Max 4, counts 2 through 4 open and 5 closes. With neither bound set, the
                // condition always closes.
                bool hasMin = -1 < ChildCountMin;
                bool hasMax = -1 < ChildCountMax;

                if (hasMin && hasMax)
                {
                    if (Grid.transform.childCount >= ChildCountMin && Grid.transform.childCount <= ChildCountMax)
                    {
                        TriggerOpen();
                    }

                    else
                    {
                        TriggerClose();
                    }
                }

                else if (hasMin)
                {
                    if (Grid.transform.childCount >= ChildCountMin)
                    {
                        TriggerOpen();
                    }

                    else
                    {
                        TriggerClose();
                    }
                }

                else if (hasMax)
                {
                    if (Grid.transform.childCount <= ChildCountMax)
                    {
                        TriggerOpen();
                    }

                    else
                    {
                        TriggerClose();
                    }
                }

                else
                {
                    TriggerClose();
                }
            }
        }
    }
}
