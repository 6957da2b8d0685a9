namespace Common.Mvc
{
	using System;

	/// <summary>
	/// A part of the game that registers its proxies and commands when built and removes them
	/// on Dispose.
	/// </summary>
	public interface IModule : IDisposable
	{
	}

	public interface IMvcHandler
	{
		IController GetController();

		IView GetView();

		IModel ModelHandler { get; }

		T Proxy<T>() where T : class;
	}

	/// <summary>
	/// Joins one model, view and controller; a part left null is created.
	/// </summary>
	public class MvcHandler : IMvcHandler
	{
		private readonly Model model;

		private readonly View view;

		private readonly Controller controller;

		public MvcHandler(Model model, View view, Controller controller)
		{
			this.model = model ?? new Model();
			this.view = view ?? new View();
			this.controller = controller ?? new Controller();
			this.model.Mvc = this;
			this.view.Mvc = this;
		}

		public IController GetController()
		{
			return controller;
		}

		public IView GetView()
		{
			return view;
		}

		public IModel ModelHandler
		{
			get { return model; }
		}

		public T Proxy<T>() where T : class
		{
			return model.GetProxy<T>();
		}
	}
}
