/*
 * Gives each object category an explicit uint code, from 0 through 60 with no gaps or repeats.
 * Names share prefixes such as Offer, HarvestBuilding, IdleBuilding or Requirement, but the codes
 * follow declaration order, not prefix, so a new member needs an unused value such as 61.
 */
namespace Life.Model
{
	public enum Family : uint
	{
		/// <summary>
		/// None is the zero value, which an unset Family field holds.
		/// </summary>
		None = 0U,
		OfferShop = 1U,
		OfferConstruct = 2U,
		OfferDestruct = 3U,
		OfferProduce = 4U,
		OfferRepair = 5U,
		OfferSupport = 6U,
		OfferBoostConstruct = 7U,
		OfferBoostDestruct = 8U,
		OfferBoostProduce = 9U,
		OfferBoostRepair = 10U,
		QuestAchievement = 11U,
		QuestStory = 12U,
		TaskRequired = 13U,
		TaskOptional = 14U,
		OfferQuestTask = 15U,
		BoosterTime = 16U,
		BoosterAmount = 17U,
		RespositoryHud = 18U,
		RespositoryInventory = 19U,
		InherenceShop = 20U,
		HarvestBuildingMaterials = 21U,
		HarvestBuildingSoftcurrency = 22U,
		HarvestBuildingCrafting = 23U,
		IdleBuildingMilitaryBuilding = 24U,
		IdleBuildingQuestBuildingStatic = 25U,
		IdleBuildingEventBuilding = 26U,
		IdleBuildingDungeonBuilding = 27U,
		IdleBuildingEnvironmentDefault = 28U,
		IdleBuildingEnvironmentStatic = 29U,
		IdleBuildingMainBuilding = 30U,
		IdleBuildingDecorations = 31U,
		TileObjectBuildingSites = 32U,
		HarvestBuildingHardcurrency = 33U,
		StreetBasic = 34U,
		StreetStatic = 35U,
		CharacterNpc = 36U,
		QuestNpc = 37U,
		OfferNpc = 38U,
		CharacterPedestrian = 39U,
		RequirementState = 40U,
		RequirementBarrier = 41U,
		ResourceCollectable = 42U,
		ResourceCurrencies = 43U,
		ResourceMeters = 44U,
		TaskAchievement = 45U,
		RequirementProgression = 46U,
		OfferMarketPlace = 47U,
		/// <summary>
		/// HarvestBuilding members are spread over 21–23, 33, 48, 55 and 57, so one numeric range
		/// doesn't cover a prefix group.
		/// </summary>
		HarvestBuildingPlants = 48U,
		TaskOffer = 49U,
		TileObjectBuildingSiteStatic = 50U,
		ChargeSpent = 51U,
		ChargeBailment = 52U,
		IdleBuildingQuestBuildingDefault = 53U,
		IdleBuildingPatch = 54U,
		HarvestBuildingPlantDecay = 55U,
		IdleBuildingPatchRefresh = 56U,
		HarvestBuildingMonster = 57U,
		WidgetBird = 58U,
		DemandAutoExpire = 59U,
		DemandCustom = 60U
	}
}
