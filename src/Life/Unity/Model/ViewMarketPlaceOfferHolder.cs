using System.Collections.Generic;
using Common.Linq;
using Common.Serialization;
using Life.Model;

namespace Life.Unity.Model
{
	/// <summary>
	/// One slot of the market place: the offers it shows, its boost offer and the time until which
	/// it stays held back. UnityMarketPlaceMediator keeps the slots and saves them as JSON.
	/// </summary>
	public sealed class ViewMarketPlaceOfferHolder
	{
		public sealed class OfferEntity
		{
			[Property]
			public uint DefinitionId;
			[Property]
			public ushort Count = 1;
			[Property]
			public float Share = 1.0f;
			[System.NonSerialized]
			public OfferItem OfferItem;
		}

		[Property]
		public int Index;
		[Property]
		public string LocalizationTag;
		[Property]
		public long DestructTimeFinish;
		[Property]
		public bool IsDirty;
		[Property]
		public List<OfferEntity> OfferEntities = new List<OfferEntity>();
		[System.NonSerialized]
		public OfferItem Offer;

		public ViewMarketPlaceOfferHolder()
		{
		}

		public ViewMarketPlaceOfferHolder(int index)
		{
			Index = index;
		}

		public IEnumerable<OfferItem> OfferItems
		{
			get { return OfferEntities.Where(entity => null != entity.OfferItem).Select(entity => entity.OfferItem); }
		}

		/// <summary>
		/// The boost offer, whose invoices hold the fee for ending the wait early.
		/// </summary>
		public OfferItem GetChargeDefinition()
		{
			return Offer;
		}

		/// <summary>
		/// Pending while held back; otherwise the first offer state that is not OK, or OK.
		/// </summary>
		public OfferState GetOfferState(long now)
		{
			if (DestructTimeFinish > now)
			{
				return OfferState.Pending;
			}
			foreach (var offerItem in OfferItems)
			{
				if (OfferState.OK != offerItem.State)
				{
					return offerItem.State;
				}
			}
			return OfferState.OK;
		}
	}
}
