/*
 * Notification carrying an identifier, an asset name, a root item and localization placeholders;
 * it is built with an empty constructor and filled field by field.
 */
using Common.Mvc;
using Life.Model;

namespace Life.Unity.View
{
	public sealed class UnityOpenPopupTileObjectNotification : CustomViewNotification<UnityOpenPopupTileObjectNotification>
	{
		public string Identifier;
		public string Asset;
		public RootItem Item;
		public I18nPlaceholders I18nPlaceholders;

		public UnityOpenPopupTileObjectNotification()
		{
		}
	}
}
