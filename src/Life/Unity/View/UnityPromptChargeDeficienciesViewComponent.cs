/*
 * A simple prompt that, once its view is registered, gives the window's deficiency processor the
 * invoices of its offer item that are in underflow. It then finishes the base registration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Linq;
using Common.Mvc;
using Life.Model;
using static Life.Model.ChargeDefinition;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public sealed class UnityPromptChargeDeficienciesViewComponent : UnityPromptSimpleViewComponent
	{
		readonly OfferItem offerItem;

		public UnityPromptChargeDeficienciesViewComponent(object owner,
														  UnityViewProxy facade,
														  string asset,
														  string title,
														  OfferItem offerItem,
														  Action<object, ViewEventArguments> eventCallback = null)
			: base(owner, facade, asset, title, null, eventCallback)
		{
			this.offerItem = offerItem;
		}

		protected override void OnViewRegistered()
		{
			// ToList copies the filtered invoices and AsReadOnly wraps that copy, so the processor
			// gets a fixed snapshot. An offer with no underflowing invoice yields an empty
			// collection.
			ReadOnlyCollection<ChargeInvoice> deficiencies = offerItem.Invoices.Where((c) => c.Underflow).ToList().AsReadOnly();

			IUnityPromptChargeDeficienciesProcessor processor = DisplayElement.GetComponentInWindowGameObject<IUnityPromptChargeDeficienciesProcessor>(false) as IUnityPromptChargeDeficienciesProcessor;

			processor.SetDeficiencies(deficiencies);

			// Base registration runs only after the processor has its deficiencies.
			base.OnViewRegistered();
		}
	}
}
