/*
 * A shop dialogue bound to one category: Load adds the active category's localization tag to the
 * back button's placeholders, loads the base, applies that category and registers the buying
 * handler, and Clear unregisters the handler after the base clear.
 */
using System;

public partial class ApplicationViewMonoBehaviour
{
  /// <summary>
  /// ライフの持つ単数のショップカテゴリ毎のダイアログの基底クラス。
  /// </summary>
  public abstract class DialogueShopCategorySingleBase : DialogueShopCategoryBase
  {
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public override event EventHandler<EventArgs> OnCategoryChanged;

    public LifeViewMonoBehaviour.DialogueBase backButton;

    public override void Load(Life.Unity.Model.UnityViewProxy proxy)
    {
      // activeCategoryDefinition must already be set before Load, because it is read here and
      // again when the category is applied.
      this.backButton.GetI18nPlaceholders().Add(Resource.I18N_SHOP, this.activeCategoryDefinition.LocalizationTag);
      base.Load(proxy);
      this.ApplyCategory(this.activeCategoryDefinition);
      this.RegisterBuyingEventHandler();
    }

    public override void Clear()
    {
      base.Clear();
      this.UnregisterBuyingEventHandler();
    }
  }
}
