/*
 * Declares an empty sealed notification type deriving from CustomViewNotification with itself as
 * type argument; it carries no data.
 */
namespace CastleLife.View
{
    using Common.Mvc;
    using Life.Controller;
    using Life.Model;
    using Life.Model.Data;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Model;
    using Life.Unity.Utility;
    using Life.Unity.View;
    using UnityEngine;
    using Life.View;

    public sealed class UnityOpenMarketPlaceNotification : CustomViewNotification<UnityOpenMarketPlaceNotification>
    {
    }
}
