/*
 * Ties the condition to a toggle group: Awake subscribes to its state changes once, and Update
 * reruns Check every frame while a Substitute exists and RefreshFlag is set.
 */
using System;

public partial class LifeViewMonoBehaviour
{
    public abstract partial class ConditionToggleValueBase : ConditionBase
    {
        public WidgetToggleGroupBase ToggleGroup;

        public ComparisonType Comparison;
        public int CompareValue;

        protected override void Awake()
        {
            // When isInitialized is already true, Awake neither subscribes again nor calls
            // base.Awake.
            if (isInitialized)
                return;
            ToggleGroup.StateChangeEvent += HandleStateChangeEvent;

            base.Awake();
        }

        private void Update()
        {
            if (null != Substitute && RefreshFlag)
            {
                Check();
            }
        }
    }
}
