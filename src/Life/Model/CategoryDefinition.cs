/*
 * Category definition that turns its serialized child ids into category objects and gathers the
 * offers tied to it and an owner definition. Child ids arrive through SubCategoriesReferences and
 * become a read-only set on the first read of SubCategories. IsRoot, ParentCategories and the
 * offer queries all read those sets, so parent links are found by scanning every category in the
 * group.
 */
using Common.Collection;
using Common.Linq;
using ProtoBuf;
using System.Collections.Generic;
using System.Diagnostics;

namespace Life.Model
{
  [ProtoContract]
  public sealed class CategoryDefinition : RootDefinition
  {
    /// <summary>
    /// Read-only set built once from subCategories; it stays null until SubCategories is first
    /// read.
    /// </summary>
    private ICollection<CategoryDefinition> internalSubCategoriesList;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private uint[] subCategories;

    internal CategoryDefinition()
    {
    }

    /// <summary>
    /// True when at least one category in the group lists this one among its SubCategories.
    /// </summary>
    public bool IsRoot()
    {
      return Group.Categories.GetAll().Any(IsParent);
    }

    public string asset { get { return Asset; } }

    public bool HasSubCategories()
    {
      return 0 < SubCategories.Count;
    }

    public IEnumerable<CategoryDefinition> ParentCategories()
    {
      return Group.Categories.GetAll().Where(IsSelected);
    }

    public bool HasOffers(RootDefinition owner, ItemManager itemManager)
    {
      var query = from x in GetAllOffersRelatedToOwner(owner) where x.Value.Any(q => q.A(itemManager)) select x;

      return query.Any();
    }

    /// <summary>
    /// Covers this category and its direct children only, not deeper levels.
    /// </summary>
    public IDictionary<CategoryDefinition, IEnumerable<OfferDefinition>> GetAllOffersRelatedToOwner(RootDefinition owner)
    {
      var result = new Dictionary<CategoryDefinition, IEnumerable<OfferDefinition>>();
      result.Add(this, GetAllOffers(owner));
      
      foreach (var item in SubCategories)
      {
        result.Add(item, item.GetAllOffers(owner));
      }

      return result;
    }

    private IEnumerable<OfferDefinition> GetAllOffers(RootDefinition owner)
    {
      // Offers whose c() contains owner and whose e() contains this category; the query is lazy
      // and runs again on each enumeration.
      var offerList = (from y in Group.Offers.GetAll() where y.c().Contains(owner) && y.e().Contains(this) select y);
      return offerList;
    }

    public override System.Type A()
    {
      return null;
    }

    public CategoryDefinitionGroup CategoryDefinitionGroup
    {
      get { return Group == null ? null : Group.Categories; }
    }

    internal override void A(DefinitionManager reference)
    {
      if (reference != null)
      {
        base.a(reference);
        CategoryDefinitionGroup.Add(this);
        reference.Roots.Add(this);
      }
    }

    public ICollection<CategoryDefinition> SubCategories
    {
      get
      {
        // Double-checked lock on SyncRoot, so the set is built only once. Ids that Get resolves to
        // null are dropped: ids {3, 7} with 7 unknown give a one-element set. Once the set is
        // built, later changes to SubCategoriesReferences do not show up in it.
        if (null == internalSubCategoriesList)
        {
          lock (SyncRoot)
          {
            if (null == internalSubCategoriesList)
            {
              var size = subCategories == null ? 0 : subCategories.Length;
              var list = new EnhancedHashSet<CategoryDefinition>(size);

              for (var i = 0; i < size; i++)
              {
                var category = Group.Categories.Get(subCategories[i]);

                if (null != category)
                {
                  list.Add(category);
                }
              }

              internalSubCategoriesList = new ReadOnlyEnhancedHashSet<CategoryDefinition>(list);
            }
          }
        }

        return internalSubCategoriesList;
      }
    }

    /// <summary>
    /// Serialized as member 144; the getter is private, so code outside this class reads the raw
    /// ids only through SubCategories.
    /// </summary>
    [Common.Serialization.Property(PropertyName = "P144")]
    [ProtoMember(144)]
    internal uint[] SubCategoriesReferences
    {
      private get { return subCategories; }
      set { subCategories = value; }
    }

    private bool IsParent(CategoryDefinition subCategory)
    {
      return subCategory.SubCategories.Contains(this);
    }

    private bool IsSelected(CategoryDefinition item)
    {
      return item.SubCategories.Contains(this);
    }
  }
}
