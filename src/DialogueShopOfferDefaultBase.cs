/*
 * Base for a regular offer dialogue: after the base load, if an offer is set, it fills the name
 * and lot count placeholders, merges in the placeholders of the definition and its root, and gives
 * the offer to Apply buttons; it then shows buttons and registers the buying handler. Clear
 * refreshes parent panels after the base clear.
 */
using Life.Model;
using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour
{
  /// <summary>
  /// 通常オファー用のダイアログの基底クラス。
  /// </summary>
  public abstract class DialogueShopOfferDefaultBase : ApplicationViewMonoBehaviour.DialogueShopOfferBase
  {
    public override void Load(Life.Unity.Model.UnityViewProxy proxy)
    {
      base.Load(proxy);
      if (null != this.Offer)
      {
        this.GetI18nPlaceholders().Set(Resource.I18N_BOARD_NEWS_MIX, UnityUIHelper.GetOfferLocalizationTag(this.Offer.GetDefinition()).ToI18nPlaceholder());
        this.GetI18nPlaceholders().Set(Resource.I18N_CONTACT_UNBAN_NAME, this.Offer.GetDefinition().LotCountToBuy);
        this.GetI18nPlaceholders().Add(this.GetI18nPlaceholders(this.Offer.GetDefinition().GetRootDefinition()));
        this.GetI18nPlaceholders().Add(this.GetI18nPlaceholders(this.Offer.GetDefinition()));
        UnityBehaviourHelper<LifeViewMonoBehaviour.ButtonCustomEventBase>.Call(this.gameObject.transform, this.SetCallbackParam);
      }

      this.ShowButton();

      this.RegisterBuyingEventHandler();
    }

    public override void Clear()
    {
      base.Clear();
      this.RefreshParentPanels();
    }

    /// <summary>
    /// Only buttons whose click event is Apply receive the offer as their parameter; other buttons
    /// keep the parameter they had.
    /// </summary>
    private void SetCallbackParam(LifeViewMonoBehaviour.ButtonCustomEventBase component)
    {
      if (component.OnClickEvent == Life.Unity.Model.ViewEventAction.Apply)
      {
        component.ObjectParameter = this.Offer;
      }
    }
  }
}
