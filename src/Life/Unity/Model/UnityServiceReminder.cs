/*
 * Schedules and cancels local notifications on Android by calling static methods of a Java class
 * through AndroidJavaClass. On any other platform the class handle stays null and every method
 * does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Life.Unity.Model
{
    public sealed class UnityServiceReminder
    {
        private readonly AndroidJavaClass alarmClass;

        public UnityServiceReminder()
        {
            if (UnityEngine.Application.platform != RuntimePlatform.Android)
            {
                return;
            }
            alarmClass = new AndroidJavaClass(za.bhw.kB());
        }

        public void AddNotification(string channelName, string title, string message, int fireHour, int fireMinute)
        {
            if (null != alarmClass)
            {
                // CallStatic matches the Java method by its argument types, so the order and types
                // passed here must match that method.
                alarmClass.CallStatic(za.bhw.kb(), channelName, title, message, fireHour, fireMinute);
            }
        }

        public void AddNotification(string channelName, string title, string message, int year, int month, int day, int hour = 14)
        {
            if (null != alarmClass)
            {
                // Only year, month and day are passed to the Java method.
                alarmClass.CallStatic(za.bhw.kC(), channelName, title, message, year, month, day);
            }
        }

        /// <summary>
        /// Cancels each id in the first sequence with one Java method and each id in the second
        /// with another. Either sequence may be empty, but a null one throws when it is enumerated.
        /// </summary>
        public void RecancelAlarm(IEnumerable<int> nottifitionIds, IEnumerable<int> repeatNotificationIds)
        {
            if (null != alarmClass)
            {
                foreach (int pendingIntentRequestCode in nottifitionIds)
                {
                    alarmClass.CallStatic(za.bhw.kc(), pendingIntentRequestCode);
                }
                foreach (int notificationId in repeatNotificationIds)
                {
                    alarmClass.CallStatic(za.bhw.kD(), notificationId);
                }
            }
        }
    }
}
