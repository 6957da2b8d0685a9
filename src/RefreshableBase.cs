/*
 * Base for views tied to their parent dialogue. Setup runs once, from Unity's Awake or an earlier
 * Init call: it finds the nearest DialogueBase above the object as ContentLoader and subscribes
 * HandlePropertyChanged to its OnPreloadComplete, and OnDestroy unsubscribes it. Derived classes
 * can also use an optional periodic refresh. TimerInit turns the millisecond interval into seconds
 * with a small random offset, and each read of RefreshFlag advances the timer and reports when an
 * interval has passed.
 */
using Life.Unity.Model;
using Life.Unity.Utility;
using System;
using System.Diagnostics;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	public abstract class RefreshableBase : MonoBehaviour
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IUnityWindowContentLoader contentLoader;
		protected bool isInitialized;
		private int seed;
		public int RefreshIntervalInMilliSeconds;						//Time is specified per miliseconds - if it should be disabled enter negative or zero value

		protected virtual void HandlePropertyChanged(object sender, EventArgs e)
		{
		}
		public IUnityWindowContentLoader ContentLoader { get { return this.contentLoader; } private set { this.contentLoader = value; } }
		/// <summary>
		/// Null when the content loader is not a DialogueBase.
		/// </summary>
		protected DialogueBase Substitute { get { return this.contentLoader as DialogueBase; } }
		protected UnityViewProxy ViewProxy { get { return null != this.contentLoader ? this.contentLoader.Facade : null; } }
		// True once per elapsed refresh interval; see CheckAutoRefresh.
		protected bool RefreshFlag { get { return TimerIteration(); } }
		protected float? interval;
		protected float timer;

		protected virtual void Init()
		{
			// Allows setup before Unity has called Awake. A later Unity Awake skips the setup.
			if (!isInitialized)
				Awake();
		}

		protected virtual void Awake()
		{
			if (isInitialized)
				return;
			// Random offset of -50 to 49 ms (the int Range excludes its maximum), which gives
			// components with the same interval slightly different periods.
			seed = UnityEngine.Random.Range(-50, 50);

			ContentLoader = (IUnityWindowContentLoader)UnityGameObjectHelper.FindParentComponent<DialogueBase>(this.gameObject, true);
			if (ContentLoader != null)
				ContentLoader.OnPreloadComplete += HandlePropertyChanged;

			isInitialized = true;
		}

		protected virtual void OnDestroy()
		{
			if (ContentLoader != null)
				ContentLoader.OnPreloadComplete -= HandlePropertyChanged;
		}

        public virtual void Refresh()
        {

        }

        public void A()
        {
            Refresh();
        }

        public IUnityWindowContentLoader a()
        {
            return ContentLoader;
        }

		protected void CheckAutoRefresh()
		{
			TimerInit();
		}

		protected void TimerInit()
		{
			// Zero or negative values leave interval null, so TimerIteration never returns true;
			// 1000 ms with a seed of -20 gives 0.98 s.
			if (0 < RefreshIntervalInMilliSeconds)
				interval = (float)(RefreshIntervalInMilliSeconds + seed) / 1000f;
		}

		protected bool TimerIteration()
		{
			if (interval != null)
			{
				float deltaTime = Time.deltaTime;

				// The timer only advances when TimerIteration is called, so RefreshFlag must be
				// read every frame for the interval to follow real time.
				timer += deltaTime;

				if (interval != null && timer >= interval)
				{
					// Subtracting rather than zeroing keeps the leftover time; if more than one
					// interval has piled up, later calls return true again until the timer drops
					// below the interval.
					timer -= (float)interval;
					return true;
				}
			}

			return false;
		}
	}
}
