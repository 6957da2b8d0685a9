/*
 * Opens or closes the condition from a boolean setting read through SettingManager, after
 * base.CheckLogic has run. IsDefault opens when the stored value is true, and IsNotDefault opens
 * when it is false.
 */
using System;
using Life.Model;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionSettingBase : ConditionBase
    {
        public enum ComparisonType
        {
            IsNotDefault,

            IsDefault
        }

        public Setting Setting;

        public ComparisonType Comparison;

        protected override void HandlePropertyChanged(object sender, EventArgs e)
        {
            CheckLogic();
        }

        public override void CheckLogic()
        {
            base.CheckLogic();

            bool validation = false;

            switch (Comparison)
            {
                case ComparisonType.IsNotDefault:
                    // The unboxing cast throws if the stored value is not a boxed bool, including
                    // when it is null.
                    validation = !(bool)Substitute.ViewProxy.SettingManager.Get(Setting);
                    break;
                case ComparisonType.IsDefault:
                    validation = (bool)Substitute.ViewProxy.SettingManager.Get(Setting);
                    break;
            }

            if (false == validation)
            {
                TriggerClose();
            }

            else
            {
                TriggerOpen();
            }
        }
    }
}
