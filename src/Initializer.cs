/*
 * Starts the game on top of the Unity loader: it builds the modules, registers the view mediators,
 * moves start-up along in a coroutine and sends shutdown notifications when the app quits. The
 * loader calls Init, then OnAwake, then OnLoad. OnLoad starts InitLoad, which runs InitModule,
 * SetupModel and InitLoader in that order. It then waits for the remote startup callback to set
 * remoteInitialized, loads saved progress through a behaviour actor, queues the remote setup
 * notifications and loads the mediator group. OnLoaded then sets up the camera, tutorial and
 * promotions, and OnViewLoaded sends the startup notifications. Fields such as payment, cloud and
 * progressPromptHandler are filled while loading and read later by handlers and closures
 * registered along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CastleLife.Model.Behaviour;
using CastleLife.View;
using Common.Math;
using Common.Mvc;
using Life;
using Life.Controller;
using Life.Controller.Behaviour;
using Life.Controller.Module;
using Life.Model;
using Life.Unity;
using Life.Unity.Application;
using Life.Unity.Common.Mvc;
using Life.Unity.Common.Resource;
using Life.Unity.Common.Worker;
using Life.Unity.Controller.Module;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Life.Unity.View;
using Prime31;
using u = UnityEngine;
using GameControllerModule = Life.Controller.Module;

/// <summary>
/// Loader brick whose overridden hooks the loader calls through the app lifecycle; the private
/// methods below are reached only from those hooks, from the InitLoad coroutine, or as callbacks
/// handed to modules and mediators.
/// </summary>
public sealed class Initializer : UnityLoaderBrickBase
{
	/// <summary>
	/// Group key used to register every mediator in SetupModel, load them in InitLoad, dispose them
	/// in OnShutdown and finish them in OnLoaded; OnLoaded ignores any other group.
	/// </summary>
	public static readonly string MediatorGroupName = "Load";
	
	private UnityLoader unityLoader;
	private I18nManager i18nManager;
	/// <summary>
	/// Set on the first failed progress validation so the backup-support notification goes out at
	/// most once for this instance.
	/// </summary>
	private bool backupedProgressOnLoad;
	
	/// <summary>
	/// Two pools run on the loader's MonoBehaviour. The behaviour pool goes to BehaviourModule and
	/// is coordinated each active frame. The resource pool goes to UnityResourceManager. Both get
	/// their delta time from view update handlers registered at the end of InitLoad.
	/// </summary>
	private UnityCoroutineWorkerPool behaviourWorkerPool;
	private UnityCoroutineWorkerPool resourceWorkerPool;

	private IPaymentImplementor payment;
	private ICloudStorageImplementor cloud;
	private ProgressBehaviourActor progressBehaviourActor;
	private UnityWindowManager windowManager;
	
	/// <summary>
	/// Written by Handler when the remote startup callback reports success; InitLoad polls it every
	/// 0.2 seconds and goes no further until it is true.
	/// </summary>
	private bool remoteInitialized;
	private Config config;
	private DefinitionManager definitionManager;
	
	/// <summary>
	/// Created in InitLoad after SetupModel has run, yet the closures built in SetupModel use it;
	/// they read the field when they are invoked, so they must not fire before InitLoad assigns it.
	/// </summary>
	private CastleLife.Controller.ProgressPromptHandler progressPromptHandler;

	/// <summary>
	/// Runs before OnAwake, so config and i18nManager are ready for every later hook and for
	/// InitModule.
	/// </summary>
	public override void Init(UnityLoader loader)
	{
		config = Config.GetInstance(loader.ApplicationContext);
		
		unityLoader = loader;
		i18nManager = loader.I18nManager;

		// With PreventSleep on, the screen is told never to dim or sleep while the app runs.
		if(config.Application.PreventSleep)
		{
			u.Screen.sleepTimeout = u.SleepTimeout.NeverSleep;
		}
	}

	/// <summary>
	/// Builds both worker pools here, so they exist before OnLoad starts the coroutine and before
	/// OnActiveUpdate first calls Coordinate.
	/// </summary>
	public override void OnAwake()
	{
		behaviourWorkerPool = new UnityCoroutineWorkerPool(unityLoader.MonoBehaviour, UnityCoroutineWorkerPool.WaitStrategyType.NULL);
		// SetLimit comes before Reset on both pools. The behaviour pool gets 25 for both limits;
		// the resource pool gets 0 and 25.
		behaviourWorkerPool.SetLimit(25, 25);
		behaviourWorkerPool.Reset();
		
		resourceWorkerPool = new UnityCoroutineWorkerPool(unityLoader.MonoBehaviour, UnityCoroutineWorkerPool.WaitStrategyType.NULL);
		resourceWorkerPool.SetLimit(0, 25);
		resourceWorkerPool.Reset();
	}

	/// <summary>
	/// Loading runs as a coroutine so that InitLoad can yield between steps and wait on remote and
	/// progress callbacks without blocking the frame.
	/// </summary>
	public override void OnLoad()
	{
		unityLoader.MonoBehaviour.StartCoroutine(InitLoad());
	}
	
	/// <summary>
	/// Only the behaviour pool is coordinated here; the resource pool is driven by UpdateDeltaTime,
	/// which InitLoad registers at its end.
	/// </summary>
	public override void OnActiveUpdate(float deltaTime)
	{
		behaviourWorkerPool.Coordinate();
	}

	/// <summary>
	/// Sends a save notification with default fields on pause; OnQuit instead sets ForceSave to
	/// false explicitly.
	/// </summary>
	public override void OnPause()
	{
		unityLoader.Mvc.GetController().SendNotification(new ProgressSaveNotification());
	}

	public override void OnShutdown()
	{
		unityLoader.DisposeMediators(unityLoader.Mvc, MediatorGroupName);
	}

	/// <summary>
	/// Order matters: the save, progress shutdown and payment shutdown notifications go out while
	/// the worker pools still exist, and the pools are disposed last.
	/// </summary>
	public override void OnQuit()
	{
		unityLoader.Mvc.GetController().SendNotification(new ProgressSaveNotification{ForceSave = false});
		unityLoader.Mvc.GetController().SendNotification(new ProgressShutdownNotification());
		unityLoader.Mvc.GetController().SendNotification(new PaymentShutdownNotification());

		behaviourWorkerPool.Dispose();
		resourceWorkerPool.Dispose();
	}

	/// <summary>
	/// Each stage sits in its own try block because C# does not allow yield return inside a try
	/// with a catch; a failure logs or reports and then ends the coroutine with yield break, so
	/// later stages never run. The first two stages only log errors. From InitLoader on, errors go
	/// to Game.HandleError with ErrorSource.Start.
	/// </summary>
	private IEnumerator InitLoad()
	{
		// InitModule must come first: SetupModel reads payment, cloud and the view proxy's window
		// manager, which are all set up there.
		try {
			InitModule();
		}
		catch(Exception err) {
			Log.Error("InitModule failed.", err);
			yield break;
		}

		// Forces a full collection, then yields 0.1 seconds before the next heavy stage; the same
		// pattern repeats between later stages.
		GC.GetTotalMemory(true);
		yield return new u.WaitForSeconds(0.1f);

		try {
			SetupModel();
		}
		catch(Exception err) {
			Log.Error("SetupModel failed.", err);
			yield break;
		}

		GC.GetTotalMemory(true);
		yield return new u.WaitForSeconds(0.1f);

		// Sends RemoteStartupNotification with Handler as its callback. A failed start is retried
		// through a native dialog, so the loop below can wait for several attempts.
		try {
			InitLoader();
		}
		catch(Exception err) {
			(unityLoader as Game).HandleError(UnityLoader.ErrorSource.Start, err);
			yield break;
		}

		// Blocks the rest of loading until Handler(true) has run; if the player picks Negative in
		// the retry dialog the loader shuts down instead, and this loop never ends on its own.
		while(!remoteInitialized)
		{
			yield return new u.WaitForSeconds(0.2f);
		}

		// Apple cloud is checked before Google storage here. If neither is enabled, the prompt
		// handler gets an empty dialog text key.
		string dialogText = string.Empty;
		if(config.Apple.Cloud.Enabled)
		{
			dialogText = "PROGRESS_ACCESS_CLOUD_IOS";
		}
		else if(config.Google.GameServices.Storage.Enabled)
		{
			dialogText = "PROGRESS_ACCESS_CLOUD_ANDROID";
		}
		// From here on, the closures set up in SetupModel that call progressPromptHandler can
		// work.
		progressPromptHandler = new CastleLife.Controller.ProgressPromptHandler(unityLoader, dialogText);
		// Gives the progress proxy AddProgressBehaviourHandler as its prompt callback, which
		// forwards each prompt to progressPromptHandler; this is done before progress is loaded.
		unityLoader.Mvc.Proxy<ProgressProxy>().A(AddProgressBehaviourHandler);

		// The same actor is reused later by RegisterProgressCloud, so both the load and the cloud
		// register behaviours run against this cloud implementor.
		progressBehaviourActor = new ProgressBehaviourActor(cloud);
		unityLoader.Mvc.GetController().SendNotification(new BehaviourFireEventUnregisteredNotification
		                                    {
		                                    	BehaviourActor = progressBehaviourActor,
			                                    BehaviourContainer = new ProgressLoadBehaviour()
		                                    });

		// Checks the actor once per frame until the ProgressLoadBehaviour fired above reports
		// completion; its exception, if any, is checked next.
		while(!progressBehaviourActor.IsCompleted())
		{
			yield return new u.WaitForEndOfFrame();
		}

		// A stored exception from the load behaviour stops start-up through HandleError, just as a
		// thrown one would.
		if(progressBehaviourActor.Exception != null)
		{
			(unityLoader as Game).HandleError(UnityLoader.ErrorSource.Start, progressBehaviourActor.Exception);
			yield break;
		}

		// The fetch loading step is registered before SetupRemote queues its own steps, so the
		// loader tracks them in that order.
		try {
			unityLoader.RegisterLoadingStep(typeof(ProgressFetchNotification));

			SetupRemote();
		}
		catch(Exception err) {
			(unityLoader as Game).HandleError(UnityLoader.ErrorSource.Start, err);
			yield break;
		}

		// Waits half a second after the remote setup notifications have been sent and before
		// collecting and loading the mediators.
		yield return new u.WaitForSeconds(0.5f);

		GC.GetTotalMemory(true);

		// Loads every mediator that SetupModel registered under MediatorGroupName; the loader then
		// reports the group through OnLoaded.
		try {
			unityLoader.LoadMediators(MediatorGroupName);
		}
		catch(Exception err) {
			Log.Error("LoadMediators failed.", err);
			yield break;
		}

		GC.GetTotalMemory(true);
		yield return new u.WaitForSeconds(0.1f);

		// Attached last, once the mediators are loaded: the resource pool follows the view update
		// handler and the behaviour pool the view late update handler.
		unityLoader.ViewUpdateHandler.Register(resourceWorkerPool.UpdateDeltaTime);
		unityLoader.ViewLateUpdateHandler.Register(behaviourWorkerPool.UpdateDeltaTime);
	}

	/// <summary>
	/// Builds the managers and modules from config and adds them to the loader. The order of
	/// AddModule calls is the order the loader receives them. Sets the payment, cloud,
	/// windowManager and definitionManager fields used later.
	/// </summary>
	private void InitModule()
	{
		// Quality settings are applied before the resource manager asks UnityConfig for the
		// graphic quality suffix.
		UnityConfig.SetQualitySettings(config.Resources.Resolutions);

		// The analytics endpoint URI is built from the configured scheme, host and port; the same
		// three values build the URI for the IxdeRix social network further down.
		unityLoader.AddModule(new RemoteModule(unityLoader.Mvc, PlayerProxy.ID,
			unityLoader.ViewUpdateHandler,
			unityLoader.SettingManager,
			new UriBuilder(config.Online.Analytics.Scheme, config.Online.Analytics.Host, config.Online.Analytics.Port).Uri,
			config.Online.Analytics.PublicKey,
			unityLoader.Version,
			i18nManager.Lang,
			unityLoader.ApplicationContext.GetUniqueId()
			));

		// Picks at most one payment implementor, in this order: Google, Amazon, Apple, then the
		// SMS package. If none matches, payment stays null, no PaymentModule is added and
		// SetupModel registers no SMS payment mediator.
		if(config.Google.Payment.Enabled)
		{
			payment = new UnityGooglePayment(null);
		}
		else if(config.Amazon.Payment.Enabled)
		{
			payment = new UnityAmazonPayment();
		}
		else if(config.Apple.Payment.Enabled)
		{
			payment = new UnityApplePayment();
		}
		else if(config.Package ==  Config.Packages.GalrotroPeldador)
		{
			string ConsumerKey = "YOUR_CONSUMER_KEY";
			string ConsumerSecret = "YOUR_CONSUMER_SECRET";

			// Each product holds an integer id, a code and a price label. The list keeps the order
			// the products are added, which is not sorted by id.
			var products = new List<UnityPixtelSmsPayment.Product>();
			products.Add(new UnityPixtelSmsPayment.Product (4, "L0059SG00201", "0,50 EUR"));
			products.Add(new UnityPixtelSmsPayment.Product (5, "L0059SG00202", "1,00 EUR"));
			products.Add(new UnityPixtelSmsPayment.Product (6, "L0059SG00203", "1,50 EUR"));
			products.Add(new UnityPixtelSmsPayment.Product (1, "L0059SG00001", "0,99 EUR"));
			products.Add(new UnityPixtelSmsPayment.Product (2, "L0059SG00002", "1,99 EUR"));
			products.Add(new UnityPixtelSmsPayment.Product (3, "L0059SG00003", "2,99 EUR"));
			products.Add(new UnityPixtelSmsPayment.Product (7, "L0059SG00101", "4,00 EUR"));
			products.Add(new UnityPixtelSmsPayment.Product (8, "L0059SG00102", "6,00 EUR"));
			products.Add(new UnityPixtelSmsPayment.Product (9, "L0059SG00103", "8,00 EUR"));
			products.Add(new UnityPixtelSmsPayment.Product (11, "L0059SG00301", "13,00 EUR"));
			products.Add(new UnityPixtelSmsPayment.Product (10, "L0059SG00401", "18,00 EUR"));

			payment = new UnityPixtelSmsPayment(ConsumerKey, ConsumerSecret, products);
		}

		// Asset bundles are read through a local loader from the manifest path and loaded on the
		// resource worker pool; the suffix picks the bundle variant for the current graphic
		// quality.
		UnityResourceManager resourceManager =
			new UnityResourceManager(
				new UnityLocalAssetBundleLoader(
					Life.Unity.Application.UnityConfig.ASSET_BUNDLE_MANIFEST_FILE_PATH),
				resourceWorkerPool);
		resourceManager.AssetBundleSuffix = UnityConfig.GetGraphicQualitySuffix();

		UnityRepresentationManager representationManager = new UnityRepresentationManager();

		// The window manager is stored in a field because OnLoaded later changes its orthographic
		// size after the display metrics are refreshed.
		windowManager = new UnityWindowManager(resourceManager, unityLoader.InputHandler, UnityConfig.GetOrtographicSize(), Family.ASPECT_RATIO_SIZES, Family.RESOLUTION_SCALE_SIZES);

		// Wraps the main camera with a fixed rectangle constraint and two limits; 16 is also the
		// second argument to SetCameraDistanceOffset in OnLoaded.
		UnityCameraManager cameraManager = new UnityCameraManager(
			new UnityCamera(u.Camera.main, new UnityCameraConstraintStaticRect(new u.Vector2(-72f, 15f), new u.Vector2(77f, -85f)), 8f, 16f));

		// The package enum is cast to uint to choose the definition set, which ItemManager and the
		// view module are then built on.
		definitionManager = UnityBootstrap.CreateDefinitionManager((uint)config.Package);

		ItemManager itemManager = new ItemManager(definitionManager);

		UnityAudioToolkitManager audioToolkitManager = new UnityAudioToolkitManager();

		TransactionManager transactionManager = UnityBootstrap.CreateTransactionManager();
		
		// The progress config is keyed by the app version code.
		ProgressConfig progressConfig = new ProgressConfig(unityLoader.Version.Code);

		// With encryption on, the primary key and IV pair is always added first. The fallback pair
		// is added second, and only when both its key and its IV are non-empty; one empty value
		// skips the whole pair.
		if(config.Progress.Encrypt)
		{
			progressConfig.AddEncryptionPair(config.Progress.EncryptKey, config.Progress.EncryptIv);

			if(!string.IsNullOrEmpty(config.Progress.EncryptKeyFallback) && !string.IsNullOrEmpty(config.Progress.EncryptIvFallback))
			{
				progressConfig.AddEncryptionPair(config.Progress.EncryptKeyFallback, config.Progress.EncryptIvFallback);
			}
		}

		// Google storage is checked before Apple cloud here. If neither is enabled, cloud stays
		// null and that null is passed to CloudProgressIO and later to ProgressBehaviourActor.
		if(config.Google.GameServices.Storage.Enabled)
		{
			cloud = new GooglePlayGamesService(unityLoader.SettingManager, OnCloudOperationCompleteHandler, null);
		}
		else if(config.Apple.Cloud.Enabled)
		{
			cloud = new AppleCloudStorage(unityLoader.SettingManager);
		}

		// Progress goes through three IO paths: the file system under the persistent data path,
		// the remote proxy, and the cloud implementor. The file system path also takes 4, 2 and
		// the backup-support flag from Config.
		ProgressManager progressManager = new ProgressManager(
			progressConfig,
			unityLoader.SettingManager,
			new FileSystemProgressIO(
				4,
				2,
				unityLoader.ApplicationContext.GetPersistentDataPath(),
				Config.ProgressBackupSupport),
			new RemoteProgressIO(unityLoader.Mvc.Proxy<RemoteProxy>()),
			new CloudProgressIO(cloud));
		// Validation fails when CheckProgressProgressBackupSupport returns false, that is, when
		// more than one item of definition 110 exists.
		progressManager.ValidatingProgressContent += CheckProgressProgressBackupSupport;
		// The handler reads the inherence value of resource 14, 0 when none is held.
		progressManager.CalculatingProgressValue += (progressItemManager) => progressItemManager.Inherence().GetValueOrDefault(14u);
		// The progress manager type is registered as a loading step with the extra true flag.
		unityLoader.RegisterLoadingStep(progressManager.GetType(), true);

		// The player module gets a clock that returns UTC ticks, in 100 ns units, along with the
		// value 100.
		unityLoader.AddModule(new PlayerModule(unityLoader.Mvc, 
		                                       itemManager, 
		                                       unityLoader.ViewUpdateHandler, 
		                                       transactionManager, 
		                                       () => DateTime.UtcNow.Ticks,
		                                       100u));

		// Bundles the view-side managers built above; SetupModel later reaches the window manager
		// through UnityViewProxy.
		UnityViewModule unityViewModule = new UnityViewModule(
			unityLoader.Mvc,
			unityLoader.ApplicationContext,
			unityLoader.ViewLateUpdateHandler,
			resourceManager,
			definitionManager,
			itemManager,
			i18nManager,
			representationManager,
			windowManager,
			cameraManager,
			unityLoader.SettingManager,
			audioToolkitManager
			);
		unityLoader.AddModule(unityViewModule);
		// The shutdown handler given here is SetupModelDone, which saves progress and marks the
		// loader as shutting down.
		unityViewModule.OnShutdown += SetupModelDone;

		// The gameplay modules below are keyed to PlayerProxy.ID, just like the remote, payment,
		// offer, progress and character modules.
		unityLoader.AddModule(new PlayfieldModule(unityLoader.Mvc, PlayerProxy.ID));
		unityLoader.AddModule(new QuestModule(unityLoader.Mvc, PlayerProxy.ID));
		unityLoader.AddModule(new DemandModule(unityLoader.Mvc, PlayerProxy.ID));
		unityLoader.AddModule(new FortuneWheelModule(unityLoader.Mvc, PlayerProxy.ID));

		// PaymentModule is added only when the chain above set payment.
		if(payment != null)
		{
			unityLoader.AddModule(new PaymentModule(unityLoader.Mvc, PlayerProxy.ID, payment));
		}

		// Facebook is added before IxdeRix when both are enabled, so the list order follows that.
		List<ISocialNetworkImplementor> socialNetworks = new List<ISocialNetworkImplementor>();

		// AppUrl is a format string; the current language is put into it as argument {0}.
		if(config.Plugins.Facebook.Enabled)
		{
			socialNetworks.Add(new UnityFacebookSocialNetwork(
					config.Plugins.Facebook.AppId, string.Format(config.Plugins.Facebook.AppUrl, i18nManager.Lang),
					config.Plugins.Facebook.IconUrl,
					i18nManager.GetValue(Config.Localization.FrontEnd.FACEBOOK_WF_MSG),
					false
					));
		}

		if(config.Plugins.IxdeRix.Enabled)
		{
			socialNetworks.Add(new UnityIxdeRixSocialNetwork(
				                   new UriBuilder(config.Online.Analytics.Scheme, config.Online.Analytics.Host, config.Online.Analytics.Port).Uri,
				                   unityLoader.SettingManager,
				                   i18nManager.GetValue(Config.Localization.IxdeRix.ERROR_REPORT_RESULT),
				                   i18nManager.GetValue(Config.Localization.IxdeRix.ERROR_REPORT_REPLY),
				                   i18nManager.GetValue(Config.Localization.FrontEnd.POPUP_FRIENDS_TITLE),
				                   i18nManager.GetValue(Config.Localization.FrontEnd.POPUP_FRIENDS_ADD)
				                   ));
		}

		// SocialModule is skipped entirely when no network is enabled, rather than being given an
		// empty list.
		if(0 < socialNetworks.Count)
		{
			unityLoader.AddModule(new SocialModule(unityLoader.Mvc, unityLoader.ViewUpdateHandler, null, socialNetworks));
		}

		unityLoader.AddModule(new OfferModule(unityLoader.Mvc, PlayerProxy.ID));
		unityLoader.AddModule(new ProgressModule(unityLoader.Mvc, PlayerProxy.ID, progressManager));
		unityLoader.AddModule(new BehaviourModule(unityLoader.Mvc, behaviourWorkerPool));
		unityLoader.AddModule(new CharacterModule(unityLoader.Mvc, PlayerProxy.ID));
	}

	/// <summary>
	/// Registers all load-group mediators and sets up the windows and scenes they share. It relies
	/// on InitModule having run, because it reads the view proxy's window manager and the payment
	/// field.
	/// </summary>
	private void SetupModel()
	{
		// Sets the global isometric transform with arguments 2 and 1 before any mediator that uses
		// it is created.
		UnityConfig.IsometricTransform = new IsometricTransformation(2, 1);

		// The performance class comes from the core count: 0 or 1 gives SLOW, 2 gives MEDIUM, and
		// 4 or 8 give FAST.
		int numberOfCores = u.SystemInfo.processorCount;
		if (numberOfCores <= 1)
			UnityConfig.SystemPerformance = UnityConfig.SystemPerformanceType.SLOW;
		else if (numberOfCores == 2)
			UnityConfig.SystemPerformance = UnityConfig.SystemPerformanceType.MEDIUM;
		else
			UnityConfig.SystemPerformance = UnityConfig.SystemPerformanceType.FAST;

		// These lists collect the window elements handed to view components. The factory lambdas
		// below call ToArray when they run, so every Add in this method must happen before those
		// factories are invoked.
		List<UnityWindowElement> cameraMovementElements = new List<UnityWindowElement>();
		List<UnityWindowElement> cameraFocusElements = new List<UnityWindowElement>();
		List<UnityWindowElement> playfieldElements = new List<UnityWindowElement>();
		List<UnityWindowElement> tileObjectElements = new List<UnityWindowElement>();
		List<UnityWindowElement> iconElements = new List<UnityWindowElement>();

		// This is the window manager built in InitModule, reached through the view proxy.
		UnityWindowManager manager = unityLoader.Mvc.Proxy<UnityViewProxy>().WindowManager;

		// The game window element goes into four lists, so the camera, playfield, tile-object and
		// icon view components all receive it.
		manager.AddWindowSize(Family.WINDOW_GAME, null);
		cameraMovementElements.Add(manager.FindElement(Family.WINDOW_GAME));
		playfieldElements.Add(manager.FindElement(Family.WINDOW_GAME));
		tileObjectElements.Add(manager.FindElement(Family.WINDOW_GAME));
		iconElements.Add(manager.FindElement(Family.WINDOW_GAME));

		// This is the only window registered with a second name argument, the game window, passed
		// before the null.
		manager.AddWindowSize(Family.WINDOW_PLAYFIELD, Family.WINDOW_GAME, null);

		manager.AddWindowSize(Family.WINDOW_LOBBY, null);
		UnityWindowElement windowLobby = manager.GetElement(Family.WINDOW_LOBBY);
		cameraMovementElements.Add(manager.FindElement(Family.WINDOW_LOBBY));
		// Lobby, edit-select and edit windows are set to VisibilityType.Single; windowEditSelect
		// is also passed to the offer, place and HUD tool mediators.
		windowLobby.SetVisibility(UnityWindowElement.VisibilityType.Single);

		manager.AddWindowSize(Family.WINDOW_EDIT_SELECT, null);
		UnityWindowElement windowEditSelect = manager.GetElement(Family.WINDOW_EDIT_SELECT);
		cameraMovementElements.Add(manager.FindElement(Family.WINDOW_EDIT_SELECT));
		tileObjectElements.Add(manager.FindElement(Family.WINDOW_EDIT_SELECT));
		windowEditSelect.SetVisibility(UnityWindowElement.VisibilityType.Single);

		manager.AddWindowSize(Family.WINDOW_EDIT, null);
		UnityWindowElement windowEdit = manager.GetElement(Family.WINDOW_EDIT);
		windowEdit.SetVisibility(UnityWindowElement.VisibilityType.Single);

		manager.AddWindowSize(Family.WINDOW_SPLASH, null);
		manager.AddWindowSize(Family.WINDOW_MAIN, null);
		manager.AddWindowSize(Family.WINDOW_OVERLAY, null);
		
		manager.AddWindowSize(Family.WINDOW_CAMPAIGN, null);
		manager.AddWindowSize(Family.WINDOW_CAMPAIGN_BACKGROUND, null);
		manager.AddWindowSize(Family.WINDOW_FOCUS, null);
		// Only the campaign background element is given to the camera focus view component.
		cameraFocusElements.Add(manager.FindElement(Family.WINDOW_CAMPAIGN_BACKGROUND));

		// Four scenes are built, each with its own FloatRange and a second float. playfieldScene
		// is shared by most of the world mediators below; the others are used by the edit view and
		// the icon view.
		UnitySceneDefault playfieldScene = new UnitySceneDefault(new FloatRange(0f, 3600f), 10f);
		UnitySceneDefault editScene = new UnitySceneDefault(new FloatRange(-0.5f, -0.4f), 0.01f);
		UnitySceneDefault rewardIconsScene = new UnitySceneDefault(new FloatRange(-2f, -1f), 0.001f);
		UnitySceneDefault statusIconsScene = new UnitySceneDefault(new FloatRange(-4f, -2f), 0.001f);

		// Maps six building front assets to the single ASSET_FRONT asset. Dictionary.Add throws on
		// a duplicate key, so each key constant must be distinct.
		Dictionary<string, string> meshLutEntries = new Dictionary<string, string>();
		meshLutEntries.Add(Family.ASSET_FRONT_OF_BARRACK, Family.ASSET_FRONT);
		meshLutEntries.Add(Family.ASSET_FRONT_OF_RESEARCH_CENTER, Family.ASSET_FRONT);
		meshLutEntries.Add(Family.ASSET_FRONT_OF_POWER_FACTORY, Family.ASSET_FRONT);
		meshLutEntries.Add(Family.ASSET_FRONT_OF_DRILLSITE, Family.ASSET_FRONT);
		meshLutEntries.Add(Family.ASSET_FRONT_OF_FIRESTATION, Family.ASSET_FRONT);
		meshLutEntries.Add(Family.ASSET_FRONT_OF_PORT_AUTHORITY, Family.ASSET_FRONT);
		UnityTileObjectRepresentationFactory.SetAssetMapping(meshLutEntries);

		// Mediators are registered in the order they appear; all go into MediatorGroupName and are
		// loaded together by InitLoad.
		TradingPostMediator tradingPostMediator = new TradingPostMediator(playfieldScene, unityLoader.InputHandler);
		unityLoader.RegisterMediator(tradingPostMediator, MediatorGroupName);

		BirdsMediator birdsMediator = new BirdsMediator(playfieldScene);
		unityLoader.RegisterMediator(birdsMediator, MediatorGroupName);

		FortuneWheelMediator fortuneWheelMediator = new FortuneWheelMediator(Family.ASSET_FORTUNE_WHEEL_BG, Family.ASSET_FORTUNE_WHEEL_ARROW, Family.ASSET_FORTUNE_WHEEL_CENTER, playfieldScene, Life.Model.Family.OfferProduce, Life.Model.Family.OfferBoostProduce, unityLoader.InputHandler);
		unityLoader.RegisterMediator(fortuneWheelMediator, MediatorGroupName);
		
		unityLoader.RegisterMediator(new AutobotMediator(), MediatorGroupName);
		
		// A null iTunes app id becomes an empty string before it is passed on with -1.
		unityLoader.RegisterMediator(new MigrationMediator(config.Apple.ITunesAppId ?? string.Empty,-1), MediatorGroupName);
		unityLoader.RegisterMediator(new SystemReminderMediator(new UnityServiceReminder()), MediatorGroupName);

		if(config.Plugins.SponsorPay.Enabled)
		{
			unityLoader.RegisterMediator(
				new SponsorPayMediator(new UnityAdvertisementSponsorPay(config.Plugins.SponsorPay.AppId, unityLoader.ApplicationContext.GetUniqueId(), config.Plugins.SponsorPay.SecurityToken), unityLoader.ViewUpdateHandler), 
				MediatorGroupName);
		}

		if(config.Plugins.Tapjoy.Enabled)
		{
			unityLoader.RegisterMediator(
				new TapjoyMediator(new UnityAdvertisementTapjoy(config.Plugins.Tapjoy.AppId, config.Plugins.Tapjoy.SecretKey)),
				MediatorGroupName);
		}

		// The video ad mediator needs both the plugin flag and a mobile backend reported by
		// HasBackendForMobile.
		if(config.Plugins.Gan.Enabled && VideoAdMediator.HasBackendForMobile(Family.GAN_CONFIG_BACKEND_MOBILE))
		{
			unityLoader.RegisterMediator(new VideoAdMediator(config.Plugins.Gan.PublisherId, unityLoader.ViewUpdateHandler, Family.ASSET_VIDEO_AD_DIALOG, Family.ASSET_VIDEO_AD_BUTTON), MediatorGroupName);
		}

		if(config.Plugins.Peldador.Enabled)
		{
			unityLoader.RegisterMediator(new PeldadorMediator(), MediatorGroupName);
		}

		// The type test keys off the payment picked in InitModule, so this mediator appears only
		// when the SMS package set payment.
		if(payment is UnityPixtelSmsPayment)
		{
			unityLoader.RegisterMediator(new PixtelSmsPaymentMediator((UnityPixtelSmsPayment) payment, delegate(IUnityModuleMediator _unityModuleMediator) { return new PixtelSmsPaymentViewComponent(_unityModuleMediator, Family.ASSET_SMS_DIALOG); }), MediatorGroupName);
		}

		if(config.Online.Analytics.TrackMeters)
		{
			unityLoader.RegisterMediator(new AnalyticsMetersMediator(), MediatorGroupName);
		}
		
		// With Google storage enabled, the progress mediator gets a download action that sends the
		// meta through progressPromptHandler to ProgressMetaHandler; otherwise the action is null.
		System.Action<ProgressMeta> downloadAction = null;
		if(config.Google.GameServices.Storage.Enabled)
		{
			downloadAction = delegate(ProgressMeta _progressMeta)
			                 {
			                 	progressPromptHandler.A(ProgressMetaHandler, _progressMeta);
			                 };
		}
		unityLoader.RegisterMediator(new UnityProgressMediator(Family.ASSET_PROGRESS_DIALOG, unityLoader.ViewUpdateHandler, downloadAction), MediatorGroupName);
		
		unityLoader.RegisterMediator(new UnityAccountMediator(new [] {Life.Model.SocialNetwork.IxdeRix}), MediatorGroupName);

		unityLoader.RegisterMediator(new CampaignHudMediator(), MediatorGroupName);
		
		var campaignConfigurations = new List<CampaignAmbassadorMediator.CampaignConfiguration>();
		campaignConfigurations.Add(new CampaignAmbassadorMediator.CampaignConfiguration{CampaignDefinitionId = 9181u, AmbassadorAsset = Family.ASSET_CAMPAIGN_AMBASSADOR_RABBIT, AmbassadorPosition = new Vector3F(-3f, 0f, -11f), UIAsset = Family.ASSET_CAMPAIGN_UI_RABBIT});
		unityLoader.RegisterMediator(new CampaignAmbassadorMediator(playfieldScene, unityLoader.InputHandler, campaignConfigurations), MediatorGroupName);
		
		// Each view factory turns its element list into an array when it is called, not when it is
		// registered.
		unityLoader.RegisterMediator(new UnityCameraMediator(mediator => new UnityCameraViewComponent(mediator, cameraMovementElements.ToArray())), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityCameraFocusMediator(mediator => new UnityCameraFocusViewComponent(mediator, cameraFocusElements.ToArray())), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityPlayfieldMainMediator(mediator => new UnityPlayfieldMainViewComponent(mediator, playfieldElements.ToArray(), new FloatRange(3661f, 3662f)), new DefaultPlayfieldBehaviour()), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityPlayfieldRewardMediator(new UnityPlayfieldRewardSvgViewComponent(Family.ASSET_REWARD_EFFECT, new Vector3F(0f, -1.5f, 0f))), MediatorGroupName);
		unityLoader.RegisterMediator(new IngameEffectsMediator(
			new IngameEffectsViewComponent(unityLoader.Mvc.Proxy<UnityViewProxy>(), playfieldScene), 
			unityLoader.ViewUpdateHandler), 
			MediatorGroupName);
		unityLoader.RegisterMediator(new UnityIngameIconMediator(mediator => new UnityIngameIconViewComponent(mediator, statusIconsScene, rewardIconsScene, iconElements.ToArray()), unityLoader.ViewUpdateHandler, new DefaultIngameIconsBehaviour()), MediatorGroupName);
		
		unityLoader.RegisterMediator(new UnityTileObjectMainMediator(mediator => new UnityTileObjectMainViewComponent(mediator, playfieldScene, tileObjectElements.ToArray()), delegate(IUnityModuleMediator mediator) { return new UnityTileObjectBehaviourTreesViewComponent(); }), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityTileObjectOfferMediator(delegate(IUnityModuleMediator _unityModuleMediator) { return new UnityTileObjectOfferViewComponent(_unityModuleMediator); }, windowEditSelect, Family.WINDOW_EDIT_SELECT, new DefaultTileObjectsOfferBehaviour()), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityTileObjectPlaceMediator(windowEditSelect, Family.WINDOW_EDIT_SELECT), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityTileObjectEditMediator(mediator => new UnityTileObjectEditViewComponent(mediator, windowEdit, Family.WINDOW_EDIT, editScene, new FloatRange(0f, 3605f))), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityTileObjectOptionMediator(), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityHudToolMediator(mediator => new UnityHudToolViewComponent(mediator, windowEditSelect, Family.WINDOW_EDIT_SELECT), new DefaultTileObjectsToolBehaviour()), MediatorGroupName);

		unityLoader.RegisterMediator(new UnityHudMainMediator((mediator, item) => new UnityHudMainViewComponent(mediator, item, config.Online.Web.MobileHomepage)), MediatorGroupName);
		
		unityLoader.RegisterMediator(new UnityShopMediator((shopMediator, category, inherenceDefinition) => new UnityPopupShopOverviewViewComponent(shopMediator, category, inherenceDefinition), (shopMediator, category) => new UnityPopupShopCategoryViewComponent(shopMediator, category), (shopMediator, category) => new UnityPopupShopOfferViewComponent(shopMediator, category), () => new DefaultUIShopMarketBehaviour()), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityMarketPlaceMediator(unityLoader.ViewUpdateHandler), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityInventoryMediator((mediator, items, url) => new UnityPopupInventoryViewComponent(mediator, items, url)), MediatorGroupName);
		// Error display is chosen by flags: Amazon payment gives None, else Apple payment gives
		// NativeAlert, else UI. Amazon is checked first, so with Google and Amazon both enabled
		// the payment is Google's but the display is None.
		unityLoader.RegisterMediator(new UnityPaymentMediator(
			config.Amazon.Payment.Enabled ? 
			UnityPaymentMediator.DisplayErrorType.None : 
			config.Apple.Payment.Enabled ? 
			UnityPaymentMediator.DisplayErrorType.NativeAlert : 
			UnityPaymentMediator.DisplayErrorType.UI), 
			MediatorGroupName);

		// The support page is a format string filled with the language; it stays empty when no
		// page is configured.
		string mobileSupport = string.Empty;
		if(!string.IsNullOrEmpty(config.Online.Web.MobileSupportPage))
		{
			mobileSupport = string.Format(config.Online.Web.MobileSupportPage, i18nManager.Lang);
		}

		// The toast callback exists only when a cloud backend is enabled. On true it asks through
		// the prompt handler, whose apply event registers cloud progress; on false it registers
		// cloud progress directly.
		System.Action<bool> reportToast = null;
		if(config.Google.GameServices.Storage.Enabled || config.Apple.Cloud.Enabled)
		{
			reportToast = (completed) =>
			{
				if(completed)
				{
					progressPromptHandler.A(CloudRegisterPromptHandler);
				}
				else
				{
					RegisterProgressCloud();
				}
			};
		}
		
		// The start prompt flags of both platforms are combined with OR, whether or not the
		// matching backend is enabled.
		bool startPromptCloud = config.Google.GameServices.Storage.StartPrompt || config.Apple.Cloud.StartPrompt;

		// The validator follows the same Google-before-Apple order as the cloud choice in
		// InitModule, and stays null when neither is enabled.
		Func<UnityViewProxy, bool> cloudPromptValidstor = null;
		if(config.Google.GameServices.Storage.Enabled){ cloudPromptValidstor = ShowPromptForPlayerGoogle; }
		else if(config.Apple.Cloud.Enabled) { cloudPromptValidstor = ShowPromptForPlayerApple; }
		// Imprint is shown only for the two packages tested in the Setup initializer.
		unityLoader.RegisterMediator(new UnityPopupSettingMediator(mobileSupport, startPromptCloud, (UnityViewProxy unityViewProxy) => new UnityPopupSettingViewComponent(unityViewProxy, new UnityPopupSettingViewComponent.Setup{UseImprint = config.Package == Config.Packages.AmazonGarroza || Config.Packages.AppleDorvora == config.Package}, "PopupSetting"), cloudPromptValidstor, reportToast), MediatorGroupName);
		unityLoader.RegisterMediator(new SupportHotfixMediator(), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityQuestMediator(new DefaultQuestBookBehaviour()), MediatorGroupName);

		// Maps definition ids to leaderboard constants for the reward mediator.
		GooglePlayGamesService googlePlayGamesService = null;
		var leaderboardMapping = new Dictionary<uint, string>
			                              {
				                              {9351u, Config.Leaderboards.XY_ICTROL_ANDROID},
				                              {9356u, Config.Leaderboards.CASTLE_COMMANDER_ANDROID},
				                              {9359u, Config.Leaderboards.ADMINISTRATOR_ANDROID},
				                              {9360u, Config.Leaderboards.SMARTEST_SLEEPY_HEAD_ANDROID},
				                              {9363u, Config.Leaderboards.WIDE_AWAKE_CITIZEN_ANDROID},
				                              {9837u, Config.Leaderboards.CITY_CELEBRITY_ANDROID} };
		// The as cast leaves googlePlayGamesService null when cloud is an AppleCloudStorage, so
		// achievements need both the flag and Google storage as the cloud.
		if(config.Google.GameServices.Achievements.Enabled && cloud != null)
		{
			googlePlayGamesService = cloud as GooglePlayGamesService;
		}

		unityLoader.RegisterMediator(new UnityRewardMediator(new DefaultRewardBehaviour(), googlePlayGamesService, leaderboardMapping), MediatorGroupName);

		// Builds the tile object popup for a node name. A null node, or a name not in the table,
		// gives null. The table is rebuilt on every call.
		unityLoader.RegisterMediator(new UnityPopupTileObjectMediator(delegate(string _node, UnityPopupTileObjectMediator _unityPopupTileObjectMediator, string _url, RootItem _arg3)
		{
			// Becomes null when the item is not a TileObjectItem, and is passed on to the view
			// components as it is.
			Life.Model.TileObjectItem _tileObject = _arg3 as Life.Model.TileObjectItem;
		
			if(_node != null)
			{
				// The collection initializer calls Add, so the eight node strings must all differ.
				// Both construction progress and production progress map to 3 and open the
				// producing view.
				Dictionary<string, int> lut = new Dictionary<string, int>(8) {
				{Family.ITEM_SELECTED_WITH_PENDING_CONSTRUCTION, 0},
				{Family.ITEM_SELECTED_WITH_PENDING_DESTRUCTION, 1},
				{Family.ITEM_SELECTED_WITH_PENDING_REPAIR, 2},
				{Family.ITEM_SELECTED_WITH_PROGRESS_CONSTRUCTION, 3},
				{Family.ITEM_SELECTED_WITH_PROGRESS_PRODUCTION, 3},
				{Family.ITEM_SELECTED_WITH_PROGRESS_IDLING, 4},
				{Family.ITEM_SELECTED_WAIT_FOR_REPAIR, 5}, 
				{Family.ITEM_SELECTED, 6}};

				int operationType;
				if(lut.TryGetValue(_node, out operationType))
				{
					// Codes 0 to 2 open the pending view with the construct, destruct or repair
					// boost offer; 3 opens the producing view with true; 4 the idle crafting view;
					// 5 the wait-for-repair view; 6 the general view.
					switch(operationType)
					{
						case 0: return new UnityPopupTileObjectPendingViewComponent(_unityPopupTileObjectMediator, Life.Model.Family.OfferBoostConstruct, _url, _tileObject);
						case 1: return new UnityPopupTileObjectPendingViewComponent(_unityPopupTileObjectMediator, Life.Model.Family.OfferBoostDestruct, _url, _tileObject);
						case 2: return new UnityPopupTileObjectPendingViewComponent(_unityPopupTileObjectMediator, Life.Model.Family.OfferBoostRepair, _url, _tileObject);
						case 3: return new UnityPopupTileObjectProducingViewComponent(_unityPopupTileObjectMediator, _url, _tileObject, true);
						case 4: return new UnityPopupTileObjectIdleCraftingViewComponent(_unityPopupTileObjectMediator, _url, _tileObject);
						case 5: return new UnityPopupTileObjectWaitForRepairViewComponent(_unityPopupTileObjectMediator, _url, _tileObject);
						case 6: return new UnityPopupTileObjectGeneralViewComponent(_unityPopupTileObjectMediator, _url, _tileObject);
					}
				}
			}
			return null;
		}, new DefaultUIPopupItemInfoBehaviour()), MediatorGroupName);

		unityLoader.RegisterMediator(new UnityPromptMediator(), MediatorGroupName);
		unityLoader.RegisterMediator(new UpdateReminderMediator(unityLoader.Version.Code), MediatorGroupName);

		unityLoader.RegisterMediator(new UnityBackgroundMediator(delegate(IUnityModuleMediator g) { return new UnityBackgroundViewComponent(g, new FloatRange(3662f, 3663f)); }), MediatorGroupName);

		unityLoader.RegisterMediator(new UnityCitizenRepresentationMediator(delegate(IUnityModuleMediator m) { return new UnityCitizenRepresentationViewComponent(m, playfieldScene); }, unityLoader.ViewUpdateHandler, new DefaultCitizenMainBehaviour()), MediatorGroupName);
		// The task entity factory makes a new behaviour for each call and gives it the mediator
		// and the entity through two A calls.
		unityLoader.RegisterMediator(new UnityCitizenTaskMediator(delegate(IUnityModuleMediator m) { return new UnityCitizenTaskViewComponent(m); }, unityLoader.ViewUpdateHandler, new DefaultCitizenTaskBehaviour(), delegate (UnityCitizenTaskMediator mediator, ViewCitizenTaskEntity viewCitizenTaskEntity) { var b = new DefaultCitizenTaskEntityBehaviour(); b.A(mediator); b.A(viewCitizenTaskEntity); return b; }), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityCitizenStoryMediator(delegate(IUnityModuleMediator m) { return new UnityCitizenStoryViewComponent(m); }, new DefaultCitizenStoryBehaviour(), delegate (UnityCitizenStoryMediator mediator, QuestItem quest, CharacterItem character) { var b = new DefaultCitizenStoryEntityBehaviour(); b.Mediator = mediator; b.QuestItem = quest; b.CharacterItem = character; return b; }), MediatorGroupName);

		string[] environmentAssets = new string[] { 
				Family.ASSET_CAPABILITY_TERRAIN_CLIFF, Family.ASSET_CAPABILITY_TERRAIN_COAST 
		};
		unityLoader.RegisterMediator(new UnityEnvironmentMediator(mediator => new UnityEnvironmentViewComponent(mediator, playfieldScene, environmentAssets)), MediatorGroupName);
		unityLoader.RegisterMediator(new UnityAlertMediator(), MediatorGroupName);

		unityLoader.RegisterMediator(new HalloweenEventMediator(delegate(IUnityModuleMediator _unityModuleMediator) { return new UnityHalloweenEventViewComponent(_unityModuleMediator, playfieldScene); }, unityLoader.ViewUpdateHandler), MediatorGroupName);

		unityLoader.RegisterMediator(new CampaignGiantTowerMediator(new UnityEngine.Vector3(8.06f, 0f, 3662f)), MediatorGroupName);

		unityLoader.RegisterMediator(new PerformanceWarningMediator(), MediatorGroupName);

		unityLoader.RegisterMediator(new FriendsListMediator(Family.ASSET_FRIENDLIST_DIALOG), MediatorGroupName);

		unityLoader.RegisterMediator(new AchievementsMediator(Family.ASSET_ACHIEVEMENT_DIALOG), MediatorGroupName);

		unityLoader.RegisterMediator(new BackupMediator(Family.ASSET_BACKUP_DIALOG), MediatorGroupName);
		unityLoader.RegisterMediator(new BackupIxdeRixMediator(), MediatorGroupName);
		
		unityLoader.RegisterMediator(new UnityAudioMediator(delegate(IUnityModuleMediator _unityModuleMediator) { return new UnityAudioToolkitViewComponent(_unityModuleMediator, Family.ASSET_AUDIO_CONFIG); }), MediatorGroupName);
	}

	/// <summary>
	/// Each notification is sent first and its type then registered as a loading step, in this
	/// order: local backup, application transactions, active playfield, repositories, tile objects.
	/// </summary>
	private void SetupRemote()
	{
		unityLoader.Mvc.GetController().SendNotification(new ProgressBackupLocalNotification());
		unityLoader.RegisterLoadingStep(typeof(ProgressBackupLocalNotification));
		
		unityLoader.Mvc.GetController().SendNotification(new PlayerHandleTransactionsNotification{TransactionGroup = Config._TRANSACTION_GROUP_APPLICATION});
		unityLoader.RegisterLoadingStep(typeof(PlayerHandleTransactionsNotification));

		// The active playfield item is read from the player proxy's item manager while this
		// notification is built, so progress must already be loaded; InitLoad calls this only
		// after the load behaviour has completed.
		unityLoader.Mvc.GetController().SendNotification(new PlayfieldChangeActiveNotification {Item = unityLoader.Mvc.Proxy<PlayerProxy>().ItemManager.g().UniqueItem});
		unityLoader.RegisterLoadingStep(typeof(PlayfieldChangeActiveNotification));

		unityLoader.Mvc.GetController().SendNotification(new PlayerSetupRepositoriesNotification());
		unityLoader.RegisterLoadingStep(typeof(PlayerSetupRepositoriesNotification));

		unityLoader.Mvc.GetController().SendNotification(new PlayerSetupTileObjectsNotification());
		unityLoader.RegisterLoadingStep(typeof(PlayerSetupTileObjectsNotification));
	}

	/// <summary>
	/// Called once from InitLoad and again each time the player picks Positive in the retry dialog,
	/// which sends another startup notification and registers another loading step.
	/// </summary>
	private void InitLoader()
	{
		unityLoader.Mvc.GetController().SendNotification(new RemoteStartupNotification{Callback = Handler});
		unityLoader.RegisterLoadingStep(typeof(RemoteStartupNotification));
	}

	/// <summary>
	/// Returns true only for MediatorGroupName, after the camera, tutorial, help web view,
	/// promotions and campaign are set up.
	/// </summary>
	public override bool OnLoaded(string group)
	{
		if(group != MediatorGroupName)
		{
			return false;
		}
		
		IView mvcView = unityLoader.Mvc.GetView();
		
		// Display metrics are refreshed before the orthographic size and physical size are read
		// again.
		UnityConfig.DisplayMetrics.Refresh();
		windowManager.ChangeOrthographicSize(UnityConfig.GetOrtographicSize());
		float cameraDistanceReferenceMin = 4f;
		float cameraDistanceReferenceMax = 8f;
		// Offset = 8 + 4 × min(1, (inches − 4) / 4). A 6 inch display gives 8 + 2 = 10; 10 inches
		// is capped at 12; there is no lower clamp, so 3 inches gives 7.
		float cameraDistanceOffset = 8f + (4f*UnityEngine.Mathf.Min(1f, (UnityConfig.GetPhysicalSizeInInch() - cameraDistanceReferenceMin)/(cameraDistanceReferenceMax - cameraDistanceReferenceMin)));
		unityLoader.Mvc.Proxy<UnityViewProxy>().GetCamera().SetCameraDistanceOffset(cameraDistanceOffset, 16f);
		
		// The tutorial mediator is registered on the view with no group name, and its popup is set
		// up right after.
		TutorialMediator tutorialMediator = new TutorialMediator();
		mvcView.RegisterMediator(tutorialMediator);
		tutorialMediator.SetupTutorialPopup();
		
		// The help page URL is formatted with the language; it stays empty when no page is
		// configured.
		string mobileHelp = string.Empty;
		if(!string.IsNullOrEmpty(config.Online.Web.MobileHelpPage))
		{
			mobileHelp = string.Format(config.Online.Web.MobileHelpPage, i18nManager.Lang);
		}
		mvcView.RegisterMediator(new WebViewMediator(mobileHelp));

		// Three promotion factories are passed as delegates, so each promotion is built when the
		// mediator calls its factory: a starter pack, a bundle and a one-time campaign for
		// definition 9122.
		var promotions = new List<Func<IUnityModuleMediator, IPromotion>> { _mediator => new PromotionStarterPack(_mediator, m => new PromoStarterPackViewComponent(m, Family.ASSET_PROMO_STARTERPACK_DIALOG)), _mediator => new PromotionBundle(_mediator, m => new PromoBundleViewComponent(m, Family.ASSET_PROMO_BUNDLE_DIALOG)), _mediator => new PromotionOneTimeCampaign(_mediator, 9122u) };
		var promotionsMediator = new PromotionsMediator(promotions);
		// The promotions and campaign mediators are registered with the group and only then told
		// to set up their handlers.
		mvcView.RegisterMediator(promotionsMediator, MediatorGroupName);
		promotionsMediator.SetupHandler();

		var campaignMediator = new CampaignMediator(unityLoader.ViewUpdateHandler);
		mvcView.RegisterMediator(campaignMediator, MediatorGroupName);
		campaignMediator.SetupHandler();
		
		return true;
	}

	/// <summary>
	/// Sends the startup notifications once the view has loaded; quest behaviours go first, before
	/// progress startup and the immediate score push.
	/// </summary>
	public override void OnViewLoaded()
	{
		unityLoader.Mvc.GetController().SendNotification(new QuestSetupBehavioursNotification());
		unityLoader.Mvc.GetController().SendNotification(new ProgressStartupNotification());
		unityLoader.Mvc.GetController().SendNotification(new ProgressPushScoreNotification
		                                 {
		                                 	Weight = ProgressScoreWeight.Immediate
		                                 });
		unityLoader.Mvc.GetController().SendNotification(new PaymentStartupNotification());
		unityLoader.Mvc.GetController().SendNotification(new DemandStartupNotification());
		unityLoader.Mvc.GetController().SendNotification(new CastleLife.Controller.FortuneWheelStartUpNotification{DefinitionId = 9594u});
		
		// Asks for remote promos with an interval of 300 seconds, which is five minutes.
		unityLoader.Mvc.GetController().SendNotification(new RemotePromoRequestNotification{IntervalInSeconds = 300});
	}

	/// <summary>
	/// Runs as the view module's OnShutdown handler.
	/// </summary>
	private void SetupModelDone()
	{
		// Save and focus-lost notifications go out only while the loader is active;
		// SetShuttingDown runs either way.
		if(unityLoader.IsActive())
		{
			unityLoader.Mvc.GetController().SendNotification(new ProgressSaveNotification());
			unityLoader.Mvc.GetView().NotifyObservers(new UnityFocusLostOrShuttingDownNotification());
		}

		unityLoader.SetShuttingDown();
	}
	
	/// <summary>
	/// Callback given to GooglePlayGamesService; it shows a localized Android toast for the upload
	/// result.
	/// </summary>
	private void OnCloudOperationCompleteHandler(object sender, EventArgs e)
	{
		CloudUploadEventArgs args = e as CloudUploadEventArgs;
		
		// Success shows the BACKUP02 text and failure the BACKUP01 text.
		if(args.Success)
		{
			EtceteraAndroid.showToast(unityLoader.I18nManager.GetValue(Config.Localization.FrontEnd.CLOUD_TEXT_BACKUP02), false);
		}
		else
		{
			EtceteraAndroid.showToast(unityLoader.I18nManager.GetValue(Config.Localization.FrontEnd.CLOUD_TEXT_BACKUP01), false);
		}
	}

	/// <summary>
	/// Progress validation hook: returns false when more than one item of definition 110 exists,
	/// otherwise true. With two such items the first check sends ProgressBackupSupportNotification
	/// and sets the flag, and later checks return false without sending it again.
	/// </summary>
	private bool CheckProgressProgressBackupSupport(ItemManager itemManager)
	{
		if(itemManager.b().GetItemsFromDefinition(110u, false).Count > 1)
		{
			if(!backupedProgressOnLoad)
			{
				unityLoader.Mvc.GetController().SendNotification(new ProgressBackupSupportNotification());
				backupedProgressOnLoad = true;
			}
			return false;
		}

		return true;
	}

	/// <summary>
	/// Callback given to the progress proxy during InitLoad; it passes every argument unchanged to
	/// progressPromptHandler.
	/// </summary>
	private void AddProgressBehaviourHandler(ProgressPrompt progressPrompt, Action<IBehaviourTreeEvent> handlerAction, ProgressMeta localMeta, ProgressMeta serverMeta)
	{
		progressPromptHandler.A(progressPrompt, handlerAction, localMeta, serverMeta);
	}

	/// <summary>
	/// Handles the player's answer to the cloud download prompt.
	/// </summary>
	private void ProgressMetaHandler(IBehaviourTreeEvent behaviourTreeEvent)
	{
		// Apply shuts progress down without forcing a save, resets it from the local source and
		// then asks the view to shut down.
		if(behaviourTreeEvent is ApplyEvent)
		{
			unityLoader.Mvc.GetController().SendNotification(new Life.Controller.ProgressShutdownNotification{ForceSave = false});
			unityLoader.Mvc.GetController().SendNotification(new Life.Controller.ProgressResetNotification{Source = ProgressSource.Local});
			unityLoader.Mvc.GetController().SendNotification(new UnityViewShutdownInvokeNotification());
		}

		// Cancel keeps the current game and just saves progress.
		if(behaviourTreeEvent is CancelEvent)
		{
			unityLoader.Mvc.GetController().SendNotification(new Life.Controller.ProgressSaveNotification());
		}
	}

	/// <summary>
	/// Registers cloud progress only on an apply event; any other event does nothing.
	/// </summary>
	private void CloudRegisterPromptHandler(IBehaviourTreeEvent behaviourTreeEvent)
	{
		if(behaviourTreeEvent is ApplyEvent)
		{
			RegisterProgressCloud();
		}
	}

	/// <summary>
	/// Fires ProgressRegisterBehaviour with an InitializeEvent on the actor built in InitLoad, so
	/// it must not run before InitLoad creates progressBehaviourActor.
	/// </summary>
	private void RegisterProgressCloud()
	{
		unityLoader.Mvc.GetController().SendNotification(new BehaviourFireEventUnregisteredNotification
		                                    {
		                                    	BehaviourActor = progressBehaviourActor,
		                                    	BehaviourContainer = new ProgressRegisterBehaviour(),
		                                    	BehaviourTreeEvent = new InitializeEvent()
		                                    });
	}

	/// <summary>
	/// Shows the cloud prompt only when the Google cloud toggle setting is off and root definition
	/// 9273 passes A for the model proxy.
	/// </summary>
	private bool ShowPromptForPlayerGoogle(UnityViewProxy unityViewProxy)
	{
		// The setting value is unboxed straight to bool.
		if((bool)unityViewProxy.SettingManager.Get(Life.Model.Setting.GoogleCloudToggle))
		{
			return false;
		}

		if(!unityViewProxy.Definitions.Roots.Get(9273u).A(unityViewProxy.ModelProxy))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Same checks as the Google version, but against the Apple cloud toggle.
	/// </summary>
	private bool ShowPromptForPlayerApple(UnityViewProxy unityViewProxy)
	{
		if((bool)unityViewProxy.SettingManager.Get(Life.Model.Setting.AppleCloudToggle))
		{
			return false;
		}
		
		if(!unityViewProxy.Definitions.Roots.Get(9273u).A(unityViewProxy.ModelProxy))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Remote startup callback: success opens the wait loop in InitLoad; failure asks the player
	/// whether to retry.
	/// </summary>
	private void Handler(bool completed)
	{
		// The dialog is created with false and an empty third button label, and its choice goes to
		// HandleDownloadRetryDialogChoice.
		if(!completed)
		{
			UnityNativeDialogChoice dialog = new UnityNativeDialogChoice(
				i18nManager.GetValue(Config.Localization.FrontEnd.RETRY_DOWNLOAD_PROGRESS_TITLE),
				i18nManager.GetValue(Config.Localization.FrontEnd.RETRY_DOWNLOAD_PROGRESS_TEXT),
				false,
				i18nManager.GetValue(Config.Localization.FrontEnd.RETRY_DOWNLOAD_PROGRESS_YES),
				i18nManager.GetValue(Config.Localization.FrontEnd.RETRY_DOWNLOAD_PROGRESS_NO),
				"",
				HandleDownloadRetryDialogChoice);
			dialog.Show();
		}
		else
		{
			remoteInitialized = true;
		}
	}
	
	/// <summary>
	/// Positive restarts the remote startup and Negative shuts the loader down; any other button
	/// falls through both cases and does nothing.
	/// </summary>
	private void HandleDownloadRetryDialogChoice(UnityNativeDialogChoice.Button button)
	{
		switch(button)
		{
			case UnityNativeDialogChoice.Button.Positive:
				InitLoader();
				break;
			case UnityNativeDialogChoice.Button.Negative:
				unityLoader.ShutDown();
				break;
		}
	}

	// constant holder: window, asset and node names (Life.Model.Family is the enum)
	private static class Family
	{
		/// <summary>
		/// Most constants are strings equal to their own names; the popup node constants below take
		/// their values from other classes.
		/// </summary>
		public const string ASPECT_RATIO_SIZES = "ASPECT_RATIO_SIZES";
		public const string ASSET_ACHIEVEMENT_DIALOG = "ASSET_ACHIEVEMENT_DIALOG";
		public const string ASSET_AUDIO_CONFIG = "ASSET_AUDIO_CONFIG";
		public const string ASSET_BACKUP_DIALOG = "ASSET_BACKUP_DIALOG";
		public const string ASSET_CAMPAIGN_AMBASSADOR_RABBIT = "ASSET_CAMPAIGN_AMBASSADOR_RABBIT";
		public const string ASSET_CAMPAIGN_UI_RABBIT = "ASSET_CAMPAIGN_UI_RABBIT";
		public const string ASSET_CAPABILITY_TERRAIN_CLIFF = "ASSET_CAPABILITY_TERRAIN_CLIFF";
		public const string ASSET_CAPABILITY_TERRAIN_COAST = "ASSET_CAPABILITY_TERRAIN_COAST";
		public const string ASSET_FORTUNE_WHEEL_ARROW = "ASSET_FORTUNE_WHEEL_ARROW";
		public const string ASSET_FORTUNE_WHEEL_BG = "ASSET_FORTUNE_WHEEL_BG";
		public const string ASSET_FORTUNE_WHEEL_CENTER = "ASSET_FORTUNE_WHEEL_CENTER";
		public const string ASSET_FRIENDLIST_DIALOG = "ASSET_FRIENDLIST_DIALOG";
		public const string ASSET_FRONT = "ASSET_FRONT";
		public const string ASSET_FRONT_OF_BARRACK = "ASSET_FRONT_OF_BARRACK";
		public const string ASSET_FRONT_OF_DRILLSITE = "ASSET_FRONT_OF_DRILLSITE";
		public const string ASSET_FRONT_OF_FIRESTATION = "ASSET_FRONT_OF_FIRESTATION";
		public const string ASSET_FRONT_OF_PORT_AUTHORITY = "ASSET_FRONT_OF_PORT_AUTHORITY";
		public const string ASSET_FRONT_OF_POWER_FACTORY = "ASSET_FRONT_OF_POWER_FACTORY";
		public const string ASSET_FRONT_OF_RESEARCH_CENTER = "ASSET_FRONT_OF_RESEARCH_CENTER";
		public const string ASSET_PROGRESS_DIALOG = "ASSET_PROGRESS_DIALOG";
		public const string ASSET_PROMO_BUNDLE_DIALOG = "ASSET_PROMO_BUNDLE_DIALOG";
		public const string ASSET_PROMO_STARTERPACK_DIALOG = "ASSET_PROMO_STARTERPACK_DIALOG";
		public const string ASSET_REWARD_EFFECT = "ASSET_REWARD_EFFECT";
		public const string ASSET_SMS_DIALOG = "ASSET_SMS_DIALOG";
		public const string ASSET_VIDEO_AD_BUTTON = "ASSET_VIDEO_AD_BUTTON";
		public const string ASSET_VIDEO_AD_DIALOG = "ASSET_VIDEO_AD_DIALOG";
		public const string GAN_CONFIG_BACKEND_MOBILE = "GAN_CONFIG_BACKEND_MOBILE";
		// the popup nodes: the ids that the tile objects' view trees send with UnityOpenPopupTileObjectNotification
		public const string ITEM_SELECTED = global::CastleLife.Model.Behaviour.PopupNames.Names.Building;
		public const string ITEM_SELECTED_WAIT_FOR_REPAIR = global::Life.Unity.Model.Behaviour.TileObjectActionIdSettings.ID_REPAIR;
		public const string ITEM_SELECTED_WITH_PENDING_CONSTRUCTION = "ITEM_SELECTED_WITH_PENDING_CONSTRUCTION";
		public const string ITEM_SELECTED_WITH_PENDING_DESTRUCTION = global::Life.Unity.Model.Behaviour.TileObjectActionIdSettings.ID_DECONSTRUCT;
		public const string ITEM_SELECTED_WITH_PENDING_REPAIR = "ITEM_SELECTED_WITH_PENDING_REPAIR";
		/// <summary>
		/// This node name is static readonly, set from a method call when the class is initialized,
		/// so it cannot be a const like its neighbours; it still works as a lookup table key.
		/// </summary>
		public static readonly string ITEM_SELECTED_WITH_PROGRESS_CONSTRUCTION = za.bhw.SW();
		public const string ITEM_SELECTED_WITH_PROGRESS_IDLING = global::Life.Unity.Model.Behaviour.TileObjectActionIdSettings.ID_PRODUCTION;
		public const string ITEM_SELECTED_WITH_PROGRESS_PRODUCTION = global::Life.Unity.Model.Behaviour.TileObjectActionIdSettings.ID_PRODUCING;
		public const string RESOLUTION_SCALE_SIZES = "RESOLUTION_SCALE_SIZES";
		public const string WINDOW_CAMPAIGN = "WINDOW_CAMPAIGN";
		public const string WINDOW_CAMPAIGN_BACKGROUND = "WINDOW_CAMPAIGN_BACKGROUND";
		public const string WINDOW_EDIT = "WINDOW_EDIT";
		public const string WINDOW_EDIT_SELECT = "WINDOW_EDIT_SELECT";
		public const string WINDOW_FOCUS = "WINDOW_FOCUS";
		public const string WINDOW_GAME = "WINDOW_GAME";
		public const string WINDOW_LOBBY = "WINDOW_LOBBY";
		public const string WINDOW_MAIN = "WINDOW_MAIN";
		public const string WINDOW_OVERLAY = "WINDOW_OVERLAY";
		public const string WINDOW_PLAYFIELD = "WINDOW_PLAYFIELD";
		public const string WINDOW_SPLASH = "WINDOW_SPLASH";
	}
}
