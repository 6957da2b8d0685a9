/*
 * Base for a shop entry that shows one offer, optionally paired with a payment product.
 * SetComponents stores the offer and product and fills placeholders for the item name, minimum lot
 * count and price. Load applies whichever pair is stored again, then shows buttons and refreshes
 * parent panels. Clear puts the highlight state back to Normal before the base clear, and
 * ShowHighlightStatus switches the highlight icons on or off.
 */
using System.Linq;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;


public partial class ApplicationViewMonoBehaviour
{
  /// <summary>
  /// ショップ表示用のベース。
  /// </summary>
  public abstract class DialogueShopOfferContainerBase : LifeViewMonoBehaviour.DialogueBase
  {
    /// <summary>
    /// Highlight turns on the highlight icons in ShowHighlightStatus, and Normal turns them off.
    /// </summary>
    public enum State
    {
      Normal,
      Highlight,
    }

    /// <summary>
    /// Set only through SetComponents; Load rebuilds the placeholders from the stored values on
    /// each load.
    /// </summary>
    public OfferItem Offer { get; private set; }

    public PaymentProduct PaymentProduct { get; private set; }


    public override void Load(Life.Unity.Model.UnityViewProxy proxy)
    {
      base.Load(proxy);

      // With both values set, the payment product's price is used; with only the offer, the price
      // comes from its first enabled invoice; with no offer, no placeholders are written here.
      if (null != this.Offer && null != this.PaymentProduct)
      {
        this.SetComponents(
          this.Offer,
          this.PaymentProduct);
      }
      else if (null != this.Offer)
      {
        this.SetComponents(this.Offer);
      }

      this.ShowButton();
      this.RefreshParentPanels();
    }

    public override void Clear()
    {
      this.ShowHighlightStatus(State.Normal);
      base.Clear();
    }

    internal void SetComponents(OfferItem offer, PaymentProduct paymentProduct)
    {
      this.Offer = offer;
      this.PaymentProduct = paymentProduct;

      //チケットitem名文字列
      this.GetI18nPlaceholders().Set(Resource.I18N_BOARD_NEWS_MIX, UnityUIHelper.GetOfferLocalizationTag(offer.GetDefinition()).ToI18nPlaceholder());

      //下限枚数
      this.GetI18nPlaceholders().Set(Resource.I18N_CONTACT_UNBAN_NAME, offer.GetDefinition().LotCountToBuy);

      // Without a product, the price placeholder is a computed object built on the alert callback,
      // so a dash string shows instead of a number.
      if (paymentProduct == null)
      {
        ////アイテム購入価格表示
        this.GetI18nPlaceholders().Set(Resource.I18N_PRICE, new I18nPlaceholderObject(this.alert, null));
      }
      else
      {
        ////チケット購入価格表示
        this.GetI18nPlaceholders().Set(Resource.I18N_PRICE, paymentProduct.LocalePrice);
      }
    }

    internal void SetComponents(OfferItem offer)
    {
      var itemName = UnityUIHelper.GetOfferLocalizationTag(offer.GetDefinition()).ToI18nPlaceholder();
      long price = 0;

      this.Offer = offer;
      this.PaymentProduct = null;
      ChargeDefinition.ChargeInvoice chargeInvoice = null;
      // Only the first enabled invoice counts; if there is none, the price stays 0 and no sprite
      // is set.
      chargeInvoice = this.Offer.Invoices.Where((item) => item.IsEnabled()).FirstOrDefault();
      if (chargeInvoice != null)
      {
        price = chargeInvoice.TotalFeeAmount;
        UnityBehaviourHelper<LifeViewMonoBehaviour.WidgetSpriteBase>.Call(this.transform, (f) => f.SetSprite(chargeInvoice.GetRootDefinition().Icon));
      }

      this.GetI18nPlaceholders().Set(Resource.I18N_BOARD_NEWS_MIX, itemName);
      this.GetI18nPlaceholders().Set(Resource.I18N_PRICE, price);
      this.GetI18nPlaceholders().Set(Resource.I18N_CONTACT_UNBAN_NAME, this.Offer.GetDefinition().LotCountToBuy);

      // Also merges in the placeholders of the offer's definition and of its root definition.
      this.i18nPlaceholders.Add(this.GetI18nPlaceholders(this.Offer.GetDefinition().GetRootDefinition()));
      this.i18nPlaceholders.Add(this.GetI18nPlaceholders(this.Offer.GetDefinition()));
    }

    internal void SetComponents(object parameter, System.Action<object, Life.Unity.Model.ViewEventArguments> action)
    {
      // Every ButtonCustomEventBase returned by the recursive search gets the same parameter.
      var buttonCustomEvents = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this.gameObject, true);

      foreach (var buttonCustomEvent in buttonCustomEvents)
      {
        buttonCustomEvent.ObjectParameter = parameter;
      }
    }

    internal void ShowHighlightStatus(State state)
    {
      var highlightIcons = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetHighlightIconBase>(this.gameObject, true);

      foreach (var highlightIcon in highlightIcons)
      {
        highlightIcon.gameObject.SetActive(State.Highlight == state);
      }
    }

    /// <summary>
    /// Buttons are refreshed only once a view proxy is present, that is after Load; before that the
    /// call does nothing.
    /// </summary>
    internal void UpdateIfValid()
    {
      if (this.ViewProxy != null)
      {
        this.ShowButton();
      }
    }

    private object alert(I18nPlaceholderObject placeholder)
    {
      // The quotient modulo 3 is 0, 1 or 2, so length is -1, 1 or 3; for example remainder 0 gives
      // -1, which becomes 5 below. The result is 5, 1 or 3 dashes, and the count changes as the
      // timestamp advances.
      int length = (int)(this.ViewProxy.ModelProxy.TimeStamp / 10000000L % 3L) * 2 - 1;

      if (length < 1)
      {
        length = 5;
      }

      string alert = new string('-', length);

      return alert;
    }
  }
}
