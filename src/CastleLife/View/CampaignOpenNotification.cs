/*
 * Request asking CampaignMediator to open the dialogue for an active campaign; a non-empty
 * CustomAsset replaces the definition's asset name.
 */
namespace CastleLife.View
{
  ////////////////////////////////////////////////////////////////////////////////
  using Common.Mvc;
  using Life.Unity.Common.Mvc;
  using Life.Model;
  using Life.Model.Data;



  ////////////////////////////////////////////////////////////////////////////////
  public sealed class CampaignOpenNotification : CustomViewNotification<CampaignOpenNotification>
  {
    public CampaignItem Campaign;
    public string CustomAsset;
  }
}
