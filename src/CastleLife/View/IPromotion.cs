using System;
using Common.Mvc;

namespace CastleLife.View
{
    /// <summary>
    /// A promotion run by the PromotionsMediator: presented when the view starts, fed the view
    /// notifications, and reporting when it has finished.
    /// </summary>
    public interface IPromotion : IDisposable
    {
        event Action<IPromotion> PromotionFinishedCallback;

        void PresentPromotion();

        bool CanPresentPromotion();

        void HandleNotification(IViewNotification notification);
    }
}
