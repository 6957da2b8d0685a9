namespace Common.Mvc
{
	using System;
	using System.Collections.Generic;

	public interface IModelProxy
	{
		string GetName();

		/// <summary>
		/// Called by the model when the proxy is registered.
		/// </summary>
		void Register(IMvcHandler mvc);

		/// <summary>
		/// Called by the model when the proxy is removed.
		/// </summary>
		void Remove();
	}

	public interface IModel
	{
		void RegisterModelProxy(IModelProxy proxy);

		void RemoveModelProxy<T>() where T : class;

		IModelProxy RetrieveModelProxy(string proxyName);

		T GetProxy<T>() where T : class;

		bool Exists<T>() where T : class;
	}

	/// <summary>
	/// Holds the proxies by name.
	/// </summary>
	public class Model : IModel
	{
		private readonly Dictionary<string, IModelProxy> proxyMap = new Dictionary<string, IModelProxy>();

		private readonly object syncRoot = new object();

		public IMvcHandler Mvc { get; set; }

		/// <summary>
		/// A proxy registered under a name in use replaces the one before it.
		/// </summary>
		public virtual void RegisterModelProxy(IModelProxy proxy)
		{
			if (proxy == null) throw new ArgumentNullException("proxy");

			lock (syncRoot)
			{
				proxyMap[proxy.GetName()] = proxy;
			}
			proxy.Register(Mvc);
		}

		/// <summary>
		/// Removes the first registered proxy that is a T, if any.
		/// </summary>
		public virtual void RemoveModelProxy<T>() where T : class
		{
			IModelProxy proxy;
			lock (syncRoot)
			{
				proxy = GetProxy<T>() as IModelProxy;
				if (proxy == null) return;
				proxyMap.Remove(proxy.GetName());
			}
			proxy.Remove();
		}

		public virtual IModelProxy RetrieveModelProxy(string proxyName)
		{
			IModelProxy proxy;
			lock (syncRoot)
			{
				proxyMap.TryGetValue(proxyName, out proxy);
			}
			return proxy;
		}

		/// <summary>
		/// The first registered proxy that is a T, or null.
		/// </summary>
		public T GetProxy<T>() where T : class
		{
			lock (syncRoot)
			{
				foreach (var proxy in proxyMap.Values)
				{
					var result = proxy as T;
					if (result != null) return result;
				}
			}
			return null;
		}

		public bool Exists<T>() where T : class
		{
			return GetProxy<T>() != null;
		}
	}

	public static class CustomProxy
	{
		public static string NameOf(Type type)
		{
			return type.FullName;
		}
	}

	/// <summary>
	/// Base of the proxies: registered under the name of its own type, it reaches the view to
	/// send notifications once registered.
	/// </summary>
	public abstract class CustomProxy<T> : IModelProxy
	{
		private IMvcHandler mvc;

		public static string NameOf(Type type)
		{
			return CustomProxy.NameOf(type);
		}

		public virtual string GetName()
		{
			return NameOf(GetType());
		}

		public IView A()
		{
			return mvc.GetView();
		}

		public void Register(IMvcHandler mvc)
		{
			this.mvc = mvc;
			OnRegister();
		}

		public void Remove()
		{
			OnRemove();
		}

		public virtual void OnRegister()
		{
		}

		public virtual void OnRemove()
		{
		}
	}
}
