/*
 * Wraps a view notification so tree decorators can test its type.
 */
using Common.Mvc;
using Life.Model;

namespace Life.Unity.Model
{
    public sealed class NotificationEvent : IBehaviourTreeEvent
    {
        public IViewNotification Notification;
    }    
}
