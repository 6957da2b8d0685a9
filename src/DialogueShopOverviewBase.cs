/*
 * Base for a shop overview dialogue that lists the shop's categories as grid items. Callers set
 * the shop definition and the categories through the setters before Load. Load sets the title
 * placeholder, finds the category grid, caches item prefabs by tag once, and builds a grid item
 * for each category that the filter component maps to a tag. Thumbnails load asynchronously and
 * SetTextures applies them to the matching items. Category container events are passed on through
 * TriggerEvent, and Clear destroys the items and cancels a pending thumbnail load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CastleLife.View;
using Common.Resource;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
  /// <summary>
  /// 店の予定セレクトダイアログの基底クラス。
  /// </summary>
  public abstract partial class DialogueShopOverviewBase : LifeViewMonoBehaviour.DialogueBase, IUnityShopOverviewProcessor
  {
    /// <summary>
    /// Needed before Load: its tag sets the title, and the filter also uses it.
    /// </summary>
    protected InherenceDefinition shopDefinition;
    /// <summary>
    /// Enumerated in ShowGridItem and passed to the filter, so it must be set before Load.
    /// </summary>
    protected IEnumerable<CategoryDefinition> categoryDefinitions;

    private UIRepositionGrid categoryGrid;
    private IResourceLoaderJob thumbnailsResourceLoaderJob;
    /// <summary>
    /// Maps each category to its grid item; SetTextures uses it to find where a thumbnail goes, and
    /// Clear uses it to destroy the items.
    /// </summary>
    private readonly Dictionary<CategoryDefinition, GameObject> categoryGridItemByCategory = new Dictionary<CategoryDefinition, GameObject>();
    /// <summary>
    /// Filled only on the first Load while it is empty; later loads reuse it.
    /// </summary>
    private Dictionary<string, GameObject> gridItemPrefabByTag = new Dictionary<string, GameObject>();

    public override void Load(Life.Unity.Model.UnityViewProxy proxy)
    {
      base.Load(proxy);
      this.GetI18nPlaceholders().Set(Resource.I18N_BOARD_NEWS_MIX, this.shopDefinition.LocalizationTag.ToI18nPlaceholder());
      // Single throws unless exactly one grid under this object has the category grid name.
      this.categoryGrid = UnityGameObjectHelper.FindComponentsRecursively<UIRepositionGrid>(this.gameObject, true).Single((grid) => grid.name == Resource.UI_NAME_CATEGORY_GRID);
      this.SetGridItemPrefabByTagIfUnset();
      this.ShowGridItem();
    }

    public override void Clear()
    {
      // Each item's container, if it has one, is cleaned up before its object is destroyed, and
      // the map is cleared so setting up again starts from an empty grid.
      foreach (var gridItem in this.categoryGridItemByCategory)
      {
        DialogueShopCategoryContainerBase dialogueShopCategoryContainerBase = UnityGameObjectHelper.FindComponent<DialogueShopCategoryContainerBase>(gridItem.Value, true);
        if (null != dialogueShopCategoryContainerBase)
        {
          dialogueShopCategoryContainerBase.Clear();
        }
        UnityEngine.Object.Destroy(gridItem.Value);
      }

      this.categoryGridItemByCategory.Clear();

      // A non-null job means thumbnails are still loading; SetTextures sets it to null when it
      // finishes.
      if (this.thumbnailsResourceLoaderJob != null)
      {
        this.thumbnailsResourceLoaderJob.Cancel(true);
        this.thumbnailsResourceLoaderJob = null;
      }

      base.Clear();
    }

    public virtual void SetShopDefinition(InherenceDefinition shopDefinition)
    {
      this.shopDefinition = shopDefinition;
    }

    public virtual void SetCategories(IEnumerable<CategoryDefinition> categoryDefinitions)
    {
      this.categoryDefinitions = categoryDefinitions;
    }

    private void SetGridItemPrefabByTagIfUnset()
    {
      if (gridItemPrefabByTag.Count == 0)
      {
        var prefab = UnityComponentHelper.FindComponent<UIPrefab>(categoryGrid, true);
        var tags = prefab.Tags;
        var prefabs = prefab.Prefabs;
        UnityUIHelper.HidePrefabs(prefabs);

        // Tags and prefabs are paired by index and extra entries in the longer array are dropped,
        // so 3 tags and 2 prefabs give 2 entries; a repeated tag makes Add throw.
        for (int i = 0; i < Mathf.Min(tags.Length, prefabs.Length); i++)
        {
          gridItemPrefabByTag.Add(tags[i], prefabs[i]);
        }
      }
    }

    private void ShowGridItem()
    {
      //カテゴリグリッド処理
      var prefabs = UnityComponentHelper.FindComponent<UIPrefab>(categoryGrid, true).Prefabs;
      UnityUIHelper.HidePrefabs(prefabs);

      // Keys are THUMBNAIL_ID plus the category icon and values are the categories; the loader
      // passes this map back to SetTextures.
      var urlByThumbnailIdDictionary = new Dictionary<string, CategoryDefinition>();
      var categoryTagByCategoryDefinition = this.CollectThumbnailTags();

      int count = 0;

      foreach (var category in categoryDefinitions)
      {
        string tag;

        // Categories the filter gives no tag are skipped; a tag with no cached prefab makes the
        // indexer throw.
        if (categoryTagByCategoryDefinition.TryGetValue(category, out tag))
        {
          GameObject child = UnityUIHelper.CreateChild(this.categoryGrid.gameObject, this.gridItemPrefabByTag[tag], false);
          // Items are numbered from 1 in creation order, and skipped categories are not counted.
          child.name = string.Format(Resource.UI_NAME_GRID_ITEM_FORMAT, ++count);

          DialogueShopCategoryContainerBase dialogueShopCategoryContainerBase = UnityGameObjectHelper.FindComponent<DialogueShopCategoryContainerBase>(child.gameObject, true);
          if (null != dialogueShopCategoryContainerBase)
          {
            dialogueShopCategoryContainerBase.InitWithListView(category);
            dialogueShopCategoryContainerBase.SetEventHandler(category, this.HandleCategoryContainerEvent);
            dialogueShopCategoryContainerBase.Init(this.ViewProxy);
          }

          // A repeated category, or two categories with the same icon, make these Add calls throw.
          this.categoryGridItemByCategory.Add(category, child);
          urlByThumbnailIdDictionary.Add(Resource.THUMBNAIL_ID + category.Icon, category);

          child.gameObject.SetActive(true);
        }
      }

      // The grid is repositioned once, after all items exist, and only then does the thumbnail
      // load start.
      this.categoryGrid.Reposition();
      this.ShowButton();

      this.thumbnailsResourceLoaderJob = this.ViewProxy
                                             .ResourceManager
                                             .Unity3dAssetBundleFileLoad<Texture2D>(Common.Linq.Enumerable.ToArray(urlByThumbnailIdDictionary.Keys), this.SetTextures, new object[] { urlByThumbnailIdDictionary }, true);
    }

    private Dictionary<CategoryDefinition, string> CollectThumbnailTags()
    {
      // The first DialogueShopCategoryFilterDefaultBase under this dialogue decides which
      // categories get a grid item and which prefab tag each one uses.
      DialogueShopCategoryFilterDefaultBase template = UnityComponentHelper.FindComponent<DialogueShopCategoryFilterDefaultBase>(this, true);
      return template.GetSubCategories(categoryDefinitions, shopDefinition, this.ViewProxy.ModelProxy);
    }

    private void SetTextures(Dictionary<string, Texture2D> textureByThumbnailId, object[] parameters)
    {
      var urlByThumbnailIdDictionary = parameters[0] as Dictionary<string, CategoryDefinition>;

      foreach (var pair in textureByThumbnailId)
      {
        // The indexer throws if the loader returns an id that is not in the map; categories whose
        // item is no longer in the map are skipped.
        var category = urlByThumbnailIdDictionary[pair.Key];

        if (this.categoryGridItemByCategory.ContainsKey(category))
        {
          Transform categoryItemTransform = this.categoryGridItemByCategory[category].transform;

          var textures = UnityComponentHelper.FindComponentsRecursively<UITexture>(categoryItemTransform, true)
                                             .Where(x => x.name == Resource.UI_NAME_THUMBNAIL);

          foreach (var texture in textures)
          {
            texture.mainTexture = pair.Value;
            UnityUIHelper.MakePixelPerfect(texture.transform);
          }
        }
      }

      // Marks the load as finished so Clear has nothing to cancel, then refreshes panels so the
      // new textures are shown.
      this.thumbnailsResourceLoaderJob = null;
      this.RefreshParentPanels();
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    private void HandleCategoryContainerEvent(object sender, Life.Unity.Model.ViewEventArguments args)
    {
      // The sender is dropped and the container's args are passed on unchanged.
      this.TriggerEvent(args);
    }
  }
}
