/*
 * Holds one lazily created definition group per kind of game definition, each owned by this
 * manager, plus the game version it was built for. The parameterless constructor reads every group
 * property and passes each group to base.A, so all groups exist and are registered in a fixed
 * order. The version constructor chains to it and then stores the version. Campaign, category and
 * charge definitions register themselves into their own group here and also into Roots.
 */
using System.Diagnostics;
using Life.Model.Data;
using ProtoBuf;

namespace Life.Model
{
  public partial class DefinitionManager : ManagerBase<IDefinitionGroupCollection>
  {
    /// <summary>
    /// Backing field for GameVersion; it stays 0 when the parameterless constructor is used.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private uint version;

    /// <summary>
    /// Each group field stays null until its property is first read; the constructor reads them
    /// all.
    /// </summary>
    private RootDefinitionGroup internalRoots;

    private ResourceDefinitionGroup internalResources;

    private IdleBuildingDefinitionGroup internalIdleBuildings;

    private RepositoryDefinitionGroup internalRepositories;

    private CategoryDefinitionGroup internalCategories;

    private RewardDefinitionGroup internalRewards;

    private ChargeDefinitionGroup internalCharges;

    private RequirementDefinitionGroup internalRequirements;

    private BoosterDefinitionGroup internalBoosters;

    private StreetDefinitionGroup internalStreets;

    private InherenceDefinitionGroup internalInherences;

    private OfferDefinitionGroup internalOffers;

    private TileObjectDefinitionGroup internalTileObjects;

    private PlayfieldDefinitionGroup internalPlayfields;

    private UserDefinitionGroup internalUsers;

    private PlayfieldZoneDefinitionGroup internalPlayfieldZones;

    private TestDefinitionGroup internalTests;

    private QuestDefinitionGroup internalQuests;

    private TaskDefinitionGroup internalTasks;

    private ArtifactDefinitionGroup internalArtifacts;

    private CharacterDefinitionGroup internalCharacters;

    private HarvestBuildingDefinitionGroup internalHarvestBuildings;

    private CampaignDefinitionGroup internalCampaigns;

    private CampaignFloatingDefinitionGroup internalCampaignsFloating;

    private ProbabilityDefinitionGroup internalProbabilities;

    private DemandDefinitionGroup internalDemands;

    private DemandOfferDefinitionGroup internalDemandOffers;

    private WidgetDefinitionGroup internalWidgets;

    /// <summary>
    /// The chained constructor runs first, so every group is registered before the version is set.
    /// </summary>
    public DefinitionManager(uint newGameVersion)
      : this()
    {
      GameVersion = newGameVersion;
    }

    public DefinitionManager()
    {
      // Registration follows this list, with Roots first. A new group needs both a property below
      // and a line here, or it is never passed to base.A.
      base.A(Roots);
      base.A(Resources);
      base.A(IdleBuildings);
      base.A(Repositories);
      base.A(Categories);
      base.A(Rewards);
      base.A(Charges);
      base.A(Requirements);
      base.A(Boosters);
      base.A(Streets);
      base.A(Inherences);
      base.A(Offers);
      base.A(TileObjects);
      base.A(Playfields);
      base.A(Users);
      base.A(PlayfieldZones);
      base.A(Tests);
      base.A(Quests);
      base.A(Tasks);
      base.A(Artifacts);
      base.A(Characters);
      base.A(HarvestBuildings);
      base.A(Campaigns);
      base.A(CampaignsFloating);
      base.A(Probabilities);
      base.A(Demands);
      base.A(DemandOffers);
      base.A(Widgets);
    }

    /// <summary>
    /// The setter is private, so only the version constructor ever sets a value other than 0.
    /// </summary>
    internal uint GameVersion
    {
      get { return version; }
      private set { version = value; }
    }

    /// <summary>
    /// Second name for Roots that returns the same instance.
    /// </summary>
    public RootDefinitionGroup Root { get { return Roots; } }

    public RootDefinitionGroup Roots
    {
      // Roots collects definitions of several kinds: the A(DefinitionManager) methods of campaign,
      // category and charge definitions add to it as well as to their own group. Each group is
      // created on first read with this manager as its owner.
      get { return internalRoots ?? (internalRoots = new RootDefinitionGroup(this)); }
    }

    public ResourceDefinitionGroup Resources
    {
      get { return internalResources ?? (internalResources = new ResourceDefinitionGroup(this)); }
    }

    public IdleBuildingDefinitionGroup IdleBuildings
    {
      get { return internalIdleBuildings ?? (internalIdleBuildings = new IdleBuildingDefinitionGroup(this)); }
    }

    public RepositoryDefinitionGroup Repositories
    {
      get { return internalRepositories ?? (internalRepositories = new RepositoryDefinitionGroup(this)); }
    }

    public CategoryDefinitionGroup Categories
    {
      // CategoryDefinition.A registers categories here and in Roots.
      get { return internalCategories ?? (internalCategories = new CategoryDefinitionGroup(this)); }
    }

    public RewardDefinitionGroup Rewards
    {
      get { return internalRewards ?? (internalRewards = new RewardDefinitionGroup(this)); }
    }

    public ChargeDefinitionGroup Charges
    {
      // ChargeDefinition.A registers charges here and in Roots.
      get { return internalCharges ?? (internalCharges = new ChargeDefinitionGroup(this)); }
    }

    public RequirementDefinitionGroup Requirements
    {
      get { return internalRequirements ?? (internalRequirements = new RequirementDefinitionGroup(this)); }
    }

    public BoosterDefinitionGroup Boosters
    {
      get { return internalBoosters ?? (internalBoosters = new BoosterDefinitionGroup(this)); }
    }

    public StreetDefinitionGroup Streets
    {
      get { return internalStreets ?? (internalStreets = new StreetDefinitionGroup(this)); }
    }

    public InherenceDefinitionGroup Inherences
    {
      get { return internalInherences ?? (internalInherences = new InherenceDefinitionGroup(this)); }
    }

    public OfferDefinitionGroup Offers
    {
      get { return internalOffers ?? (internalOffers = new OfferDefinitionGroup(this)); }
    }

    public TileObjectDefinitionGroup TileObjects
    {
      get { return internalTileObjects ?? (internalTileObjects = new TileObjectDefinitionGroup(this)); }
    }

    public PlayfieldDefinitionGroup Playfields
    {
      get { return internalPlayfields ?? (internalPlayfields = new PlayfieldDefinitionGroup(this)); }
    }

    public UserDefinitionGroup Users
    {
      get { return internalUsers ?? (internalUsers = new UserDefinitionGroup(this)); }
    }

    public PlayfieldZoneDefinitionGroup PlayfieldZones
    {
      get { return internalPlayfieldZones ?? (internalPlayfieldZones = new PlayfieldZoneDefinitionGroup(this)); }
    }

    public TestDefinitionGroup Tests
    {
      get { return internalTests ?? (internalTests = new TestDefinitionGroup(this)); }
    }

    public QuestDefinitionGroup Quests
    {
      get { return internalQuests ?? (internalQuests = new QuestDefinitionGroup(this)); }
    }

    public TaskDefinitionGroup Tasks
    {
      get { return internalTasks ?? (internalTasks = new TaskDefinitionGroup(this)); }
    }

    public ArtifactDefinitionGroup Artifacts
    {
      get { return internalArtifacts ?? (internalArtifacts = new ArtifactDefinitionGroup(this)); }
    }

    public CharacterDefinitionGroup Characters
    {
      get { return internalCharacters ?? (internalCharacters = new CharacterDefinitionGroup(this)); }
    }

    public HarvestBuildingDefinitionGroup HarvestBuildings
    {
      get { return internalHarvestBuildings ?? (internalHarvestBuildings = new HarvestBuildingDefinitionGroup(this)); }
    }

    public CampaignDefinitionGroup Campaigns
    {
      // CampaignDefinition.A registers campaigns here and in Roots.
      get { return internalCampaigns ?? (internalCampaigns = new CampaignDefinitionGroup(this)); }
    }

    public CampaignFloatingDefinitionGroup CampaignsFloating
    {
      get
      {
        // Separate group for CampaignFloatingDefinition, the protobuf subtype of
        // CampaignDefinition. It follows the same create-on-first-read rule.
        return internalCampaignsFloating ??
               (internalCampaignsFloating = new CampaignFloatingDefinitionGroup(this));
      }
    }

    public ProbabilityDefinitionGroup Probabilities
    {
      get { return internalProbabilities ?? (internalProbabilities = new ProbabilityDefinitionGroup(this)); }
    }

    public DemandDefinitionGroup Demands
    {
      get { return internalDemands ?? (internalDemands = new DemandDefinitionGroup(this)); }
    }

    public DemandOfferDefinitionGroup DemandOffers
    {
      get { return internalDemandOffers ?? (internalDemandOffers = new DemandOfferDefinitionGroup(this)); }
    }

    public WidgetDefinitionGroup Widgets
    {
      // Last group the constructor registers.
      get { return internalWidgets ?? (internalWidgets = new WidgetDefinitionGroup(this)); }
    }
  }
}
