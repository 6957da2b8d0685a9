namespace Common.Mvc
{
	using System;

	/// <summary>
	/// A named mediator; the view sets its group and handler when it registers it.
	/// </summary>
	public abstract class BaseMediator : IViewMediator, IViewObserver
	{
		private readonly string name;

		private string groupName;

		private IMvcHandler mvc;

		protected BaseMediator(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// A mediator built without a name goes by the name of its type.
		/// </summary>
		public string GetName()
		{
			return name ?? GetType().FullName;
		}

		public string GetGroupName()
		{
			return groupName;
		}

		public IMvcHandler Mvc
		{
			get { return mvc; }
		}

		public void Register(IMvcHandler mvc, string groupName)
		{
			this.mvc = mvc;
			this.groupName = groupName;
			Initialize();
		}

		public void Remove()
		{
			Destroyed();
		}

		public virtual void Initialize()
		{
		}

		public virtual void Setup()
		{
		}

		public virtual void Destroyed()
		{
		}

		public virtual void HandleNotification(IViewNotification notification)
		{
		}
	}

	/// <summary>
	/// Base of the game's mediators: on registration it subscribes its notifications; it sets
	/// itself up (OnRegister) when the view sets it up; it tears down when removed.
	/// </summary>
	public abstract class CustomMediator<T> : BaseMediator, IDisposable
	{
		protected CustomMediator() : base(null)
		{
		}

		public override void Initialize()
		{
			RegisterNotificationInterests();
		}

		public override void Setup()
		{
			OnRegister();
		}

		public override void Destroyed()
		{
			OnRemove();
		}

		public virtual void RegisterNotificationInterests()
		{
		}

		public virtual void OnRegister()
		{
		}

		public virtual void OnRemove()
		{
		}

		public IController GetController()
		{
			return Mvc.GetController();
		}

		public IView GetView()
		{
			return Mvc.GetView();
		}

		public TProxy GetProxy<TProxy>() where TProxy : class
		{
			return Mvc.Proxy<TProxy>();
		}

		/// <summary>
		/// Takes the mediator out of the view it is registered in, which tears it down.
		/// </summary>
		public virtual void Dispose()
		{
			if (Mvc != null) Mvc.GetView().RemoveView(GetName());
		}
	}
}
