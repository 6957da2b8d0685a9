/*
 * Renders one step of the fortune wheel progress row: a reached marker, a day label and an
 * optional reward icon with its amount, each updated only when its serialized reference is
 * assigned. Transform and GameObject are looked up once and cached.
 */
using System;
using Life.Model;
using Life.Model.Data;
using UnityEngine;
namespace Life.View
{
	public class FortuneWheelProgressItemBase : MonoBehaviour
	{
		private Transform localCachedTransform;
		private GameObject localCachedGameObject;
		[SerializeField]
		private GameObject progressReachedView;
		[SerializeField]
		private UILabel dayLabel;
		[SerializeField]
		private FortuneWheelResourceRewardBase ressoureMgr;
		public FortuneWheelProgressItemBase()
		{
		}
		internal Transform transformCached
		{
			get
			{
				if (this.localCachedTransform == null)
				{
					this.localCachedTransform = base.transform;
				}
				return this.localCachedTransform;
			}
		}
		internal GameObject gameObjectCached
		{
			get
			{
				if (this.localCachedGameObject == null)
				{
					this.localCachedGameObject = base.gameObject;
				}
				return this.localCachedGameObject;
			}
		}
		/// <summary>
		/// Omitting reward hides the reward view; a given reward shows it and sets its amount,
		/// converted with Convert.ToString under the current culture, together with the icon of its
		/// GainDefinition.
		/// </summary>
		public void SetProgressItem(bool progressReached, string day, RewardDefinition reward = default(RewardDefinition))
		{
			if (this.progressReachedView != null)
			{
				this.progressReachedView.SetActive(progressReached);
			}
			if (this.dayLabel != null)
			{
				this.dayLabel.text = day;
			}
			if (this.ressoureMgr != null)
			{
				this.ressoureMgr.gameObjectCached.SetActive(reward != null);
			}
			if (reward != null && this.ressoureMgr != null)
			{
				this.ressoureMgr.SetValues(Convert.ToString(reward.Amount), reward.GainDefinition.Icon);
			}
		}
	}
}
