/*
 * Pairs each of the first N available values with one active-state and one inactive-state button
 * GameObject and hides any spare buttons. Update shows one button of each pair and hides the
 * other, depending on whether the value is in the given set, then refreshes the panels of all
 * widgets. Lookups go from a value to either button, and from a button back to its value. After
 * Dispose both maps are empty, so the button getters return null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Life.Unity.Utility;


namespace Life.Unity.Model
{
	/// <summary>
	/// タブのボタンをアクティブステート、インアクティブステートの切り替え、管理を受け持つ。
	/// </summary>
	public class TabButtons<T0> : IDisposable where T0 : Life.Model.RootItem
	{
		private GameObject[] activeButtons;

		private GameObject[] inactiveButtons;

		private readonly Dictionary<Life.Model.RootItem, GameObject> activeButtonsByData = new Dictionary<Life.Model.RootItem, GameObject>();

		private readonly Dictionary<Life.Model.RootItem, GameObject> inactiveButtonsByData = new Dictionary<Life.Model.RootItem, GameObject>();

		/// <summary>
		/// Buttons are paired by index, so value i maps to activeButtons[i] and inactiveButtons[i];
		/// with 5 buttons and 3 values, buttons 3 and 4 of both lists are hidden and never mapped.
		/// Values past the button count are ignored, inactiveButtons must be at least as long as
		/// activeButtons, and a duplicate value makes Dictionary.Add throw.
		/// </summary>
		public TabButtons(IEnumerable<GameObject> activeButtons, IEnumerable<GameObject> inactiveButtons, IEnumerable<T0> availableValues)
		{
			this.activeButtons = activeButtons.ToArray();
			this.inactiveButtons = inactiveButtons.ToArray();

			var converted = availableValues.ToArray();
			var availableValuesCount = availableValues.Count();

			for(var i = 0; i < this.activeButtons.Length; i++)
			{
				if(i < availableValuesCount)
				{
					this.activeButtonsByData.Add(converted[i], this.activeButtons[i]);
					this.inactiveButtonsByData.Add(converted[i], this.inactiveButtons[i]);
				}
				else
				{
					this.activeButtons[i].gameObject.SetActive(false);
					this.inactiveButtons[i].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Every item in activeData must be a mapped value, or the indexer throws
		/// KeyNotFoundException. Values in the set get their inactive-state button shown and their
		/// active-state button hidden; every other mapped value gets the reverse.
		/// </summary>
		public void Update(IEnumerable<Life.Model.RootItem> activeData)
		{
			foreach(var item in activeData)
			{
				UnityUIHelper.SetActive(this.activeButtonsByData[item], false);
				UnityUIHelper.SetActive(this.inactiveButtonsByData[item], true);
			}

			// The query is lazy: it runs in the next foreach and enumerates activeData again for
			// each key through Contains.
			var non_active = this.activeButtonsByData.Where(_ => ! activeData.Contains(_.Key));

			foreach(var item in non_active)
			{
				UnityUIHelper.SetActive(this.activeButtonsByData[item.Key], true);
				UnityUIHelper.SetActive(this.inactiveButtonsByData[item.Key], false);
			}

			// Panels are refreshed only after all toggles are done, so widgets in both lists
			// redraw with their final state.
			foreach(var item in this.activeButtonsByData)
			{
				var panel = UnityGameObjectHelper.FindComponentRecursively<UIWidget>(item.Value, true).panel;

				if(null != panel)
				{
					panel.Refresh();
				}
			}

			foreach(var item in this.inactiveButtonsByData)
			{
				var panel = UnityGameObjectHelper.FindComponentRecursively<UIWidget>(item.Value, true).panel;

				if(null != panel)
				{
					panel.Refresh();
				}
			}
		}

		public GameObject GetActiveButton(Life.Model.RootItem key)
		{
			if(this.activeButtonsByData.ContainsKey(key))
			{
				return this.activeButtonsByData[key];
			}
			else
			{
				return null;
			}
		}

		public GameObject GetInactiveButton(Life.Model.RootItem key)
		{
			if(this.inactiveButtonsByData.ContainsKey(key))
			{
				return this.inactiveButtonsByData[key];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// The button is matched by reference in the active map first. A default pair has a null
		/// Key, so a miss falls through to the inactive map, where First throws
		/// InvalidOperationException if the button belongs to neither list. The result is null if
		/// the stored key is not a T0.
		/// </summary>
		public T0 GetData(UnityEngine.GameObject button)
		{
			var pair = this.activeButtonsByData.FirstOrDefault(_ => _.Value == button);
			var data = pair.Key;

			if(null == data)
			{
				data = this.inactiveButtonsByData.First(_ => _.Value == button).Key;
			}

			return data as T0;
		}

		public void Dispose()
		{
			this.activeButtonsByData.Clear();
			this.inactiveButtonsByData.Clear();

			this.activeButtons = null;
			this.inactiveButtons = null;

			GC.SuppressFinalize(this);
		}
	}
}
