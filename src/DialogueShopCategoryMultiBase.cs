/*
 * Handles a category button click: it finds the clicked button's entry in categorySelectButtons,
 * makes that key the active category, applies it through the base class and raises
 * OnCategoryChanged with null args.
 */
using System.Linq;
using System.Reflection;
using Life.Model;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
  /// <summary>
  /// ライフの持つ複数のショップカテゴリ毎のダイアログの基底クラス。
  /// </summary>
  public abstract partial class DialogueShopCategoryMultiBase : DialogueShopCategoryBase
  {
    [Obfuscation(Exclude = true)]
    public void OnSelectCategory()
    {
      // Clicks from buttons that are not in the map are ignored, and this check also keeps Single
      // below from throwing.
      if (this.categorySelectButtons.Any((x) => x.Value == UIButton.current.gameObject))
      {
        var selectCategory = this.categorySelectButtons.Single((x) => x.Value == UIButton.current.gameObject);
        this.SetActiveCategory(selectCategory.Key);
        base.ApplyCategory(this.activeCategoryDefinition);

        if (this.OnCategoryChanged != null)
        {
          this.OnCategoryChanged(this, null);
        }
      }
    }
  }
}
