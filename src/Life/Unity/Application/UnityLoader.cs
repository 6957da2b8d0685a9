/*
 * Runs a Unity application's lifecycle by passing MonoBehaviour callbacks (Awake, Start, Update,
 * LateUpdate, focus changes and quit) to a fixed array of bricks, with a State value deciding
 * which per-frame work runs. The constructor builds the MVC handler, i18n and settings, raises the
 * frame rate for loading, and then calls each brick's Init. RegisterLoadingStep hands out
 * increasing step indices, which bricks see as register and unregister events. A mediator group
 * counts as loaded once every mediator in it raises LoadFinished and every brick's OnLoaded
 * returns true; the state then becomes Prepared and the configured frame rate comes back. A
 * shutdown request is carried out on the next Update through a delayed coroutine, and errors from
 * each callback go to the subclass's OnError with a matching ErrorSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Common;
using Common.Collection;
using Common.Maintain;
using Common.Maintain.Logger;
using Common.Mvc;
using Common.Utility;
using Life.Controller;
using Life.Controller.Module;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Controller;
using Life.Unity.Controller.Module;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;
using MaintainLogger = global::Log;
using Object = UnityEngine.Object;
using ThreadPriority = UnityEngine.ThreadPriority;
using Time = UnityEngine.Time;

namespace Life.Unity.Application
{
	/// <summary>
	/// 用于初始化整个基于unity的程序和子模块.
	/// </summary>
	public abstract class UnityLoader
	{
		[Serializable, ObfuscationAttribute(Exclude = true), Flags]
		public enum ErrorSource
		{
			Unknown,            //unity loader.

			Awake,
			Start,
			ViewLoaded,

			Update,
			LateUpdate,

			Pause,
			Resume,
			Shutdown,

			MonoBehaviour,     //某个mono脚本戳出exception, 因为error可能产生在unity loader之前.
		}

		/// <summary>
		/// IsActive and IsShuttingDown compare states by their order, so the order of members
		/// matters: Prepared, Focused and Paused count as active, and ShuttingDown and Quitting
		/// count as shutting down. Inserting or reordering members changes both checks.
		/// </summary>
		[Serializable]
		public enum State
		{
			None,
			Starting,
			Prepared,
			Focused,
			Paused,
			Hold,
			ShuttingDown,
			Quitting,
		}

		/** 
		 * 加载期间使用的帧率.
		 */
		private const int LoadingTargetFramerate = 300;

		/**
		 * 程序版本和构建信息.
		 */
		public readonly VersionInfo Version;

		/**
		 * 提供全地球支持的多国语言功能.
		 */
		public readonly I18nManager I18nManager;

		/// <summary>
		/// Starts at None and becomes Prepared only when OnMediatorViewLoaded finds a group fully
		/// loaded.
		/// </summary>
		protected State state { get; set; }

		/** 
		 * 用于启动各个功能模块的协程函数.
		 */
		public readonly MonoBehaviour MonoBehaviour;

		/** MVC核心模块 */
		public readonly IMvcHandler Mvc;
		
		/** 平台上下文. */
		public readonly IApplicationContext ApplicationContext;
		
		/** 加载完成后使用的目标帧率. */
		private readonly int targetFrameRate;

		/** 所有构建组件 unity3d的my object. */
		private readonly IEnumerable<UnityLoaderBrickBase> bricksBase;
		
		/** 设置管理. */
		public readonly SettingManager SettingManager = new SettingManager(
			new UnityPlayerPrefsSettingIO()
			);

		/** view的update key. */
		public readonly UpdateHandler ViewUpdateHandler = new UpdateHandler();

		/** view的lateupdateupdateKey. */
		public readonly UpdateHandler ViewLateUpdateHandler = new UpdateHandler();

		/** 触摸 Input handler. */
		public readonly UnityInputHandler InputHandler = new UnityInputHandler();

		/** 模块 module container. */
		private readonly List<IModule> modules = new List<IModule>();

		/// <summary>
		/// Set when focus comes back and read on the next Update, which sends the focus-regained
		/// notification only if the loader is still active at that point.
		/// </summary>
		private bool regainedFocus = false;

		/** 按组记录正在加载的mediator. */
		private readonly Dictionary<string, MediatorGroup> loadingMediators = new Dictionary<string, MediatorGroup>();

		/// <summary>
		/// Mediators of one group that have not yet raised LoadFinished. Total is the group size
		/// when loading starts and stays fixed, so it serves as the denominator for progress.
		/// </summary>
		private class MediatorGroup
		{
			public ICollection<IUnityModuleMediator> List;

			public float Total;
		}

		/**
		 * 加载时的汇总信息index.
		 */
		private long loadingIndex = 0;

		/**
		 * @param context 平台参数
		 * @param monoBehaviour 全局调用入口
		 * @param targetFrameRate 确保frame rate
		 * @param bricksBase 全局工作单位
		 */
		protected UnityLoader (
			IApplicationContext context,
			MonoBehaviour monoBehaviour,
			int targetFrameRate,
			string[] locales,
			params UnityLoaderBrickBase[] bricksBase
			)
		{
			if (null == context) throw new ArgumentNullException ("application");
			if (null == monoBehaviour) throw new ArgumentNullException ("monoBehaviour");

			this.MonoBehaviour = monoBehaviour;
			this.targetFrameRate = targetFrameRate;
			this.bricksBase = bricksBase;

			// The view is built around ViewUpdateHandler, which Update advances each frame unless
			// the state is Hold.
			Mvc = UnityBootstrap.CreateMvcHandler(ViewUpdateHandler);

			I18nManager = UnityBootstrap.CreateI18nManager();
			ApplicationContext = context;
			Version = context.GetVersion();

			// A locale saved in settings takes precedence. When none is stored, the context picks
			// a locale and is given the i18n fallback locale.
			var locale = SettingManager.Get(Setting.Locale) as string;
			if (string.IsNullOrEmpty(locale))
			{
				locale = context.GetLocale(I18nManager.FallbackLocale);
			}

			//国际化初始化
			I18nManager.AddLocales(locales);
			// Locales are added before SetLocale so that the chosen locale is among the known
			// ones.
			I18nManager.SetLocale(locale);
			MaintainLogger.Notice("if you want change locale, " +
					 "you can visit playerPref, key : {0}, and input : {1}",
					 Setting.Locale, string.Join(",", I18nManager.Locales.ToArray()));

			//添加图片格式化组件.
			I18nManager.AddFormatter(new UnityI18nIconFormatter());

			var i18n = I18nManager.Placeholders;
			i18n.Set(I18nValueKey.ApplicationLabel, context.GetApplicationLabel() ?? "unknown app label");
			i18n.Set(I18nValueKey.VersionName, Version.Name ?? "unknown version name");
			i18n.Set(I18nValueKey.VersionCode, Version.Code);

			UnityEngine.Application.backgroundLoadingPriority = ThreadPriority.High;

			//强制调整帧率
			UnityEngine.Application.targetFrameRate = LoadingTargetFramerate;

			// Bricks are initialised last, after every field of the loader is set, so Init can use
			// Mvc, I18nManager and the other members of the loader it receives.
			foreach (var brickBase in this.bricksBase)
			{
				brickBase.Init(this);
			}
		}

		protected abstract void OnUpdate();
		protected abstract void OnError(ErrorSource source, System.Exception exception);

		public bool IsActive()
		{
			// True only for Prepared, Focused and Paused. It is false while starting up, in Hold,
			// and during shutdown.
			return State.Prepared <= state && state <= State.Paused;
		}

		public bool IsFocused()
		{
			// True for every state except Paused, including None and Quitting.
			return state != State.Paused;
		}

		public bool IsShuttingDown()
		{
			return State.ShuttingDown <= state;
		}

		/// <summary>
		/// Only marks the request. The next Update switches to Quitting and starts the delayed
		/// ShutDown.
		/// </summary>
		public void SetShuttingDown()
		{
			state = State.ShuttingDown;
		}

		[ObfuscationAttribute(Exclude = true)]
		public void Awake()
		{
			try
			{
				foreach (var brickBase in bricksBase)
				{
					brickBase.OnAwake();
				}
			}
			catch (System.Exception exception)
			{
				OnError(ErrorSource.Awake, exception);
			}
		}

		[ObfuscationAttribute(Exclude = true)]
		public void Start()
		{
			try
			{
				lock (bricksBase)
				{
					foreach (var brickBase in bricksBase)
					{
						brickBase.OnLoad();
					}
				}
			}
			catch (System.Exception exception)
			{
				OnError(ErrorSource.Start, exception);
			}
		}

		[ObfuscationAttribute(Exclude = true)]
		public void Update()
		{
			// After Quitting is set the delayed ShutDown is pending, so no further per-frame work
			// runs.
			if (state == State.Quitting) return;

			try
			{
				var deltaTime = Time.deltaTime;

				//ShuttingDown有需要提前于ViewUpdateHandler执行的命令集
				if (state == State.ShuttingDown)
				{
					// Quitting is set before the coroutine starts, so later frames return early
					// and the coroutine starts only once.
					state = State.Quitting;
					MonoBehaviour.StartCoroutine(_UnityQuit());
				}
				else
				{
					// Order within a frame: pending settings, the subclass hook, then input and
					// brick updates (only while active), and finally the view update.
					SettingManager.ProcessQueue();
					OnUpdate();
					if (IsActive())
					{
						InputHandler.Update(deltaTime);
						foreach (var brickBase in bricksBase)
						{
							brickBase.OnActiveUpdate(deltaTime);
						}
					}

					//如果在暂停状态. 不进行mvc的动画更新.
					if (state != State.Hold)
					{
						ViewUpdateHandler.Update(deltaTime);
					}
				}

				//状态切换
				if (regainedFocus)
				{
					regainedFocus = false;
					if (IsActive())
					{
						Mvc.GetView().NotifyObservers(new UnityFocusRegainedNotification());
					}
				}
			}
			catch (System.Exception exception)
			{
				OnError(ErrorSource.Update, exception);
			}
		}

		[ObfuscationAttribute(Exclude = true)]
		public void LateUpdate()
		{
			if (state == State.Quitting) return;

			try
			{
				foreach (var brickBase in bricksBase)
				{
					brickBase.OnLateUpdate();
				}
				ViewLateUpdateHandler.Update(Time.deltaTime);
			}
			catch (System.Exception exception)
			{
				OnError(ErrorSource.LateUpdate, exception);
			}			
		}

		[ObfuscationAttribute(Exclude = true)]
		public void OnApplicationFocus(bool focus)
		{
			// Focus changes during loading, Hold or shutdown are ignored and leave the state
			// unchanged.
			if (!IsActive()) return;

			if (!focus)
			{
				try
				{
					// The state changes before observers and bricks run, so it stays Paused even
					// if one of them throws and the remaining bricks are skipped.
					state = State.Paused;
					Mvc.GetView().NotifyObservers(new UnityFocusLostOrShuttingDownNotification());
					foreach (var brickBase in bricksBase)
					{
						brickBase.OnPause();
					}
				}
				catch (System.Exception exception)
				{
					OnError(ErrorSource.Pause, exception);
				}
			}
			else
			{
				try
				{
					state = State.Focused;
					// The regained-focus notification is deferred to the next Update, while bricks
					// are resumed right away.
					regainedFocus = true;
					foreach (var brickBase in bricksBase)
					{
						brickBase.OnResume();
					}
				}
				catch (System.Exception exception)
				{
					OnError(ErrorSource.Resume, exception);
				}
			}
		}

		private IEnumerator _UnityQuit()
		{
			// WaitForSeconds uses scaled game time, so the delay before ShutDown depends on
			// Time.timeScale.
			yield return new WaitForSeconds(.4f);
			ShutDown();
		}

		public void ShutDown()
		{
			try
			{
				Mvc.GetView().NotifyObservers(new UnityFocusLostOrShuttingDownNotification());
				foreach (var brickBase in bricksBase)
				{
					brickBase.OnShutdown();
				}
			}
			catch (System.Exception exception)
			{
				OnError(ErrorSource.Shutdown, exception);
			}
			finally
			{
				// Quit is in finally so the application still quits when a brick's OnShutdown
				// throws.
				UnityEngine.Application.Quit();
			}
		}

		[ObfuscationAttribute(Exclude = true)]
		public void OnApplicationQuit()
		{
			// No error handling here, so an exception from one brick stops the remaining bricks
			// and all module disposal.
			foreach (var brickBase in bricksBase)
			{
				brickBase.OnQuit();
			}

			foreach (var module in modules)
			{
				module.Dispose();
			}
		}

		public void RegisterMediator(IUnityModuleMediator mediator, string groupName = null)
		{
			if (mediator == null) throw new ArgumentNullException("mediator");

			// Registered with constructOnly false, so bricks see only the register event now. The
			// matching unregister comes from OnMediatorViewLoaded through the stored LoadingIndex.
			// A null group name becomes the empty group.
			var index = RegisterLoadingStep(mediator.GetType(), false);
			mediator.LoadingIndex = index;
			Mvc.GetView().RegisterMediator(mediator, groupName ?? string.Empty);
		}

		public void LoadMediators(string groupName)
		{
			Mvc.GetView().LoadGroup(groupName);
			// A lazy query that is enumerated twice below, once to fill the pending set and once
			// to subscribe.
			var mediators = Mvc.GetView().GetMediators(groupName).OfType<IUnityModuleMediator>();

			var list = new EnhancedHashSet<IUnityModuleMediator>(mediators);
			var group = new MediatorGroup
			{
				List = list,
				Total = list.Count
			};
			// Any entry left from an earlier load of the same group is replaced.
			loadingMediators[groupName] = group;

			// Subscribing comes before PublishParameters because UnityMediator's default
			// PublishParameters raises LoadFinished at once. For a group of 4, the first finish
			// reports progress (4-3)/4 = 0.25.
			foreach (var mediator in mediators)
			{
				mediator.LoadFinished += OnMediatorViewLoaded;
				mediator.PublishParameters();
			}			
		}

		public void UnloadMediators(string groupName)
		{
			var mediators = Mvc.GetView().GetMediators(groupName).OfType<IUnityModuleMediator>();
			foreach (var mediator in mediators)
			{
				// Removes every LoadFinished subscriber of these mediators, not only this loader's
				// handler. The group's entry in loadingMediators is left in place.
				mediator.RemoveAllLoadFinishedCallbacks();
			}
		}

		public long AddModule(IModule module)
		{
			if (module == null) throw new ArgumentNullException("module");

			// Modules are kept so that OnApplicationQuit can dispose them in the order they were
			// added. Their step is constructOnly, so bricks see register and unregister back to
			// back.
			modules.Add(module);
			return RegisterLoadingStep(module.GetType());
		}

		public void DisposeMediators(IMvcHandler mvc, string groupName)
		{
			// Works on the given handler rather than this loader's Mvc, and skips mediators that
			// do not implement IDisposable.
			var mediators = mvc.GetView().GetMediators(groupName).OfType<IUnityModuleMediator>();
			foreach (var mediator in mediators)
			{
				var disposable = mediator as IDisposable;
				if (disposable != null) disposable.Dispose();
			}
		}

		/// <summary>
		/// 某个类型注册为loading的一部分. 
		/// </summary>
		/// <param name="type">loading节点类型.</param>
		/// <param name="constructOnly">
		/// 用于描述类型的行为 : 
		/// 是否仅仅通过构造来完成loading(这类loading的行为，不通过委托反而增加构造开销). 
		/// </param>
		/// <returns>现在的加载的index, 通过将此值返回给onViewLoaded来逐步进行释放.</returns>
		public long RegisterLoadingStep(System.Type type, bool constructOnly = true)
		{
			// Interlocked.Increment makes each index unique even across threads. The first index
			// is 1.
			var loadingCounter = Interlocked.Increment(ref loadingIndex);
			foreach (var modul in bricksBase)
			{
				modul.OnRegisterLoadingStep(loadingCounter);
				if (constructOnly)
				{
					modul.OnUnregisterLoadingStep(loadingCounter);
				}
			}

			return loadingCounter;
		}

		private void OnMediatorViewLoaded(IUnityModuleMediator mediator)
		{
			var groupName = string.Empty;

			try
			{
				groupName = mediator.GetGroupName();
				// A group never passed to LoadMediators throws KeyNotFoundException, which the
				// catch below reports as a ViewLoaded error. Remove returns false for a mediator
				// already removed, so its handler is detached only on the first call.
				if (loadingMediators[groupName].List.Remove(mediator))
				{
					mediator.LoadFinished -= OnMediatorViewLoaded;
				}

				var total = loadingMediators[groupName].Total;
				// Total is a float, so there is no integer division. For example, with Total 5 and
				// 2 pending, progress is (5-2)/5 = 0.6.
				var progress = (total - loadingMediators[groupName].List.Count) / total;

				foreach (var brickBase in bricksBase)
				{
					brickBase.OnUnregisterLoadingStep(mediator.LoadingIndex);
					brickBase.OnUpdateLoadingProgress(groupName, progress);
				}


				// The group is complete only when its pending set is empty.
				if (0 < loadingMediators[groupName].List.Count) return;

				var loaded = true;
				// Only bricks not yet Loaded are asked, and a true result is stored, so later
				// groups skip them. A brick that returns false is asked again when the next group
				// completes.
				foreach (var loaderBase in bricksBase.Where(loaderBase => !loaderBase.Loaded))
				{
					if (!(loaderBase.Loaded = loaderBase.OnLoaded(groupName)))
					{
						loaded = false;
					}
				}

				/* 如果加载完成 就发射预备状态的notification. */
				if (loaded)
				{
					// Once every brick is Loaded the loop above has nothing to ask, so each later
					// group that completes also reaches this point, sets Prepared again and
					// resends the startup notification.
					UnityEngine.Application.targetFrameRate = targetFrameRate;
					state = State.Prepared;
					Mvc.GetController().SendNotification(new UnityViewStartupFinishNotification());
					foreach (var brickBase in bricksBase)
					{
						brickBase.OnViewLoaded();
					}
				}		
			}
			catch (System.Exception exception)
			{
				// groupName stays empty here if GetGroupName itself threw.
				Log.Error(ErrorCode.Keys.UnityViewLoadFinishComplexHandleFail,
					"loading notify view finish failed on [{0}-{1}] to break out.", mediator, groupName);
				OnError(ErrorSource.ViewLoaded, exception);
			}
		}

		public void OnDestroy()
		{
			
		}

		public void OnEnable()
		{
			
		}

		public void OnDisable()
		{
			
		}
	}

	/// <summary>
	/// Base for the loader's work units. Every hook is a no-op, so subclasses override only the
	/// phases they need. OnLoaded defaults to true, so a brick that does not override it never
	/// holds back readiness.
	/// </summary>
	public abstract class UnityLoaderBrickBase
	{
		/// <summary>
		/// Written by UnityLoader once OnLoaded returns true, and used to skip this brick for later
		/// groups.
		/// </summary>
		internal bool Loaded;

		protected UnityLoaderBrickBase()
		{
			
		}

		public virtual void Init(UnityLoader unityLoader)
		{
			
		}

		public virtual void OnAwake()
		{
			
		}

		public virtual void OnLoad()
		{
			
		}

		public virtual void OnActiveUpdate(float delta)
		{
			
		}

		public virtual void OnLateUpdate()
		{
		}

		public virtual void OnResume()
		{
			
		}

		public virtual void OnPause()
		{
			
		}

		public virtual void OnShutdown()
		{
			
		}

		public virtual void OnQuit()
		{
			
		}

		public virtual bool OnLoaded(string mediatorGroup)
		{
			return true;
		}

		public virtual void OnViewLoaded()
		{
			
		}

		public virtual void OnUpdateLoadingProgress(string mediatorGroup, float progress)
		{
			
		}

		public virtual void OnRegisterLoadingStep(long index)
		{
		}

		public virtual void OnUnregisterLoadingStep(long index)
		{
		}
	}
}
