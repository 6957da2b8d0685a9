/*
 * Notification that CampaignMediator sends through the view when a campaign item becomes active,
 * carrying that item for observers.
 */
namespace CastleLife.View
{
  ////////////////////////////////////////////////////////////////////////////////
  using Common.Mvc;
  using Life.Unity.Common.Mvc;
  using Life.Model;
  using Life.Model.Data;



  ////////////////////////////////////////////////////////////////////////////////
  public sealed class CampaignBecameActiveNotification : CustomViewNotification<CampaignBecameActiveNotification>
  {
    public CampaignItem Campaign;
  }
}
