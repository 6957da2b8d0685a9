/*
 * Base for view components that own one loaded window. LoadAsset asks the window manager for the
 * window and keeps the job. OnWindowLoaded stores the element, initialises its content, subscribes
 * to its trigger and input events, replays any earlier SetActive, and then calls OnLoadComplete
 * and OnViewRegistered in that order. Content triggers and Escape presses are raised to OnEvent
 * listeners as ViewEventArguments. Dispose unsubscribes from content triggers, finishes the
 * element and cancels an unfinished load.
 */
using System;
using Common.Linq;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Common.Resource;
using Life.Unity.Model;
using Life.Unity.Utility;
using static LifeViewMonoBehaviour;

namespace Life.Unity.View
{
	public abstract class UnityUIViewComponentBase : IUnityUIViewComponent, IUnityViewComponent, IDisposable
	{
		protected readonly UnityViewProxy Facade;
		/// <summary>
		/// Null until SetActive is called; a value set before the window loads is replayed in
		/// OnWindowLoaded.
		/// </summary>
		protected bool? active;
		/// <summary>
		/// Replaced by each LoadAsset call.
		/// </summary>
		protected IViewLoadJob loadJob;
		/// <summary>
		/// Passed to the window's placeholder processor in OnLoadComplete.
		/// </summary>
		private I18nPlaceholders i18nPlaceholders;

		/// <summary>
		/// Raised at the end of OnLoadComplete with this component as its argument.
		/// </summary>
		public event Action<UnityUIViewComponentBase> OnLoadCompleteEvent;
		/// <summary>
		/// Receives content view events and the Close raised by OnBack.
		/// </summary>
		public event EventHandler<ViewEventArguments> OnEvent;

		public UnityUIViewComponentBase(UnityViewProxy facade)
		{
			this.Facade = facade;
		}

		/// <summary>
		/// Null until the window loads, and null again after Dispose.
		/// </summary>
		protected UnityWindowElement DisplayElement { get; set; }

		public bool DisableActiveContextCheck { get; set; }

		public bool SettingLifecycle { get; set; }

		protected UnityWindowManager WindowManager
		{
			get { return this.Facade.WindowManager; }
		}
		
		/// <summary>
		/// Cancels any earlier job before starting a new one; the new load reports back through
		/// OnWindowLoaded.
		/// </summary>
		protected void LoadAsset(string asset) {
			if(null != this.loadJob) {
				this.loadJob.Cancel();
			}
			this.loadJob = this.WindowManager.A(asset, new Action<UnityWindowElement>(this.OnWindowLoaded));
		}

		protected virtual void OnLoadComplete()
		{
			// Placeholders are applied before OnLoadCompleteEvent fires.
			if(null != this.i18nPlaceholders) {
				IUnityI18nPlaceholdersProcessor placeholdersProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityI18nPlaceholdersProcessor>(false) as IUnityI18nPlaceholdersProcessor;
				placeholdersProcessor.A(this.i18nPlaceholders);
			}
			if(null != this.OnLoadCompleteEvent) {
				this.OnLoadCompleteEvent(this);
			}
		}

		public virtual void Dispose()
		{
			if(null != this.DisplayElement) {
				// Unsubscribes from content triggers before the element is finished and the
				// reference is dropped.
				this.DisplayElement.Content.OnTriggerEvent -= new EventHandler<ViewEventArguments>(this.OnViewEvent);
				this.DisplayElement.Finish();
				this.DisplayElement = null;
			}
			// A job that is already done is left alone; an unfinished one is cancelled and
			// cleared.
			if(null != this.loadJob && !this.loadJob.IsDone) {
				this.loadJob.Cancel();
				this.loadJob = null;
			}
		}

		public void SetPlaceholders(I18nPlaceholders placeholders)
		{
			this.i18nPlaceholders = placeholders;
		}


		/// <summary>
		/// Merges into the held placeholders, or adopts these when none are held; SetPlaceholders
		/// replaces instead.
		/// </summary>
		public void AddPlaceholders(I18nPlaceholders placeholders)
		{
			if(null != this.i18nPlaceholders) {
				this.i18nPlaceholders.Add(new I18nPlaceholders[]
				{
					placeholders
				});
			} else {
				this.SetPlaceholders(placeholders);
			}
		}

		public void SetActive(bool value)
		{
			// The state is recorded even before load, so OnWindowLoaded can reapply it.
			this.active = new bool?(value);
			this.SetActiveInternal(value);
		}

		/// <summary>
		/// Shows or hides the window without recording the state.
		/// </summary>
		protected void SetActiveInternal(bool value)
		{
			// Does nothing before load; showing the window also triggers Refresh.
			if(null != this.DisplayElement) {
				this.DisplayElement.SetActiveInSelf(value);
				this.DisplayElement.SelectCompatibleManager(value);
				if(value) {
					this.Refresh();
				}
			}
		}

		public virtual void Refresh()
		{
			// Calls b() on each DialogueBase in the collection, then Refresh on every
			// RefreshableBase found recursively; does nothing when no collection is loaded.
			if(null != this.DisplayElement && null != this.DisplayElement.Collection) {
				foreach(DialogueBase dialogue in UnityComponentHelper.FindComponents<DialogueBase>(this.DisplayElement.Collection, true)) {
					dialogue.b();
				}
				foreach(RefreshableBase refreshable in UnityComponentHelper.FindComponentsRecursively<RefreshableBase>(this.DisplayElement.Collection, true)) {
					refreshable.Refresh();
				}
			}
		}

		protected virtual void OnInput(object sender, UnityWindowElement.InputEventArgs args)
		{
			// Only releasing Escape counts as back, and args.Finish runs only when OnBack returns
			// true.
			if(UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape) && this.OnBack()) {
				args.Finish();
			}
		}

		protected virtual void OnViewEvent(object sender, ViewEventArguments args)
		{
			this.RaiseEvent(this, args);
		}

		protected virtual bool OnBack()
		{
			// If the collection blocks back, no Close is raised and true is returned; otherwise
			// Close is raised and false is returned. Before load, nothing is raised and the result
			// is false.
			if(null != this.DisplayElement && !this.DisplayElement.Collection.BlockBackEvent) {
				this.RaiseEvent(this, new ViewEventArguments(ViewEventAction.Close));
			}
			return null != this.DisplayElement && this.DisplayElement.Collection.BlockBackEvent;
		}

		private void OnWindowLoaded(UnityWindowElement displayObject)
		{
			// Must be stored before SetActive and OnLoadComplete run, because both read
			// DisplayElement.
			this.DisplayElement = displayObject;
			this.DisplayElement.Content.Init(this.Facade);
			this.DisplayElement.Content.OnTriggerEvent += new EventHandler<ViewEventArguments>(this.OnViewEvent);
			this.DisplayElement.AddInputEventListener(new EventHandler<UnityWindowElement.InputEventArgs>(this.OnInput));
			// Replays a SetActive made before load; the call records the same value again.
			if(this.active.HasValue) {
				this.SetActive(active.Value);
			}
			// OnLoadComplete, where subclasses push their data and placeholders, runs before
			// OnViewRegistered.
			this.OnLoadComplete();
			this.OnViewRegistered();
		}

		/// <summary>
		/// Runs once the window is wired and its load handlers have run.
		/// </summary>
		protected virtual void OnViewRegistered()
		{
		}
		
		/// <summary>
		/// Returns false when no handler is subscribed, so a caller can tell whether the event was
		/// delivered.
		/// </summary>
		protected bool RaiseEvent(object sender, ViewEventArguments args) {
			if(null != this.OnEvent) {
				this.OnEvent(sender, args);
				return true;
			}
			return false;
		}
	}
}
