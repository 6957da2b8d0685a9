/*
 * Opens or closes the condition by comparing an integer placeholder with either the fixed
 * CompareValue or a second placeholder. CheckLogic merges the Substitute's placeholders with the
 * I18n placeholders and looks up both values there. It then runs the typed Validate and triggers
 * open or close from the result. Evaluation happens on property changes, after CheckAutoRefresh,
 * and every frame in Update while a Substitute exists and RefreshFlag is set.
 */
using System;
using Life.Model;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionIntegerComparerBase : ConditionBase
    {
        public enum ComparisonType
        {
            Equal,
            Unequal,
            Greater,
            Lesser,
            GreaterEqual,
            LesserEqual
        }

        public string PropertyName;

        public ComparisonType Comparison;

        public int CompareValue;

        public string ComparePropertyName;

        private void Update()
        {
            if (null != Substitute && RefreshFlag)
            {
                CheckLogic();
            }
        }

        protected override void HandlePropertyChanged(object sender, System.EventArgs e)
        {
            CheckAutoRefresh();
            CheckLogic();
        }

        protected void CheckLogic()
        {
            // With an empty PropertyName nothing is triggered, and the previous state stays.
            if (!string.IsNullOrEmpty(PropertyName))
            {
                I18nPlaceholders compositePlaceholders = new I18nPlaceholders(new I18nPlaceholders[]
                {
                    Substitute.Placeholders,
                    Substitute.ViewProxy.I18n.Placeholders
                });

                object compareValueObject;

                // A non-empty ComparePropertyName takes precedence over CompareValue.
                if (false == string.IsNullOrEmpty(ComparePropertyName))
                {
                    compareValueObject = compositePlaceholders[ComparePropertyName];
                }

                else
                {
                    compareValueObject = CompareValue;
                }

                object value = compositePlaceholders[PropertyName];
                
                // A missing property value closes the condition. The value is passed on as its
                // string form and then converted to a number.
                if (null != value && Validate(value.ToString(), compareValueObject))
                {
                    TriggerOpen();
                }
                
                else
                {
                    TriggerClose();
                }
            }
        }

        private bool Validate(object propertyValueObject, object compareValueObject)
        {
            // Both sides go through Convert.ToInt64, which gives 0 for null and parses strings. A
            // value that cannot be converted, such as "12.5", throws and is treated as false,
            // which closes the condition. Example: "12" Greater than CompareValue 10 becomes 12
            // compared with 10, which opens.
            try
            {
                return Validate(Convert.ToInt64(propertyValueObject), Convert.ToInt64(compareValueObject));
            }
            
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Both arguments arrive as boxed longs, and the sign of CompareTo maps onto each operator.
        /// An unknown Comparison value yields false.
        /// </summary>
        private bool Validate(IComparable value, IComparable compare)
        {
            switch (Comparison)
            {
                case ComparisonType.Equal:
                    return value.CompareTo(compare) == 0;
                case ComparisonType.Unequal:
                    return value.CompareTo(compare) != 0;
                case ComparisonType.Greater:
                    return value.CompareTo(compare) > 0;
                case ComparisonType.GreaterEqual:
                    return value.CompareTo(compare) >= 0;
                case ComparisonType.Lesser:
                    return value.CompareTo(compare) < 0;
                case ComparisonType.LesserEqual:
                    return value.CompareTo(compare) <= 0;
                default:
                    return false;
            }
        }
    }
}
