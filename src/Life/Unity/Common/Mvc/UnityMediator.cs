/*
 * Base mediator that meets the loading contract UnityLoader expects. Loaded raises LoadFinished,
 * and by default both PublishParameters and OnComponentLoaded call it immediately; subclasses
 * override these to report loading later. Facade looks up the UnityViewProxy on first use and
 * caches it.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Unity.Model;
using Life.Unity.View;

namespace Life.Unity.Common.Mvc
{
	/// <summary>
	/// 提供一个idicator轻松实现订阅/释放 
	/// </summary>
	public abstract class UnityMediator<T0> : CustomMediator<T0>, IUnityModuleMediator
	{
		private UnityViewProxy viewProxyCached;

		/// <summary>
		/// 加载步骤的index.
		/// </summary>
		public long LoadingIndex { get; set; }

		public virtual event Action<IUnityModuleMediator> LoadFinished;

		public UnityViewProxy Facade
		{
			get
			{
				// A missing proxy is not cached, so later reads look it up again. Once found, the
				// proxy is kept.
				if (viewProxyCached == null)
				{
					if (GetProxy<UnityViewProxy>() == null)
					{
						return null;
					}
					viewProxyCached = GetProxy<UnityViewProxy>();
				}

				return viewProxyCached;
			}
		}

		public UnityViewProxy ViewProxy { get { return Facade; } }

		public virtual void PublishParameters()
		{
			Loaded();
		}

		public virtual void RemoveAllLoadFinishedCallbacks()
		{
			// Drops every subscriber, including any that were not added by the loader.
			LoadFinished = null;
		}

		public virtual void Loaded()
		{
			if (LoadFinished != null) LoadFinished(this);
		}

		public virtual void OnComponentLoaded(IUnityViewComponent component)
		{
			Loaded();
		}

		public virtual void BecomeDeaf()
		{
		}
	}
}
