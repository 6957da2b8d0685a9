/*
 * Behaviour tree event carrying a list of market place offer holders; Data is a plain read-write
 * property with no checks, so it may hold null.
 */
using System.Collections.Generic;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace CastleLife.View
{
    /// <summary>
    /// Behaviour tree event carrying market place offers.
    /// </summary>
    public class UnityMarketPlaceOfferChangeBehaviour : IBehaviourTreeEvent
    {
        private IList<ViewMarketPlaceOfferHolder> data;

        public IList<ViewMarketPlaceOfferHolder> Data
        {
            get { return this.data; }
            set { this.data = value; }
        }
    }
}
