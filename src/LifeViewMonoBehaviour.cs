using System.Linq;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	public abstract partial class DialogueGenericOfferItemsContainerBase : DialogueBase, IUnityCustomOfferItemsProcessor, IUnityGeneralOfferItemsProcessor
	{
		#region Runtime methods

        /**
		 * Refreshes the instances, recreating as necessary.
		 */
		public void Refresh()
		{
			// The map from invoice to dialogue is rebuilt on every pass, so it only holds invoices
			// of the current offer items.
			dialogueByChargeInvoice.Clear();
			var invoiceIndex = 0;
			
			// Process the offer items
			if (null != offerItems)
			{
				foreach (var offer in offerItems)
				{
					foreach (var invoice in offer.Invoices)
					{
						DialogueBase dialogue = null;
						
						// Reuse an existing instance if possible
						if (invoiceIndex < dialogueInstances.Count)
						{
							// Instances are reused by position: the nth invoice across all offers
							// takes the nth pooled dialogue, whatever offer it came from.
							dialogue = dialogueInstances[invoiceIndex];
							invoiceIndex++;
							Refresh(dialogue, invoice);
							dialogue.RefreshParentPanels();
						}
						else
						{
							// Instantiate a new instance
							var go = UnityUIHelper.CreateChild(ItemsGrid.gameObject, ItemPrefab, false);
							dialogue = UnityGameObjectHelper.FindComponent<DialogueBase>(go, true);
							dialogue.name = string.Format(Life.Model.UnityTypes.Keys.ItemNameFormat, invoiceIndex++);
							Refresh(dialogue, invoice);
							if (null != GetViewProxy())
							{
								dialogue.Load(GetViewProxy());
							}
							else
							{
								// With no view proxy yet, the new dialogue is added to the child
								// dialogues here, so the add below skips it.
								GetChildDialogues().Add(dialogue);
							}

							dialogueInstances.Add(dialogue);
							if (false == GetChildDialogues().Contains(dialogue))
							{
								GetChildDialogues().Add(dialogue);
							}
						}

						dialogue.gameObject.SetActive(true);
						// Dictionary.Add throws on a duplicate key, so the same invoice must not
						// appear twice across the offer items.
						dialogueByChargeInvoice.Add(invoice, dialogue);
					}
				}
			}
			
			// Disable the unused instances.
			for (var i = invoiceIndex; i < dialogueInstances.Count; i++)
			{
				// Surplus instances are only deactivated, never destroyed, so the pool keeps its
				// largest size for later refreshes.
				dialogueInstances[i].gameObject.SetActive(false);
			}

			isDirty = false;
			ItemsGrid.Reposition();
		}

		/**
		 * Refreshes the charge invoice for the dialogue and the offer items processor
		 * 
		 * @param dialogue      The dialogue
		 * @param chargeInvoice The charge invoice
		 */
		private void Refresh(DialogueBase dialogue, ChargeDefinition.ChargeInvoice chargeInvoice)
		{
			// The item prefab must carry both processor components; otherwise the cast yields null
			// and the call throws.
			var invoiceProcessor = dialogue.GetComponent(typeof(IUnityChargeInvoiceProcessor)) as IUnityChargeInvoiceProcessor;
			invoiceProcessor.SetChargeInvoice(chargeInvoice);
			
			var offerItemsProcessor = dialogue.GetComponent(typeof(IUnityCustomOfferItemsProcessor)) as IUnityCustomOfferItemsProcessor;
			offerItemsProcessor.SetCustomOfferItemModels(invoiceOfferItems);
		}
		
		#endregion

		#region Behaviour

		/**
		 * Force-hides the item prefab.
		 */
		private void HideItemPrefab()
		{
			UnityUIHelper.HidePrefabs(new GameObject[] { ItemPrefab });
		}
		
		#endregion

		#region Utility methods
		/**
		 * Check if no offer item is given.
		 */
		private static bool IsInvalid(OfferItem offerItem)
		{
			return null == offerItem;
		}
		
		/**
		 * Check if an offer item is in the list of accepted families as defined on this dialogue component.
		 */
		private bool IsFamilyValid(OfferItem offerItem)
		{
			// A null offer item never passes the family filter.
			return null != offerItem && OfferFamiliesFilter.Contains(offerItem.GetDefinition().Family);
		}
		#endregion
	}
}
