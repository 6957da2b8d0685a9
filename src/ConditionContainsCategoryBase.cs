/*
 * Opens or closes the condition by counting how many of DefinitionIds appear among the categories
 * of the nearest parent DialogueBase. A property change runs CheckAutoRefresh and then CheckLogic.
 * Update reruns CheckLogic every frame while a Substitute exists and RefreshFlag is set. Validate
 * finds the dialogue, filters the ids against its categories, and reads the count according to
 * Comparison.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Utility;

public partial class LifeViewMonoBehaviour
{
    public abstract class ConditionContainsCategoryBase : ConditionBase
    {
        public enum ComparisonType
        {
            ContainsNone,
            ContainsAll,
            ContainsAny
        }

        public int[] DefinitionIds;

        public ComparisonType Comparison;

        private void Update()
        {
            if (null != Substitute && RefreshFlag)
            {
                CheckLogic();
            }
        }

        protected override void HandlePropertyChanged(object sender, EventArgs e)
        {
            CheckAutoRefresh();
            CheckLogic();
        }

        protected void CheckLogic()
        {
            if (Validate())
            {
                TriggerOpen();
            }
            else
            {
                TriggerClose();
            }
        }

        private bool Validate()
        {
            DialogueBase dialogueView = this.gameObject.FindParentComponent<DialogueBase>(true);

            // With no dialogue parent, Validate returns false, so every comparison closes,
            // ContainsNone included.
            if (null == (UnityEngine.Object)dialogueView)
            {
                return false;
            }

            ICollection<CategoryDefinition> categoryDefinitions = dialogueView.Categories;
            // Duplicate ids in DefinitionIds are counted once per occurrence, on both sides of the
            // ContainsAll comparison.
            IEnumerable<int> containsCategories = DefinitionIds.Where(id => categoryDefinitions.Any(d => d.Id == id));

            // Example: ids {3, 5} against categories 3 and 7 match only {3}, so ContainsNone
            // fails, ContainsAny passes and ContainsAll fails (1 against 2). With an empty
            // DefinitionIds, ContainsNone and ContainsAll pass and ContainsAny fails.
            switch (Comparison)
            {
                case ComparisonType.ContainsNone:
                    return 0 == containsCategories.Count();
                case ComparisonType.ContainsAny:
                    return 0 < containsCategories.Count();
                case ComparisonType.ContainsAll:
                    // ContainsAll compares against the number of ids: it passes when every id in
                    // DefinitionIds was matched.
                    return DefinitionIds.Length == containsCategories.Count();
            }

            return false;
        }
    }
}
