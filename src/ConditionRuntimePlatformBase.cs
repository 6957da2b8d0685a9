/*
 * Opens or closes the condition depending on whether Application.platform appears in Platforms.
 * Any opens on a match and None opens when there is no match. Evaluation happens on property
 * changes and every frame in Update while a Substitute exists and RefreshFlag is set.
 */
using System;
using Common.Linq;
using UnityEngine;
using Platform = UnityEngine.RuntimePlatform;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionRuntimePlatformBase : ConditionBase
    {
        public enum ComparisonType
        {
            Any,
            None,
        }

        public ComparisonType Comparison;

        public Platform[] Platforms;

        private void Update()
        {
            if (null != Substitute && RefreshFlag)
            {
                CheckLogic();
            }
        }

        protected override void HandlePropertyChanged(object sender, EventArgs e)
        {
            CheckLogic();
        }

        protected void CheckLogic()
        {
            // With an empty Platforms array, Any closes and None opens. An unknown Comparison
            // value triggers nothing.
            switch (Comparison)
            {
                case ComparisonType.Any:
                    if (Platforms.Any(p => p == Application.platform))
                    {
                        TriggerOpen();
                    }

                    else
                    {
                        TriggerClose();
                    }

                    break;
                case ComparisonType.None:
                    if (Platforms.Any(p => p == Application.platform))
                    {
                        TriggerClose();
                    }

                    else
                    {
                        TriggerOpen();
                    }

                    break;
            }
        }
    }
}
