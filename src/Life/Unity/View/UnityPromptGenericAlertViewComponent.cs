/*
 * Alert prompt whose text comes from localization: the constructor resolves the title, message and
 * button label ids through facade.d().GetValue and stores the results as placeholders. The base
 * receives no callback and no placeholders.
 */
using System;
using Life.Model;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public sealed class UnityPromptGenericAlertViewComponent : UnityPromptSimpleViewComponent
	{
		public UnityPromptGenericAlertViewComponent(Object ownerRef, UnityViewProxy facade, String titleId,
			String messageId, String approveButtonLabelId, String asset, String iconAsset)
			: base(ownerRef, facade, asset, iconAsset, null, null)
		{
			I18nPlaceholders i18nPlaceholders = new I18nPlaceholders();
			// The title text is stored under the "message" key, and the message text under
			// "messageName".
			i18nPlaceholders.Set("message", facade.d().GetValue(titleId));
			i18nPlaceholders.Set("messageName", facade.d().GetValue(messageId));
			i18nPlaceholders.Set("buttonLabel", facade.d().GetValue(approveButtonLabelId));
			// Replacing is safe here because the base constructor was given null placeholders and
			// added none.
			this.SetPlaceholders(i18nPlaceholders);
		}
	}
}
