using System.Collections.Generic;

namespace BraviNor
{
    /*
    Interface that must be implemented by each platform-specific notification implementation.
    */
    public interface IPUNotificationsModuleImpl
    {
        void RegisterForNotifications();
        void ScheduleNotification(int notificationId, long delay, string title, string message);
        void CancelNotification(int notificationId);
        /// <summary>
        /// Callers must pass every id they may have scheduled, since cancellation works from this
        /// list.
        /// </summary>
        void CancelAllNotifications(List<int> possibleNotificationIds);
        int GetStartedNotificationId();
    }
}
