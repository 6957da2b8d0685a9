using System;
using System.Collections.Generic;
using Life.Model.Data;

namespace Life.Model
{
	/// <summary>
	/// A group of offer definitions.
	/// </summary>
	public class OfferDefinitionGroup : DefinitionGroupCollection<OfferDefinition>
	{
		#region Constructor.
		/// <inheritdoc/>
		internal OfferDefinitionGroup(DefinitionManager manager) :
			base(manager, 14u)
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Determines the offer definition with an explicit payment identifer.
		/// </summary>
		/// <param name="payment">The payment.</param>
		/// <returns>An offer definition, <c>null</c> if no matching offers were found.</returns>
		/// <exception cref="ArgumentException">Thrown when more than one offer
		/// definition was found.</exception>
		public OfferDefinition GetDefinition(string payment)
		{
			// A null or empty payment never matches, so free offers cannot be found through this
			// overload.
			if (false == string.IsNullOrEmpty(payment))
			{
				// SingleOrDefault throws when two definitions share a payment identifier, so
				// payment identifiers must be unique among definitions.
				return Common.Linq.Enumerable.SingleOrDefault<OfferDefinition>(Entries, d => (d.PaymentIdentifier == payment));
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets all offer definitions with a non-empty payment identifier.
		/// </summary>
		/// <returns>A collection of offer definitions.</returns>
		public IEnumerable<OfferDefinition> GetPaidOffers()
		{
			// Returns the same set that the payment overload of GetDefinition can reach one by
			// one.
			return Common.Linq.Enumerable.Where<OfferDefinition>(Entries, OfferDefinitionGroup.IsPaidOffer);
		}

		/// <summary>
		/// Gets the offer for a specified category and category item.
		/// </summary>
		/// <param name="rootDefinition">The root definition.</param>
		/// <param name="predicate">Use this function to filter the resulting collection.</param>
		/// <returns>An offer definition, <c>null</c> if no offer was found.</returns>
		/// <exception cref="ArgumentException">Thrown when more than one offer
		/// definition matches the parameters.</exception>
		public OfferDefinition GetDefinition(RootDefinition rootDefinition, Func<OfferDefinition, bool> predicate = null)
		{
			if (null == predicate)
			{
				// Parents are compared by reference equality unless the definition type overloads
				// ==; more than one offer under the same parent throws.
				return Common.Linq.Enumerable.SingleOrDefault<OfferDefinition>(Entries, d => (d.B() == rootDefinition));
			}
			else
			{
				// The parent check runs first, so the predicate is only called for this root's
				// offers.
				return Common.Linq.Enumerable.SingleOrDefault<OfferDefinition>(Entries, d => ((d.B() == rootDefinition) && predicate(d)));
			}
		}

		/// <summary>
		/// Gets the first offer for a specified category item that passes the predicate, if one is given.
		/// </summary>
		public OfferDefinition FindOffer(RootDefinition rootDefinition, Func<OfferDefinition, bool> predicate) { return Common.Linq.Enumerable.FirstOrDefault<OfferDefinition>(Entries, d => ((d.B() == rootDefinition) && (null == predicate || predicate(d)))); }

		public OfferDefinition A(RootDefinition rootDefinition, Func<OfferDefinition, bool> predicate) { return FindOffer(rootDefinition, predicate); }

		private static bool IsPaidOffer(OfferDefinition definition)
		{
			return false == string.IsNullOrEmpty(definition.PaymentIdentifier);
		}
		#endregion

		#region ItemGroupCollection implementation
		/// <inheritdoc/>
		public override Type B()
		{
			return typeof(OfferDefinition);
		}

		/// <inheritdoc/>
		public override Type b()
		{
			return typeof(List<OfferDefinition>);
		}
		#endregion
	}
}
