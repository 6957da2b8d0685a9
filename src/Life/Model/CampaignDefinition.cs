/*
 * Campaign definition whose completion and activity are judged against an ItemManager, and which
 * joins its campaign group and the manager's Roots when registered. IsCompleted is the negation of
 * A(itemManager). IsActive also needs an item from L() whose Definition equals this definition.
 */
using Common.Linq;
using ProtoBuf;

namespace Life.Model
{
  [ProtoContract]
  [ProtoInclude(10055, typeof(CampaignFloatingDefinition))]
  public class CampaignDefinition : RootDefinition
  {
    internal CampaignDefinition()
    {
    }

    public bool IsCompleted(ItemManager itemManager)
    {
      return !A(itemManager);
    }

    public bool IsActive(ItemManager itemManager)
    {
      // Without such an item the campaign is never active, whatever IsCompleted returns.
      if (!itemManager.L().Any(IsCampaignDefinition))
      {
        return false;
      }
      return !IsCompleted(itemManager);
    }

    public override System.Type A()
    {
      return typeof (CampaignItem);
    }

    public CampaignDefinitionGroup CampaignDefinitionGroup
    {
      get { return Group == null ? null : Group.Campaigns; }
    }

    /// <summary>
    /// A null reference does nothing; base.a runs before CampaignDefinitionGroup is read.
    /// </summary>
    internal override void A(DefinitionManager reference)
    {
      if (reference != null)
      {
        base.a(reference);
        CampaignDefinitionGroup.Add(this);
        reference.Roots.Add(this);
      }
    }

    private bool IsCampaignDefinition(CampaignItem item)
    {
      return Equals(item.Definition);
    }
  }
}
