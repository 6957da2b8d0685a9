/*
 * Shows or hides a coins indicator on a fortune wheel tile, driven by DataUpdated events from the
 * bridge passed to Setup; the subscription moves with each Setup and is dropped on destroy.
 */
using CastleLife.View;
using Life.Model;
using Life.Model.Data;
using static LifeViewMonoBehaviour;
using UnityEngine;
namespace CastleLife.View
{
	public class TileObjectFortuneWheelBase : TileObjectDisplayObjectBase
	{
		[SerializeField]
		private GameObject coinsAvaible;
        private FortuneWheelBridge bridge;
		public TileObjectFortuneWheelBase()
		{
		}
		private void OnDestroy()
		{
			if (this.bridge != null)
			{
				this.bridge.DataUpdated -= OnUpdated;
			}
		}
		/// <summary>
		/// Setup only subscribes, so the indicator keeps its current state until the bridge next
		/// raises DataUpdated; a null bridge throws at the += line.
		/// </summary>
		public void Setup(FortuneWheelBridge bridge)
		{
			if (this.bridge != null)
			{
				this.bridge.DataUpdated -= OnUpdated;
			}
			this.bridge = bridge;
			this.bridge.DataUpdated += OnUpdated;
		}
		public void SetCoinAvaible(bool coinAvaible)
		{
			if (this.coinsAvaible != null)
			{
				this.coinsAvaible.SetActive(coinAvaible);
			}
		}
		private void OnUpdated()
		{
			this.SetCoinAvaible(this.bridge != null && this.bridge.CurrentCoinsOfferItem != null && this.bridge.CurrentCoinsOfferItem.State == OfferState.OK);
		}
	}
}
