/*
 * Opens or closes the condition depending on whether a named placeholder is null or an empty
 * string. The placeholder is looked up in the Substitute's placeholders combined with the I18n
 * placeholders. It is checked only when a property-changed notification arrives, and an empty
 * PropertyName leaves the state unchanged.
 */
using System;
using Life.Model;
using Life.Unity.Utility;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionPlaceholderBase : ConditionBase
    {
        public enum ComparisonType
        {
            IsNotNull,
            IsNull,
            IsEmpty,
            IsNotEmpty
        }

        public string PropertyName;

        public ComparisonType Comparison;

        protected override void HandlePropertyChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(PropertyName))
            {
                I18nPlaceholders compositePlaceholders = new I18nPlaceholders(new I18nPlaceholders[]
                {
                    Substitute.Placeholders,
                    Substitute.ViewProxy.I18n.Placeholders
                });

                object value = compositePlaceholders[PropertyName];
                
                bool validate = Validate(value);
                
                if (false == validate)
                {
                    TriggerClose();
                }
                
                else
                {
                    TriggerOpen();
                }
            }
        }

        /// <summary>
        /// The empty checks use value as string, so a value that is not a string counts as empty.
        /// For example, a boxed 5 makes IsEmpty true and IsNotEmpty false, and null counts as
        /// empty. An unknown Comparison value returns false, which closes the condition.
        /// </summary>
        private bool Validate(object value)
        {
            switch (Comparison)
            {
                case ComparisonType.IsNull:
                    return null == value;
                case ComparisonType.IsNotNull:
                    return null != value;
                case ComparisonType.IsEmpty:
                    return string.IsNullOrEmpty(value as string);
                case ComparisonType.IsNotEmpty:
                    return !string.IsNullOrEmpty(value as string);
            }

            return false;
        }
    }
}
