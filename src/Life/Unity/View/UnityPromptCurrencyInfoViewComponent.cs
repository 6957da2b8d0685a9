/*
 * Fills a prompt window with data about one definition once the window has loaded. If the
 * definition is a resource whose categories include the category returned by Categories.A(9117U),
 * the window's data processor gets the definition and, when one exists, its first category with an
 * asset. Otherwise it collects shop offers for harvest buildings that reward the definition,
 * following construct offers when a building has no shop offer of its own. If any offers are
 * found, the controller is asked to build offer items and the filtered items reach the processor
 * through a callback; if none are found, the processor gets the definition alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public sealed class UnityPromptCurrencyInfoViewComponent : UnityPromptViewComponentBase
	{
		/// <summary>
		/// Used only to send the offer-list request.
		/// </summary>
		private readonly IController controller;				 
		private readonly RootDefinition definition;
		private readonly String iconAsset;
		
		public UnityPromptCurrencyInfoViewComponent(Object ownerRef, UnityViewProxy facade, IController controller, String asset,
			String iconAsset, RootDefinition definition)
			: base(facade, asset)
		{
			this.controller = controller;
			this.definition = definition;
			this.iconAsset = iconAsset;
		}
		
		protected override void OnLoadComplete()
		{
			// SetActiveInternal passes one flag to both of these calls; here the element is shown
			// while false goes to SelectCompatibleManager.
			this.DisplayElement.SelectCompatibleManager(false);
			this.DisplayElement.SetActiveInSelf(true);
			List<OfferDefinition> list = new List<OfferDefinition>();
			ResourceDefinition resourceDefinition = this.definition as ResourceDefinition;
			// True only for a ResourceDefinition whose categories contain that category. A
			// non-resource definition short-circuits to false, so resourceDefinition is non-null
			// whenever this is true, which the category lookup below relies on.
			bool hasCurrencyCategory = null != resourceDefinition && resourceDefinition.ResourceCategoryDefinitions.Contains(base.Facade.c().Categories.A(9117U));
			// Candidate buildings have BV equal to 1 or the crafting family, and at least one
			// reward from B() whose GainDefinition equals this definition under ==.
			using(IEnumerator<HarvestBuildingDefinition> enumerator = (from c in base.Facade.c().HarvestBuildings.Entries where (c.BV == 1 || c.Family == Family.HarvestBuildingCrafting) && c.B().Any((RewardDefinition reward) => this.definition == reward.GainDefinition) select c).GetEnumerator())
			{
				while(enumerator.MoveNext())
				{
					HarvestBuildingDefinition item = enumerator.Current;
					// First shop-family offer whose B() is this building, or null if there is
					// none.
					OfferDefinition offerDefinition = (from c in base.Facade.c().Offers.Entries
						where c.B() == item && c.Family == Family.OfferShop
						select c).FirstOrDefault<OfferDefinition>();
					RootDefinition iteratedBuilding = item;
					// Walks construct offers: find one whose B() is the current building, move to
					// the first entry of its c() with the same family, then look for a shop offer
					// on that entry. Example: building X has no shop offer, construct offer O has
					// B() == X, and O.c() holds Y of X's family; a shop offer with B() == Y is
					// then added to the list.
					while(null == offerDefinition)
					{
						OfferDefinition constructOffer = (from c in base.Facade.c().Offers.Entries
							where c.Family == Family.OfferConstruct && c.B() == iteratedBuilding
							select c).FirstOrDefault<OfferDefinition>();
						if(null == constructOffer)
						{
							break;
						}
						iteratedBuilding = (from c in constructOffer.c()
							where c.Family == iteratedBuilding.Family
							select c).FirstOrDefault<RootDefinition>();
						offerDefinition = (from c in base.Facade.c().Offers.Entries
							where c.B() == iteratedBuilding && c.Family == Family.OfferShop
							select c).FirstOrDefault<OfferDefinition>();
					}
					// Buildings with no reachable shop offer are skipped, and the same offer can
					// be added once per building that reaches it.
					if(null != offerDefinition)
					{
						list.Add(offerDefinition);
					}
				}
			}
			if(hasCurrencyCategory)
			{
				// Picks the first category of the resource that has a non-empty Asset.
				CategoryDefinition categoryDefinition = (from c in resourceDefinition.ResourceCategoryDefinitions
					where !string.IsNullOrEmpty(c.Asset)
					select c).FirstOrDefault<CategoryDefinition>();
				Dictionary<string, object> customData;
				// The "category" key is present only when such a category exists.
				if(null != categoryDefinition)
				{
					customData = new Dictionary<string, object>
					{
						{
							"definition",
							this.definition
						},
						{
							"category",
							categoryDefinition
						}
					};
				}
				else
				{
					customData = new Dictionary<string, object>
					{
						{
							"definition",
							this.definition
						}
					};
				}
				IUnityDataProcessor unityDataProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityDataProcessor>(false) as IUnityDataProcessor;
				unityDataProcessor.A(customData);
			}
			else
			{
				// With no offers there is no controller round trip, and the processor receives
				// only the definition.
				if(0 < list.Count)
				{
					// The built offer items come back through Callback, not as a return value.
					this.controller.SendNotification(new OfferCreateListNotification
					{
						Definitions = list,
						Callback = delegate(ICollection<OfferItem> items)
						{
							// Drops items whose B() is NoRequirements; the query is lazy, so it is
							// evaluated when the processor enumerates it.
							IEnumerable<OfferItem> value = from c in items
							where c.B() != OfferState.NoRequirements
							select c;
							Dictionary<string, object> itemsData = new Dictionary<string, object>
							{
								{
									"definition",
									this.definition
								},
								{
									"items",
									value
								}
							};
							IUnityDataProcessor itemsProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityDataProcessor>(false) as IUnityDataProcessor;
							itemsProcessor.A(itemsData);
						}
					});
				}
				else
				{
					Dictionary<string, object> definitionData = new Dictionary<string, object>
					{
						{
							"definition",
							this.definition
						}
					};
					IUnityDataProcessor definitionProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityDataProcessor>(false) as IUnityDataProcessor;
					definitionProcessor.A(definitionData);
				}
			}
			// Base load handling runs after the data has been passed to the processor or requested
			// from the controller.
			base.OnLoadComplete();
		}
	}
}
