/*
 * Base for a dialogue that offers a tile object. Load reads the offer's root as a
 * TileObjectDefinition and builds a placeholder set for the name, size, place reward, poop
 * experience, timing bonus and upgrade time. It then looks for a harvest building, either the tile
 * object itself or one reached through OfferConstruct children, and if it finds one it adds a
 * placeholder group for each currency harvest reward and the harvest duration, and binds prompt
 * amount containers to one chosen reward. Last, the offer goes to Apply buttons and the buying
 * handler is registered.
 */
using System.Linq;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour
{
  /// <summary>
  /// タイル設置物オファー用のダイアログの基底クラス。
  /// </summary>
  public abstract class DialogueShopOfferTileObjectBase : ApplicationViewMonoBehaviour.DialogueShopOfferBase
  {
    public override void Load(Life.Unity.Model.UnityViewProxy proxy)
    {
      base.Load(proxy);
      if (null != this.Offer)
      {
        var tileObject = this.Offer.GetDefinition().GetRootDefinition() as TileObjectDefinition;
        // Only the first place reward is shown; if there is none, amount 0 and an empty icon are
        // used.
        var reward = tileObject.PlaceRewards.A(this.ViewProxy.ModelProxy).FirstOrDefault();
        var harvestReward = 0L;
        var harvestRewardIcon = string.Empty;
        var childDefinition = this.Offer.GetDefinition();

        if (null != reward)
        {
          harvestReward = reward.GainAmount;
          harvestRewardIcon = reward.GetDefinition().Icon;
        }

        var harvestBuilding = tileObject as HarvestBuildingDefinition;

        // Each pass takes the first OfferConstruct entry of the current definition's root and
        // tests whether that entry's root is a harvest building. The loop stops when one is found
        // or when no entry exists, and in the second case harvestBuilding stays null.
        while (null == harvestBuilding)
        {
          childDefinition = childDefinition.GetRootDefinition().A(Family.OfferConstruct).FirstOrDefault();

          if (null == childDefinition)
          {
            break;
          }

          harvestBuilding = childDefinition.GetRootDefinition() as HarvestBuildingDefinition;
        }

        // The optional keys start as empty strings or zero and are overwritten below only when the
        // tile object has that feature.
        var placeholders = new I18nPlaceholders();
        placeholders.Add(Resource.I18N_BOARD_NEWS_MIX, UnityUIHelper.GetOfferLocalizationTag(this.Offer.GetDefinition()).ToI18nPlaceholder());
        placeholders.Add(Resource.I18N_PONY_NAME_3, tileObject.SizeX);
        placeholders.Add(Resource.I18N_PONYLAND_BUSINESS_HOUR_5, tileObject.SizeZ);
        placeholders.Add(Resource.I18N_MY_PONY_TERM, harvestReward);
        placeholders.Add(Resource.I18N_MY_PONY_TERM_ICON, UnityUIHelper.GetIconString(harvestRewardIcon));
        placeholders.Add(Resource.I18N_MY_PONY_TITLE, tileObject.PoopExperienceValue);
        placeholders.Add(Resource.I18N_MY_PONY_TITLE_ICON, 0);
        placeholders.Add(Resource.I18N_PONY_EXIT_FEE, string.Empty);
        placeholders.Add(Resource.I18N_PONY_EXIT_FEE_ICON, string.Empty);
        placeholders.Add(Resource.I18N_PONYLAND_BUSINESS_HOUR_1, string.Empty);

        if (null != harvestBuilding)
        {
          //カウントする分母となるリワードを見つける
          RewardDefinition rewardDenominater = null;
          string suffixString;
          // The first currency reward uses the BUSINESS_HOUR_1 key as its prefix; each later one
          // uses HOUR_3 + n + HOUR_4 with n counting from 2, so the second and third rewards get 2
          // and 3.
          int suffixBaseNumber = 1;

          //収穫報酬を追加
          var harvestRewards = harvestBuilding.HarvestRewards.A(this.ViewProxy.ModelProxy);
          // Only rewards whose definition family is ResourceCurrencies get a group, and the first
          // of them becomes the denominator.
          foreach (var harvestRewardPoint in harvestRewards.Where(x => x.GetDefinition().Family == Family.ResourceCurrencies))
          {
            //カウント分母を取得していなければ保存
            if (null == rewardDenominater)
            {
              rewardDenominater = harvestRewardPoint;
              suffixString = Resource.I18N_PONYLAND_BUSINESS_HOUR_1;
            }
            else
            {
              suffixString = Resource.I18N_PONYLAND_BUSINESS_HOUR_3 + (++suffixBaseNumber) + Resource.I18N_PONYLAND_BUSINESS_HOUR_4;
            }

            // Each group has its own price, icon and name keys, formed by the prefix followed by
            // the base key.
            placeholders.Set(suffixString + Resource.I18N_PRICE, harvestRewardPoint.GainAmount);
            // The icon comes from the current reward.
            placeholders.Set(suffixString + Resource.I18N_ICON, UnityUIHelper.GetIconString(harvestRewardPoint.GetDefinition().Icon));

            if (harvestRewardPoint.GetDefinition().Id == 12u
             || harvestRewardPoint.GetDefinition().Id == 17u
             || harvestRewardPoint.GetDefinition().Id == 13u)
            {
              // For these three ids the name slot repeats the icon string instead of a localized
              // text.
              placeholders.Set(suffixString + Resource.I18N_BOARD_NEWS_MIX, placeholders.Value(suffixString + Resource.I18N_ICON));
            }
            else
            {
              // Otherwise the name is the reward's localized text, formatted with its gain amount.
              placeholders.Set(suffixString + Resource.I18N_BOARD_NEWS_MIX, this.ViewProxy.I18n.GetValue(harvestRewardPoint.GetDefinition().LocalizationTag, harvestRewardPoint.GainAmount));
            }
          }

          if (null == rewardDenominater)
          {
            // With no currency reward, the first harvest reward of any family becomes the
            // denominator; this reads HarvestRewards directly, without the A call used above.
            rewardDenominater = harvestBuilding.HarvestRewards.FirstOrDefault();
          }

          //カウント時間を、分母リワードがあるなら表示
          if (null != rewardDenominater)
          {
            // This replaces the empty HOUR_1 default; the first currency group's keys also start
            // with HOUR_1, but they are separate keys because of the suffix.
            placeholders.Set(Resource.I18N_PONYLAND_BUSINESS_HOUR_1, UnityUIHelper.GetTimeString((int)harvestBuilding.HarvestDuration));
          }

          var promptAmountContainers = UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialoguePromptAmountContainerBase>(this, true);

          if (null != rewardDenominater)
          {
            foreach (var promptAmountContainer in promptAmountContainers)
            {
              promptAmountContainer.Bind(rewardDenominater.GainAmount, rewardDenominater.GetDefinition());
            }
          }

          // The containers are queued for loading even when nothing was bound to them.
          this.PendingLoadContent.AddRange(promptAmountContainers);
        }

        if (0 < tileObject.TimingBonusRewards.Count)
        {
          // The first timing bonus reward whose definition is a ResourceDefinition is shown; if
          // none qualifies, 0 and an empty icon are used.
          RewardDefinition timingBonusReward = tileObject.TimingBonusRewards.FirstOrDefault((x) => x.GetDefinition() is ResourceDefinition);
          placeholders.Set(Resource.I18N_PONY_EXIT_FEE, null != timingBonusReward ? timingBonusReward.GainAmount : 0L);
          placeholders.Set(Resource.I18N_PONY_EXIT_FEE_ICON, null != timingBonusReward ? UnityUIHelper.GetIconString(timingBonusReward.GetDefinition().Icon) : string.Empty);
        }

        //アップグレードタイムを表示
        if (0f < tileObject.UpgradeTime)
        {
          // HOUR_2 has no default above, so without an upgrade time this set has no value for that
          // key.
          placeholders.Set(Resource.I18N_PONYLAND_BUSINESS_HOUR_2, UnityUIHelper.GetTimeString((int)tileObject.UpgradeTime));
        }

        // The built set is merged first, then the tile object's own placeholders from the base
        // class.
        this.GetI18nPlaceholders().Add(placeholders);
        this.GetI18nPlaceholders().Add(base.GetI18nPlaceholders(tileObject));

        UnityBehaviourHelper<LifeViewMonoBehaviour.ButtonCustomEventBase>.Call(this.gameObject.transform, x =>
        {
          if (x.OnClickEvent == Life.Unity.Model.ViewEventAction.Apply)
          {
            x.ObjectParameter = this.Offer;
          }
        });
      }

      this.ShowButton();

      this.RegisterBuyingEventHandler();
    }

    public override void Clear()
    {
      base.Clear();
      this.RefreshParentPanels();
    }
  }
}
