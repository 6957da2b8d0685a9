using System;
using System.Collections.Generic;
using Life.Model;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.Utility
{
	/// <summary>
	/// Helpers for NGUI windows: creating and hiding prefab copies, activation with or without a
	/// layout update, and the texts windows show for icons, times and offers.
	/// </summary>
	public static class UnityUIHelper
	{
		private static bool silent;

		/// <summary>
		/// A copy of the prefab under parent, with a reset local transform and the parent's layer.
		/// </summary>
		public static GameObject CreateChild(this GameObject parent, GameObject prefab, bool active = true)
		{
			GameObject child = NGUITools.AddChild(parent, prefab);
			child.SetActive(active);
			return child;
		}

		public static void AddChild(GameObject parent, GameObject child)
		{
			child.transform.parent = parent.transform;
			child.layer = parent.layer;
		}

		/// <summary>
		/// Prefabs stay in the window as templates for CreateChild; they are hidden, not removed.
		/// </summary>
		public static void HidePrefabs(params GameObject[] prefabs)
		{
			foreach (GameObject prefab in prefabs)
			{
				if (null != prefab)
				{
					prefab.SetActive(false);
				}
			}
		}

		public static void SetActive(GameObject gameObject, bool value)
		{
			if (gameObject.activeSelf != value)
			{
				gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// Like SetActive, but the object's parents are not told of the change.
		/// </summary>
		public static void SetActiveSilent(this GameObject gameObject, bool value)
		{
			silent = true;
			try
			{
				SetActive(gameObject, value);
			}
			finally
			{
				silent = false;
			}
		}

		/// <summary>
		/// Tells the panels above the object that its state changed, so that they update their
		/// layout.
		/// </summary>
		public static void NotifyStateChanged(this GameObject gameObject)
		{
			if (!silent)
			{
				RefreshParentPanels(gameObject);
			}
		}

		public static void RefreshParentPanels(GameObject gameObject)
		{
			for (Transform transform = gameObject.transform; null != transform; transform = transform.parent)
			{
				UIPanel panel = transform.GetComponent<UIPanel>();
				if (null != panel)
				{
					panel.Refresh();
				}
			}
		}

		public static void MakePixelPerfect(this Transform transform)
		{
			foreach (UIWidget widget in transform.GetComponentsInChildren<UIWidget>(true))
			{
				widget.MakePixelPerfect();
			}
		}

		public static string GetIconString(string icon)
		{
			return new UnityI18nIconFormatter().Format(icon);
		}

		/// <summary>
		/// Hours, minutes and seconds, e.g. 3725 gives 01:02:05; hours may exceed 24.
		/// </summary>
		public static string GetTimeString(int seconds)
		{
			TimeSpan time = TimeSpan.FromSeconds(seconds);
			return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
		}

		public static string GetOfferLocalizationTag(OfferDefinition offer)
		{
			return offer.LocalizationTag;
		}

		/// <summary>
		/// Puts a scroll view back where it was when the helper was made, after its content changed.
		/// </summary>
		public sealed class ResetScrollViewHelper
		{
			private readonly UIScrollView scrollView;
			private readonly Vector3 position;

			public ResetScrollViewHelper(UIScrollView scrollView)
			{
				this.scrollView = scrollView;
				if (null != scrollView)
				{
					this.position = scrollView.transform.localPosition;
				}
			}

			public void Reset()
			{
				if (null != scrollView)
				{
					scrollView.transform.localPosition = position;
					scrollView.ResetPosition();
				}
			}

			public static IEnumerable<ResetScrollViewHelper> CollectScrollViews(GameObject gameObject, bool includeInactive = false)
			{
				List<ResetScrollViewHelper> helpers = new List<ResetScrollViewHelper>();
				foreach (UIScrollView scrollView in gameObject.GetComponentsInChildren<UIScrollView>(includeInactive))
				{
					helpers.Add(new ResetScrollViewHelper(scrollView));
				}
				return helpers;
			}

			public static void ResetScrollViewHelpers(IEnumerable<ResetScrollViewHelper> helpers)
			{
				if (null != helpers)
				{
					foreach (ResetScrollViewHelper helper in helpers)
					{
						helper.Reset();
					}
				}
			}
		}
	}
}
