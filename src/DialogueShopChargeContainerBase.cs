/*
 * Base for a charge product entry: Load shows buttons and refreshes parent panels after the base
 * load, and ShowIcon puts a charge invoice's root icon on the sprite widgets and fills the price
 * and icon placeholders from that invoice.
 */
using Life.Model;
using Life.Unity.Utility;
using UnityEngine;


public partial class ApplicationViewMonoBehaviour
{
  /// <summary>
  /// チャージ商品表示用のベース。
  /// </summary>
  public abstract class DialogueShopChargeContainerBase : LifeViewMonoBehaviour.DialogueBase
  {
    public override void Load(Life.Unity.Model.UnityViewProxy proxy)
    {
      base.Load(proxy);
      this.ShowButton();
      this.RefreshParentPanels();
    }

    internal void ShowIcon(ChargeDefinition.ChargeInvoice invoice)
    {
      UnityBehaviourHelper<LifeViewMonoBehaviour.WidgetSpriteBase>.Call(this.transform, (f) => f.SetSprite(invoice.GetRootDefinition().Icon));
      // The shown price is the invoice's total fee amount.
      this.GetI18nPlaceholders().Set(Resource.I18N_PRICE, invoice.TotalFeeAmount);
      this.GetI18nPlaceholders().Set(Resource.I18N_ICON, UnityUIHelper.GetIconString(invoice.GetRootDefinition().Icon));
    }
  }
}
