/*
 * Abstract base for view proxies that holds a definition manager, an item manager, an i18n manager
 * and an application context, each set through an A overload. On registration it gives the item
 * manager a handler that dispatches its events to three abstract hooks: a for added entries, B for
 * removed or archived ones, and A for value updates.
 */
using System;
using Common.Mvc;

namespace Life.Model
{
	public abstract class ViewProxy : CustomProxy<ViewProxy>
	{
		private DefinitionManager definitionManager;
		private ItemManager itemManager;
		private I18nManager i18nManager;
		private IApplicationContext applicationContext;

		public DefinitionManager c()
		{
			return this.definitionManager;
		}

		public DefinitionManager GetDefinitions() { return this.c(); }

		public ItemManager ModelProxy { get { return this.D(); } }

		public I18nManager I18n { get { return this.d(); } }

		public DefinitionManager Definitions { get { return this.c(); } }

		public IView View { get { return base.A(); } }

		public void A(DefinitionManager manager)
		{
			this.definitionManager = manager;
		}

		public ItemManager D()
		{
			return this.itemManager;
		}

		public void A(ItemManager manager)
		{
			this.itemManager = manager;
		}

		public I18nManager d()
		{
			return this.i18nManager;
		}

		public void A(I18nManager manager)
		{
			this.i18nManager = manager;
		}

		public IApplicationContext E()
		{
			return this.applicationContext;
		}

		public void A(IApplicationContext context)
		{
			this.applicationContext = context;
		}

		/// <summary>
		/// Virtual, so subclasses may replace or extend posting ViewStartedNotification.
		/// </summary>
		public virtual void A()
		{
			base.A().NotifyObservers(new ViewStartedNotification());
		}

		/// <summary>
		/// Empty by default.
		/// </summary>
		public virtual void UpdateData()
		{
		}

		public override void OnRegister()
		{
			// The item manager must be set before registration; if it is set later, OnRegister
			// passes no handler and no hook ever runs.
			if (this.D() != null)
			{
				this.D().B(new Action<ItemManager.Event, ItemManager.NotifyEventArgs>(this.OnItemManagerEvent));
			}
		}

		public override void OnRemove()
		{
			if (this.D() != null)
			{
				this.D().b(new Action<ItemManager.Event, ItemManager.NotifyEventArgs>(this.OnItemManagerEvent));
			}
		}

		private void OnItemManagerEvent(ItemManager.Event eventType, ItemManager.NotifyEventArgs args)
		{
			// Events other than these four are ignored.
			switch (eventType)
			{
			case ItemManager.Event.AddEntry:
				this.a(args);
				break;
			case ItemManager.Event.RemovedEntry:
			case ItemManager.Event.ArchivedEntry:
				this.B(args);
				break;
			case ItemManager.Event.UpdatedValue:
				this.A(args);
				break;
			}
		}

		protected abstract void A(ItemManager.NotifyEventArgs args);

		protected abstract void a(ItemManager.NotifyEventArgs args);

		protected abstract void B(ItemManager.NotifyEventArgs args);
	}
}
