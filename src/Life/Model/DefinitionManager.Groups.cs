/*
 * Exposes the definition manager's groups through short accessors, each returning the matching
 * group property unchanged, alongside a lock object and the link to the item manager.
 */
namespace Life.Model
{
    public sealed partial class DefinitionManager
    {
        private readonly object entryLock = new object();

        /// <summary>
        /// The player's items that these definitions describe (set when the item manager is made).
        /// </summary>
        internal ItemManager ItemManager { get; set; }

        // The groups under the names the callers use, in the order of the fields.
        internal uint A() { return GameVersion; }
        /// <summary>
        /// OfferDefinition adds itself to the root group through this accessor, while the other
        /// definition classes use the Roots property directly.
        /// </summary>
        public RootDefinitionGroup a() { return Roots; }
        public ResourceDefinitionGroup B() { return Resources; }
        public IdleBuildingDefinitionGroup b() { return IdleBuildings; }
        public RepositoryDefinitionGroup C() { return Repositories; }
        public CategoryDefinitionGroup c() { return Categories; }
        public RewardDefinitionGroup D() { return Rewards; }
        public ChargeDefinitionGroup d() { return Charges; }
        public RequirementDefinitionGroup E() { return Requirements; }
        public BoosterDefinitionGroup e() { return Boosters; }
        public StreetDefinitionGroup F() { return Streets; }
        /// <summary>
        /// The letters do not match ItemManager's: f() here returns Inherences, while
        /// ItemManager.f() returns the offer item group, so check the return type before using one
        /// in place of the other.
        /// </summary>
        public InherenceDefinitionGroup f() { return Inherences; }
        public OfferDefinitionGroup G() { return Offers; }
        public TileObjectDefinitionGroup g() { return TileObjects; }
        public PlayfieldDefinitionGroup H() { return Playfields; }
        public UserDefinitionGroup h() { return Users; }
        public PlayfieldZoneDefinitionGroup I() { return PlayfieldZones; }
        public TestDefinitionGroup i() { return Tests; }
        public QuestDefinitionGroup J() { return Quests; }
        public TaskDefinitionGroup j() { return Tasks; }
        public ArtifactDefinitionGroup K() { return Artifacts; }
        public CharacterDefinitionGroup k() { return Characters; }
        public HarvestBuildingDefinitionGroup L() { return HarvestBuildings; }
        /// <summary>
        /// CampaignFloatingDefinition adds itself to this general campaign group as well as to the
        /// floating group that M() returns.
        /// </summary>
        public CampaignDefinitionGroup l() { return Campaigns; }
        public CampaignFloatingDefinitionGroup M() { return CampaignsFloating; }
        public ProbabilityDefinitionGroup m() { return Probabilities; }
        public DemandDefinitionGroup N() { return Demands; }
        public DemandOfferDefinitionGroup n() { return DemandOffers; }
        public WidgetDefinitionGroup O() { return Widgets; }
    }
}
