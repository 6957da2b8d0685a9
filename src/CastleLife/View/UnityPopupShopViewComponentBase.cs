/*
 * Gives shop popup views a base that holds the parent mediator and asset name, exposes the
 * displayed element as a window, and turns the back action into a Back view event that is always
 * reported as handled. A subclass calls OnViewShown once its view is up, so that a
 * UnityShopMediator parent can reset its view-in-progress state.
 */
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
namespace CastleLife.View
{
	public abstract class UnityPopupShopViewComponentBase
		: UnityUIViewComponentBase
	{
		protected readonly IUnityModuleMediator ParentMediator;

		protected readonly string Asset;

		protected I18nManager I18n { get { return Facade.I18n; } }

		public UnityPopupShopViewComponentBase(
			IUnityModuleMediator parentMediator,
			UnityViewProxy viewProxy,
			string asset)
			: base(viewProxy)
		{
			ParentMediator = parentMediator;

			Asset = asset;
		}

		public new UnityWindowElement Window
		{
			get
			{
				return base.DisplayElement;
			}
		}

		protected void OnViewShown()
		{
			// Only a UnityShopMediator parent is told the view is built; any other parent is left as is.
			if (ParentMediator is UnityShopMediator)
			{
				(ParentMediator as UnityShopMediator).ResetViewInProgress();
			}
		}

		protected override bool OnBack()
		{
			OnViewEvent(this, new ViewEventArguments(ViewEventAction.Back));

			return true;
		}
	}
}
