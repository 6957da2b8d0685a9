/*
 * Groups several conditions and waits until every registered one has reported through Callback.
 * Then it activates or deactivates the children of all of them together. Register adds the
 * condition to the list used for the decision and to the set of conditions still awaited. Each
 * Callback removes one condition from that set, and the decision runs only when the set becomes
 * empty.
 */
using System.Collections.Generic;
using Common.Collection;
using Common.Linq;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionLinkerBase : MonoBehaviour
    {
        public enum LinkType
        {
            Default,
            RequireAll,
            RequireAny
        }

        public LinkType CheckLinkType;

        private readonly List<ConditionBase> registeredConditions = new List<ConditionBase>();

        private readonly EnhancedHashSet<ConditionBase> awaitingCallback = new EnhancedHashSet<ConditionBase>();

        public void Register(ConditionBase condition)
        {
            registeredConditions.Add(condition);

            awaitingCallback.Add(condition);
        }

        public void Callback(ConditionBase condition)
        {
            awaitingCallback.Remove(condition);

            if (0 == awaitingCallback.Count)
            {
                bool conditionMeetsCriteria;

                // Any value other than RequireAll uses Any, and Default has already been changed
                // to RequireAll in Awake. Example: with results true and false, RequireAll
                // deactivates everything and RequireAny activates everything.
                if (LinkType.RequireAll == CheckLinkType)
                {
                    conditionMeetsCriteria = registeredConditions.All(c => true == c.Result);
                }

                else
                {
                    conditionMeetsCriteria = registeredConditions.Any(c => true == c.Result);
                }

                if (conditionMeetsCriteria)
                {
                    registeredConditions.ForEach(c => c.ActivateChildren());
                }

                else
                {
                    registeredConditions.ForEach(c => c.DeactivateChildren());
                }
            }
        }

        protected void Awake()
        {
            // Default is the zero value of the enum, so a field left unset behaves as RequireAll.
            if (default(LinkType) == CheckLinkType)
            {
                CheckLinkType = LinkType.RequireAll;
            }
        }
    }
}
