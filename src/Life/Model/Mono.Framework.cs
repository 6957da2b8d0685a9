/*
 * Declares the shared vocabulary that the rest of the game code compiles against: numbered enums
 * for item properties, view and tile states, remote and social results, and settings; interfaces
 * for display objects, cameras, scenes, mediators, loaders and view processors; and the enums,
 * delegates and small structs of the JSON layer and of the third-party plugins. None of it holds
 * state or runs logic, except IDisplayObject, whose default interface members forward alias names
 * to its core members. Where values are explicit, the number is what a cast to or from the enum
 * yields, so changing one renumbers that member while reordering lines changes nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Life.Model;
using Life.Model.Data;
using Life.Model.Progress;
using Life.Model.Remote;
using Life.Unity.Common.Collision;
using Life.Unity.Common.Mvc;
using Life.Unity.Common.Resource;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Life.Unity.View;
using LitJson;
using Prime31;
using SponsorPay;

namespace Life.Model
{
    /// <summary>
    /// Backed by uint with every value written out, so a cast from a stored or received uint picks
    /// a member by number alone, and the order of these lines has no effect. A number with no
    /// member here still casts without error but names nothing, and Enum.IsDefined returns false
    /// for it.
    /// </summary>
    public enum Property : uint
    {
        None = 0U,
        RewardGainAmount = 1U,
        RootAsset = 2U,
        TileObjectDimensionTileWidth = 3U,
        TileObjectDimensionTileHeight = 4U,
        TileObjectDimensionTileDepth = 5U,
        TileObjectConstructTimeDuration = 6U,
        TileObjectConstructStartRewards = 7U,
        TileObjectInventoryPendingRewards = 8U,
        TileObjectBuildingLevel = 9U,
        /// <summary>
        /// The numbering has gaps: 10 and 11 fall between TileObjectBuildingLevel (9) and
        /// OfferOfferedDefinition (12), and 17 is skipped too. New members must take a number no
        /// other member uses, because two members sharing a value become indistinguishable once
        /// cast.
        /// </summary>
        OfferOfferedDefinition = 12U,
        OfferOfferedAmount = 13U,
        OfferOfferOwnerDefinitions = 14U,
        RootRequirements = 15U,
        OfferOfferChargeDefinitions = 16U,
        BoosterBoostFactor = 18U,
        RepositoryRepositoryOwnerDefinitions = 19U,
        RepositorySlotAmount = 20U,
        PlayfieldZoneZoneStartX = 21U,
        PlayfieldZoneZoneStartZ = 22U,
        PlayfieldZoneZoneEndX = 23U,
        PlayfieldZoneZoneEndZ = 24U,
        RewardGainDefinition = 25U,
        TileObjectRotation = 26U,
        TileObjectPositionTileX = 27U,
        TileObjectPositionTileZ = 28U,
        UserUsername = 29U,
        ChargeFeeDefinition = 30U,
        ChargeFeeAmount = 31U,
        ResourceStockAmount = 33U,
        RepositoryPersistentStock = 36U,
        TestTestResourceList = 37U,
        TestTestResourceItem = 38U,
        TestTestDescriptorValue = 39U,
        TestTestDescriptorList = 40U,
        TestTestResourceItemReadonly = 41U,
        TestTestResourceListReadonly = 42U,
        TestTestDescriptorValueReadonly = 43U,
        TestTestDescriptorListReadonly = 44U,
        OfferOfferCategoryDefinitions = 46U,
        TransactionHistoryTransactionId = 50U,
        RootLimit = 51U,
        TileObjectConstructTimeFinish = 52U,
        TileObjectConstructFinishRewards = 53U,
        TileObjectConstructFinishRewarded = 54U,
        TileObjectConstructStartRewarded = 55U,
        HarvestBuildingProduceRewards = 58U,
        HarvestBuildingProduceTimeDuration = 59U,
        HarvestBuildingProduceTimeFinish = 60U,
        TileObjectDestructStartRewards = 62U,
        TileObjectDestructFinishRewards = 63U,
        TileObjectDestructFinishRewarded = 64U,
        TileObjectDestructStartRewarded = 66U,
        HarvestBuildingProduceTimeStart = 67U,
        HarvestBuildingRepairStartRewarded = 69U,
        HarvestBuildingRepairStartRewards = 70U,
        HarvestBuildingRepairTimeFinish = 72U,
        HarvestBuildingRepairTimeDuration = 73U,
        TileObjectDestructTimeDuration = 74U,
        TileObjectConstructTimeFinished = 75U,
        HarvestBuildingRepairTimeFinished = 76U,
        HarvestBuildingProduceTimeFinished = 78U,
        RewardGainMinimumAmount = 81U,
        HarvestBuildingProduceRewarded = 82U,
        TileObjectConstructAsset = 83U,
        TileObjectDestructTimeFinish = 84U,
        TransactionHistoryTransactionBooked = 89U,
        TransactionHistoryTransactionItemCount = 90U,
        RewardGainedAmount = 91U,
        RewardRewardSourceItemId = 92U,
        RootLoans = 93U,
        RewardGainedItemId = 94U,
        ResourceNumeratorResource = 95U,
        ResourceDenominatorResource = 96U,
        ResourceStockPeakAmount = 97U,
        HarvestBuildingProduceRewardedCount = 98U,
        TileObjectRepairTimeFinishedCount = 99U,
        TileObjectPlacedOnPlayfieldCount = 100U,
        QuestQuestStartDelay = 103U,
        QuestQuestLoops = 104U,
        QuestQuestOwnerDefinitions = 105U,
        QuestQuestSuccessRewards = 106U,
        QuestQuestFailureRewards = 107U,
        QuestQuestTimeDuration = 108U,
        QuestQuestTimeFinish = 109U,
        QuestQuestTimeFinished = 110U,
        TaskHighlightOffers = 111U,
        RequirementObserveGroupIds = 112U,
        RequirementObserveMinimumAmount = 113U,
        RequirementObservePropertyId = 114U,
        RequirementObserveDefinitions = 115U,
        TaskFinishRewards = 116U,
        QuestQuestResult = 121U,
        QuestQuestFinishedCount = 122U,
        QuestQuestObserveTasks = 123U,
        QuestQuestTimeStart = 124U,
        QuestFinishedTaskIds = 125U,
        RequirementObserveMaximumAmount = 126U,
        RequirementSubRequirements = 127U,
        RequirementSubRequirementsParallel = 128U,
        RequirementSubRequirementsOrCondition = 129U,
        QuestIsQuestHidden = 131U,
        TileObjectDestructTimeFinished = 132U,
        HarvestBuildingProducePartialRewardedCount = 133U,
        TileObjectUpgradeFromItems = 136U,
        RootArchived = 137U,
        UserCurrentTick = 138U,
        HarvestBuildingProduceBoostedCount = 139U,
        TileObjectConstructBoostedCount = 140U,
        TileObjectDestructBoostedCount = 141U,
        HarvestBuildingRepairBoostedCount = 142U,
        OfferPaymentIdentifier = 143U,
        CategorySubCategories = 144U,
        PlayfieldZoneSvgPathData = 145U,
        TileObjectConstructFinishRewardLoans = 146U,
        OfferOfferExecutedRewards = 147U,
        RootLocalizationTag = 148U,
        ChargeChargedAmount = 155U,
        ChargeChargedDefinitionId = 156U,
        ChargeChargeSourceItemId = 157U,
        PlayfieldZoneUnlockRewards = 159U,
        PlayfieldZoneUnlockRewarded = 160U,
        TaskIsFutureCheck = 161U,
        QuestAwaitsConfirmation = 162U,
        QuestQuestFinishedDependencies = 163U,
        HarvestBuildingProduceBoosted = 167U,
        RewardIsInternal = 168U,
        HarvestBuildingProduceRewardedSinceRepairCount = 169U,
        QuestQuestCategoryDefinitions = 170U,
        QuestQuestTimeDeclined = 171U,
        TaskLinkedCategoryDefinition = 172U,
        TaskLinkedShopDefinition = 173U,
        TileObjectConstructInitialTimeFinished = 174U,
        TileObjectConstructVanillaTimeFinished = 175U,
        QuestRewardedTaskIds = 176U,
        RequirementObserveFilterInsideRepositories = 177U,
        ResourceStockTotalIncreasedAmount = 178U,
        ResourceStockTotalDecreasedAmount = 179U,
        ChargeIsInternal = 180U,
        RequirementObserveExplicit = 184U,
        RootRepositoryDefinitions = 186U,
        ResourceStockMaxLimit = 187U,
        ResourceStockMinLimit = 188U,
        HarvestBuildingProduceActiveItem = 189U,
        ResourceResourceCategoryDefinitions = 190U,
        RequirementObserveFilterFamilyIds = 192U,
        QuestQuestLocalizationOutroTag = 193U,
        QuestQuestIsRunning = 194U,
        ChargeFeeFormula = 196U,
        QuestQuestRepeatLimit = 197U,
        QuestQuestFirstStartRewards = 198U,
        QuestQuestFirstStartRewarded = 199U,
        RootExpired = 200U,
        ChargeIsBailment = 203U,
        RootPackages = 204U,
        RewardSubRewards = 205U,
        RewardSubRewardsChance = 207U,
        ProbabilityChance = 208U,
        DemandDemandAbsenceTimeStarted = 209U,
        DemandDemandTimeFinish = 210U,
        DemandDemandTimeFinished = 211U,
        DemandDemandQuest = 212U,
        DemandOfferDemandOfferDefinitionId = 213U,
        DemandOfferDemandOfferCount = 214U,
        DemandOfferDemandOfferShare = 215U,
        DemandOfferDemandOfferExecuted = 216U,
        DemandDemandOffers = 217U,
        DemandDemandTimeStart = 220U,
        DemandDemandExecutedCount = 226U,
        DemandDemandAbsenceDuration = 227U,
        DemandDemandRunningDuration = 228U,
        WidgetWidgetOwnerItemId = 229U,
        DemandDemandExecuteRewards = 231U,
        /// <summary>
        /// These three are written after WidgetWidgetOwnerItemId (229) and
        /// DemandDemandExecuteRewards (231), but their values are lower. Enum.GetValues sorts by
        /// value, so iteration yields 223, 224 and 225 ahead of 226 to 231, not in the order
        /// written here.
        /// </summary>
        RewardRewardType = 223U,
        RewardGainUpfrontDefinitionId = 224U,
        OfferOfferExecutedUpfrontRewards = 225U,
    }

    /// <summary>
    /// Values are implicit, running from Undefined = 0 to Declined = 9, so default(QuestViewState)
    /// is Undefined. Inserting a member anywhere except the end shifts the number of every member
    /// after it.
    /// </summary>
    [System.Serializable]
    public enum QuestViewState
    {
        Undefined,
        NotAvailable,
        Unaccepted,
        Waiting,
        Running,
        Yield,
        Acknowledged,
        Completed,
        Hidden,
        Declined
    }

    /// <summary>
    /// Values fall into bands: 0 to 3, then 400 and upward, then NoConnection at 1000.
    /// default(RemoteResult) is OK, so a result field that was never assigned reads as OK.
    /// </summary>
    [System.Serializable]
    public enum RemoteResult
    {
        OK = 0,
        AccountConnected = 1,
        AccountReconnected = 2,
        AccountDisconnected = 3,
        Error = 400,
        NotFound = 404,
        AccountConflicted = 405,
        AccountFailure = 406,
        AccountCodeNotAvailable = 407,
        NoConnection = 1000
    }

    /// <summary>
    /// No member has the value 0, so default(Setting) is not a named setting and prints as the bare
    /// number. Members are grouped by hundreds and thousands, which leaves room for new entries
    /// inside a group.
    /// </summary>
    [System.Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum Setting
    {
        /// <summary>
        /// Each toggle and its volume use adjacent numbers (100 and 101, 200 and 201). The cloud
        /// settings follow the same pattern in two runs, 5001 to 5004 and 5011 to 5013.
        /// </summary>
        AudioMusicToggle = 100,
        AudioMusicVolume = 101,
        AudioEffectsToggle = 200,
        AudioEffectsVolume = 201,
        Locale = 300,
        AnimationToggle = 500,
        GeoCountryCode = 700,
        ContactId = 800,
        AccountId = 1000,
        InstallReferrer = 1200,
        IxdeRixCode = 1400,
        SocialFacebookConnected = 2000,
        SocialGooglePlusConnected = 2001,
        DeviceTracked = 3000,
        ApplicationRated = 3001,
        MarketPlaceOffers = 4000,
        LastProgressSavedRemote = 4500,
        GoogleCloudToggle = 5001,
        GoogleCloudIdentifier = 5002,
        GoogleCloudLoggedIn = 5003,
        GoogleCloudSaveHintDisplayed = 5004,
        AppleCloudToggle = 5011,
        AppleCloudIdentifier = 5012,
        AppleCloudLoggedIn = 5013
    }

    /// <summary>
    /// Unknown comes first, so default(SocialProfileGender) is Unknown.
    /// </summary>
    public enum SocialProfileGender
    {
        Unknown,
        Female,
        Male
    }

    /// <summary>
    /// No member is 0, so default(SocialResult) matches none of Success, Busy, Failure or Cancel. A
    /// switch over these values needs a default branch to catch an unset result.
    /// </summary>
    [System.Serializable]
    public enum SocialResult
    {
        Success = 200,
        Busy = 300,
        Failure = 400,
        Cancel = 600
    }

    [System.Serializable]
    public enum TileObjectActionState
    {
        Default,
        Editing
    }

    /// <summary>
    /// Undefined = 0 is the default. Edit = 10 is the last value, so inserting a member before it
    /// renumbers every member that follows.
    /// </summary>
    [System.Serializable]
    public enum TileObjectViewState
    {
        Undefined,
        Constructing,
        WaitForRepair,
        Repairing,
        Destructing,
        Destructed,
        WaitForHarvestHalf,
        WaitForHarvestFull,
        Idle,
        Producing,
        Edit
    }
}

namespace Life.Model.Data
{
    /// <summary>
    /// Clean, Touched and Update take 0, 1 and 2, and Debug sits apart at 999. Members added after
    /// Update continue at 3 and never collide with Debug.
    /// </summary>
    [System.Serializable]
    internal enum DirtyState
    {
        Clean,
        Touched,
        Update,
        Debug = 999
    }

    /// <summary>
    /// Describes a group by its id, its size and two Type objects. This lets a caller inspect a
    /// group without knowing its generic item type.
    /// </summary>
    public interface IGroup
    {
        GroupId GroupId { get; }
        int Count { get; }
        System.Type ItemType { get; }
        System.Type GroupType { get; }
    }

    /// <summary>
    /// Adds a persistence type to IGroup, with the kind of value taken from
    /// ItemManager.PersistenceType. A(uint) and a(uint) have identical signatures and differ only
    /// by letter case, which C# treats as two separate members.
    /// </summary>
    public interface IItemGroupCollection : IGroup
    {
        ItemManager.PersistenceType PersistenceType { get; }
        IList C();
        IEnumerable<RootItem> A(bool onlyInCategory);
        void D();
        void c();
        System.Type A(uint id);
        System.Type a(uint id);
    }
}

namespace Life.Model.Progress
{
    /// <summary>
    /// Both progress interfaces extend IDisposable, so an instance is meant to be released with
    /// Dispose or a using block once reading or writing is done.
    /// </summary>
    public interface IProgressDeserializer : System.IDisposable
    {
        /// <summary>
        /// The streams argument is a sequence of string-keyed Stream pairs, not a dictionary, so it
        /// can repeat a key and keeps whatever order the caller supplies.
        /// </summary>
        bool A(ItemManager manager, IEnumerable<System.Collections.Generic.KeyValuePair<string, System.IO.Stream>> streams);
        EntityItemBase A();
    }

    public interface IProgressSerializer : System.IDisposable
    {
        System.IO.Stream A(System.Collections.IList items);
    }

    /// <summary>
    /// Read-only view of one saved progress slot. It bundles its meta, a data hash string, the raw
    /// data stream, an ordering number, a validity flag and its preference items.
    /// </summary>
    public interface IProgressSlot
    {
        ProgressMeta Meta { get; }
        string DataHash { get; }
        System.IO.Stream DataStream { get; }
        int Order { get; }
        bool IsValid { get; }
        IList<ProgressPreferenceItem> Preferences { get; }
    }

    /// <summary>
    /// Json = 0 and ProtoBuf = 1, so default(ProgressSerializationType) is Json.
    /// </summary>
    public enum ProgressSerializationType
    {
        Json,
        ProtoBuf
    }
}

namespace Life.Model.Remote
{
    public interface IRequestData
    {
        string URI { get; }
    }
}

namespace Life.Unity.Common.Collision
{
    /// <summary>
    /// A collider abstraction that the collision code can test with a ray. Its bounds property uses
    /// Unity's lowercase naming.
    /// </summary>
    public interface IUnityCollider
    {
        /// <summary>
        /// The default mask 2147483647 is int.MaxValue, which is 0x7FFFFFFF: bits 0 to 30 are set
        /// and bit 31 is clear. Calling without a mask therefore tests every layer except layer 31.
        /// </summary>
        bool TestRaycast(Ray ray, out UnityRaycastHit hit, int layerMask = 2147483647);
        UnityEngine.Bounds bounds { get; }
    }

    /// <summary>
    /// A value type handed back through TestRaycast's out parameter, so each hit is a separate
    /// copy. Its Collider and Transform fields are null in default(UnityRaycastHit).
    /// </summary>
    public struct UnityRaycastHit
    {
        public IUnityCollider Collider;
        public Transform Transform;
        public float Distance;
    }
}

namespace Life.Unity.Common.Mvc
{
    /// <summary>
    /// Joins the view mediator and view observer contracts from Common.Mvc with the members that
    /// track loading. These are a settable LoadingIndex, a LoadFinished event carrying the mediator
    /// itself, and a way to drop all LoadFinished handlers at once.
    /// </summary>
    public interface IUnityModuleMediator : global::Common.Mvc.IViewMediator, global::Common.Mvc.IViewObserver
    {
        long LoadingIndex { get; set; }
        event System.Action<IUnityModuleMediator> LoadFinished;
        UnityViewProxy Facade { get; }
        void PublishParameters();
        void RemoveAllLoadFinishedCallbacks();
        void OnComponentLoaded(IUnityViewComponent component);
        void BecomeDeaf();
        global::Common.Mvc.IController GetController();
        global::Common.Mvc.IView GetView();
        /// <summary>
        /// The class constraint means T is a reference type, so an implementation can return null.
        /// </summary>
        T GetProxy<T>() where T : class;
    }
}

namespace Life.Unity.Common.Resource
{
    public interface IViewLoadJob
    {
        bool IsDone { get; }
        bool IsCancelled { get; }
        void Cancel();
    }
}

namespace Life.Unity.Model
{
    /// <summary>
    /// Core members are declared without bodies, and every member from A() down is a default
    /// implementation built only on those core members. Default interface members can be reached
    /// only through an IDisplayObject-typed reference, not through a variable of the implementing
    /// class.
    /// </summary>
    public interface IDisplayObject
    {
        event System.Action<IDisplayObject> BecameDirtyEvent;
        global::Common.Math.Vector3F Position { get; }
        float Rotation { get; }
        global::Common.Math.Vector3F Size { get; }
        global::Common.Math.Vector3F Center { get; }
        Transform Transform { get; }
        IUnityScene Scene { get; }
        bool IsValid { get; }
        void SetPosition(global::Common.Math.Vector3F position);
        void SetRotation(float rotation);
        void SetScene(IUnityScene scene);
        void Destroy();
        /// <summary>
        /// A(), A(position) and Set(position) are aliases. The first returns Position, and both
        /// setters call SetPosition, so they behave exactly like the core members.
        /// </summary>
        global::Common.Math.Vector3F A() { return Position; }
        void A(global::Common.Math.Vector3F position) { SetPosition(position); }
        void Set(global::Common.Math.Vector3F position) { SetPosition(position); }
        /// <summary>
        /// Despite its name, ParallaxPosition applies no parallax offset: reading it returns
        /// Position, and assigning it calls SetPosition.
        /// </summary>
        global::Common.Math.Vector3F ParallaxPosition { get { return Position; } set { SetPosition(value); } }
        global::Common.Math.Vector3F GetDimensions() { return Size; }
        /// <summary>
        /// Scale returns Size, the same value as GetDimensions. It does not read the Transform's
        /// localScale.
        /// </summary>
        global::Common.Math.Vector3F Scale { get { return Size; } }
        Transform C() { return Transform; }
        Transform Object { get { return Transform; } }
        /// <summary>
        /// Reads Transform.gameObject directly, so it depends on Transform being non-null and
        /// throws if it is not.
        /// </summary>
        GameObject GameObject { get { return Transform.gameObject; } }
        IUnityScene CurrentScene { get { return Scene; } set { SetScene(value); } }
        /// <summary>
        /// Both aliases add and remove handlers on BecameDirtyEvent itself. A handler added through
        /// PositionChanged can therefore be removed through OnTransformDirty, and one added through
        /// both runs twice per event.
        /// </summary>
        event System.Action<IDisplayObject> PositionChanged { add { BecameDirtyEvent += value; } remove { BecameDirtyEvent -= value; } }
        event System.Action<IDisplayObject> OnTransformDirty { add { BecameDirtyEvent += value; } remove { BecameDirtyEvent -= value; } }
    }

    public interface IUnityAudioManager
    {
        void PlaySound(string nameSound);
        void StartMusic();
        void StopMusic();
        bool IsPlayingMusic();
        void SetVolume(string category, float volume);
    }

    /// <summary>
    /// Mirrors the conversion methods of UnityEngine.Camera and adds zoom with its bounds. Callers
    /// can move and convert through this interface without holding the Camera.
    /// </summary>
    public interface IUnityCamera
    {
        Vector3 Position { get; set; }
        float Zoom { get; set; }
        float MinZoom { get; set; }
        float MaxZoom { get; set; }
        Ray ScreenPointToRay(Vector3 position);
        Vector3 ScreenToWorldPoint(Vector3 position);
        Vector3 WorldToScreenPoint(Vector3 position);
        Ray ViewportPointToRay(Vector3 position);
        Vector3 ViewportToWorldPoint(Vector3 position);
        Vector3 WorldToViewportPoint(Vector3 position);
        Vector3 ScreenToViewportPoint(Vector3 position);
        Vector3 ViewportToScreenPoint(Vector3 position);
    }

    /// <summary>
    /// Takes a camera and a proposed position and returns the position to use. The caller applies
    /// whatever it receives back.
    /// </summary>
    public interface IUnityCameraConstraint
    {
        Vector3 Constrain(Camera camera, Vector3 position);
    }

    /// <summary>
    /// Display objects are added and detached here, and CalculateDepth returns a float depth for a
    /// given object.
    /// </summary>
    public interface IUnityScene
    {
        void AppendDisplayObject(IDisplayObject displayObject);
        void DetachDisplayObject(IDisplayObject displayObject);
        float CalculateDepth(IDisplayObject displayObject);
    }

    /// <summary>
    /// Both Init and Load receive the facade. Completion and view events reach listeners through
    /// the three events, and RaiseEvent lets a caller push a ViewEventArguments value into the
    /// loader.
    /// </summary>
    public interface IUnityWindowContentLoader
    {
        I18nPlaceholders Placeholders { get; }
        UnityViewProxy Facade { get; }
        [System.Reflection.Obfuscation(Exclude = true)]
        event System.EventHandler<System.EventArgs> OnPreloadComplete;
        [System.Reflection.Obfuscation(Exclude = true)]
        event System.EventHandler<System.EventArgs> OnLoadComplete;
        [System.Reflection.Obfuscation(Exclude = true)]
        event System.EventHandler<ViewEventArguments> OnTriggerEvent;
        void RaiseEvent(ViewEventArguments arguments);
        [System.Reflection.Obfuscation(Exclude = true)]
        void Init(UnityViewProxy facade);
        void Load(UnityViewProxy facade);
        void Unload();
    }

    /// <summary>
    /// Loaded items arrive keyed by string, together with the object array the caller supplied, so
    /// one callback can serve several requests.
    /// </summary>
    public delegate void LoadCallback<T>(Dictionary<string, T> items, object[] args);

    public enum TileObjectBehaviourTreeEventType
    {
        Undefined,
        Focused,
        Unfocused,
        ViewStateChanged,
        ActionStateChanged,
        Selected
    }

    /// <summary>
    /// None = 0 is the default, so an unset action reads as None rather than as Open.
    /// </summary>
    public enum ViewEventAction
    {
        None,
        Open,
        Close,
        Back,
        SelectCategory,
        SelectItem,
        SelectOverview,
        Apply,
        Boost,
        Cancel,
        Edit,
        Rotate,
        Destruct,
        Inventory,
        TakeMeThere,
        Continue,
        Buy
    }
}

namespace Life.Unity.Model.Behaviour
{
    public interface IFacadeBehaviour
    {
        UnityViewProxy ViewProxy { get; }
    }

    public interface IViewBehaviour
    {
        global::Common.Mvc.IView View { get; }
    }
}

namespace Life.Unity.View
{
    /// <summary>
    /// Per-citizen behaviour hooks with an update tick that receives elapsed time as a float in
    /// seconds. The character data is exposed read-only.
    /// </summary>
    public interface ICitizenBehaviour
    {
        ViewCitizenData CharacterData { get; }
        void OnEnter();
        void OnExit();
        void OnLeave();
        void OnUpdate(float deltaSeconds);
    }

    public interface IIngameIcon
    {
        void Reset();
    }

    public interface ISpriteBehaviour
    {
        void OnAdded();
        void OnRemoved();
        void Reset();
        [System.Reflection.Obfuscation(Exclude = true)]
        void OnSelected(Transform selectedObject);
    }

    /// <summary>
    /// This and the following processor interfaces each declare one setter or a single-letter
    /// method. A view class can therefore implement any mix of them and take only the data kinds it
    /// handles.
    /// </summary>
    public interface IUnityBoostOfferItemsProcessor
    {
        [System.Reflection.Obfuscation(Exclude = true)]
        event System.Action<OfferItem, float> TriggerOfferUpdate;
        void SetOfferItems(ICollection<OfferItem> offers);
    }

    public interface IUnityChargeInvoiceProcessor
    {
        void SetChargeInvoice(ChargeDefinition.ChargeInvoice invoice);
    }

    public interface IUnityCustomDataProcessor
    {
        void A(ViewCustomDataSet dataSet);
    }

    public interface IUnityCustomOfferItemsProcessor
    {
        void SetCustomOfferItemModels(IEnumerable<OfferItem> offers);
    }

    public interface IUnityDataProcessor
    {
        void A(IDictionary<string, object> data);
    }

    public interface IUnityGeneralOfferItemsProcessor
    {
        void SetGeneralOfferItemModels(IEnumerable<OfferItem> offers);
    }

    public interface IUnityI18nPlaceholdersProcessor
    {
        void A(I18nPlaceholders placeholders);
    }

    public interface IUnityInvoiceOfferItemsProcessor
    {
        void SetInvoiceOfferItemModels(IEnumerable<OfferItem> offers);
    }

    /// <summary>
    /// Extends IDisposable, so a prompt instance should be disposed once it is no longer needed.
    /// </summary>
    public interface IUnityNativeDialogPromptReview : System.IDisposable
    {
        void Show(string title, string message);
    }

    public interface IUnityProduceOfferItemsProcessor
    {
        void SetProduceOfferItemsModel(IEnumerable<OfferItem> offers);
    }

    public interface IUnityPromptChargeDeficienciesProcessor
    {
        void SetDeficiencies(ICollection<ChargeDefinition.ChargeInvoice> invoices);
    }

    public interface IUnityPromptDefinitionsProcessor
    {
        void A(IEnumerable<RootDefinition> definitions);
    }

    public interface IUnityPromptItemsProcessor
    {
        void ProcessPromptItems(IEnumerable<RootItem> items);
    }

    public interface IUnityPromptOfferProcessor
    {
        /// <summary>
        /// item is optional with a null default. That default is compiled into each call site, so
        /// callers that omit it pass null.
        /// </summary>
        void Bind(OfferItem offer, RootItem item = null);
    }

    public interface IUnityPromptProcessor
    {
        void A(string message);
    }

    public interface IUnitySelectedObjectsProcessor
    {
        void SetSelectedObjectModels(IEnumerable<object> selectedObjects);
    }

    public interface IUnityUpgradeOfferItemsProcessor
    {
        void SetUpgradeOfferItemsModel(IEnumerable<OfferItem> offers);
    }
}

namespace LitJson
{
    /// <summary>
    /// States the JSON writer can be in while a value is written: inside an array or object, at a
    /// property name, or at a value.
    /// </summary>
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }

    internal delegate void ExporterFunc(object obj, JsonWriter writer);

    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    /// <summary>
    /// Combines IList, IOrderedDictionary and IDictionary, so one wrapper object can be used as a
    /// JSON array or as a JSON object. The Is flags together with GetJsonType and SetJsonType tell
    /// which role it currently holds.
    /// </summary>
    public interface IJsonWrapper : System.Collections.IList, System.Collections.Specialized.IOrderedDictionary, ICollection, IEnumerable, System.Collections.IDictionary
    {
        /// <summary>
        /// One flag for each JsonType except None, each paired with a typed getter and setter
        /// below.
        /// </summary>
        bool IsArray { get; }
        bool IsBoolean { get; }
        bool IsDouble { get; }
        bool IsInt { get; }
        bool IsLong { get; }
        bool IsObject { get; }
        bool IsString { get; }
        bool GetBoolean();
        double GetDouble();
        int GetInt();
        JsonType GetJsonType();
        long GetLong();
        string GetString();
        void SetBoolean(bool value);
        void SetDouble(double value);
        void SetInt(int value);
        void SetJsonType(JsonType type);
        void SetLong(long value);
        void SetString(string value);
        string ToJson();
        void ToJson(JsonWriter writer);
    }

    /// <summary>
    /// The non-generic importer and exporter delegates are internal and work on object. The generic
    /// forms are public and typed.
    /// </summary>
    internal delegate object ImporterFunc(object input);

    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    public enum JsonToken
    {
        None,
        ObjectStart,
        PropertyName,
        ObjectEnd,
        ArrayStart,
        ArrayEnd,
        Int,
        Long,
        Double,
        String,
        Boolean,
        Null
    }

    public enum JsonType
    {
        None,
        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }

    /// <summary>
    /// Starts at None = 65536. Every following member adds one, from Number = 65537 through True =
    /// 65538 up to Epsilon = 65554, so no token has a value below 65536.
    /// </summary>
    internal enum ParserToken
    {
        None = 65536,
        Number = 65537,
        True,
        False,
        Null,
        CharSeq,
        Char,
        Text,
        Object,
        ObjectPrime,
        Pair,
        PairRest,
        Array,
        ArrayPrime,
        Value,
        ValueRest,
        String,
        End,
        Epsilon
    }

    /// <summary>
    /// Keeps a reflected member, a field flag and a Type together as one value. Since it is a
    /// struct, each copy is independent.
    /// </summary>
    internal struct PropertyMetadata
    {
        public System.Reflection.MemberInfo Info;
        public bool IsField;
        public System.Type Type;
    }

    public delegate IJsonWrapper WrapperFactory();
}

namespace Prime31
{
    /// <summary>
    /// Plugin option enums with implicit values starting at 0. For this enum the default is None.
    /// </summary>
    public enum FacebookSessionDefaultAudience
    {
        None,
        OnlyMe,
        Friends,
        Everyone
    }
    public enum FacebookSessionLoginBehavior
    {
        SSO_ONLY,
        SSO_WITH_FALLBACK,
        SUPPRESS_SSO
    }
    public enum FlurryAdPlacement
    {
        BannerBottom,
        BannerTop,
        FullScreen
    }
    /// <summary>
    /// Male is listed first here, so default is Male. This is unlike SocialProfileGender, where the
    /// default is Unknown.
    /// </summary>
    public enum FlurryGender
    {
        Male,
        Female,
        Unknown
    }
    public enum TTSQueueMode
    {
        Flush,
        Add
    }
}

namespace SponsorPay
{

    /// <summary>
    /// Levels rise in order from Verbose = 0 to Fatal = 5, with Off = 6 placed last. A numeric
    /// comparison against a threshold therefore orders them by severity.
    /// </summary>
    public enum SPLogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        Off
    }
    /// <summary>
    /// Members are written in lowercase with underscores, and Enum.ToString returns exactly these
    /// spellings, such as three_g.
    /// </summary>
    public enum SPUserConnection
    {
        wifi,
        three_g
    }
    public enum SPUserEducation
    {
        other,
        none,
        high_school,
        in_college,
        some_college,
        associates,
        bachelors,
        masters,
        doctorate
    }
    public enum SPUserEthnicity
    {
        asian,
        black,
        hispanic,
        indian,
        middle_eastern,
        native_american,
        pacific_islander,
        white,
        other
    }
    public enum SPUserGender
    {
        male,
        female,
        other
    }
    public enum SPUserMaritalStatus
    {
        single,
        relationship,
        married,
        divorced,
        engaged
    }
    public enum SPUserSexualOrientation
    {
        straight,
        bisexual,
        gay,
        unknown
    }

    /// <summary>
    /// Handler type for a successful currency response, receiving the response object as its only
    /// argument.
    /// </summary>
    public delegate void SuccessfulCurrencyResponseReceivedHandler(SuccessfulCurrencyResponse response);
}
