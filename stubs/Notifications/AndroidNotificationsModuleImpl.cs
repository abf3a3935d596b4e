// Stand-in for the Android side of the notifications library: nothing is posted to a device; the
// scheduled notifications are kept in Scheduled (by id) and each schedule and cancel is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraviNor.PlatformUtils
{
    public class AndroidNotificationsModuleImpl : BraviNor.IPUNotificationsModuleImpl
    {
        public class ScheduledNotification
        {
            public DateTime FireTime;
            public string Title;
            public string Text;
        }

        public static readonly Dictionary<int, ScheduledNotification> Scheduled = new Dictionary<int, ScheduledNotification>();

        public void RegisterForNotifications()
        {
            Debug.Log("Notifications registered");
        }

        public void ScheduleNotification(int notificationId, long delay, string title, string message)
        {
            var notification = new ScheduledNotification
            {
                FireTime = DateTime.Now.AddSeconds(delay),
                Title = title,
                Text = message
            };
            Scheduled[notificationId] = notification;
            Debug.Log("Notification scheduled: " + notificationId + " at " + notification.FireTime.ToString("yyyy-MM-dd HH:mm:ss") + " \"" + title + "\" \"" + message + "\"");
        }

        public void CancelNotification(int notificationId)
        {
            Scheduled.Remove(notificationId);
            Debug.Log("Notification cancelled: " + notificationId);
        }

        public void CancelAllNotifications(List<int> possibleNotificationIds)
        {
            foreach (var notificationId in possibleNotificationIds)
            {
                CancelNotification(notificationId);
            }
        }

        public int GetStartedNotificationId()
        {
            return -1;
        }
    }
}
