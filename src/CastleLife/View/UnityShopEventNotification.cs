/*
 * A custom event notification that carries the shop definition the event refers to.
 */
using Common.Mvc;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.View;

namespace CastleLife.View
{
	public sealed class UnityShopEventNotification
		: UnityCustomEventNotification<UnityShopEventNotification>
	{
		public InherenceDefinition ShopDefinition;
	}
}
