/*
 * Notification that CampaignMediator sends through the view when a campaign item is deactivated,
 * after its data and dialogue are gone.
 */
namespace CastleLife.View
{
  ////////////////////////////////////////////////////////////////////////////////
  using Common.Mvc;
  using Life.Unity.Common.Mvc;
  using Life.Model;
  using Life.Model.Data;



  ////////////////////////////////////////////////////////////////////////////////
  public sealed class CampaignBecameInactiveNotification : CustomViewNotification<CampaignBecameInactiveNotification>
  {
    public CampaignItem Campaign;
  }
}
