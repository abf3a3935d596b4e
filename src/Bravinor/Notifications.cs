using System.Collections.Generic;

namespace BraviNor.PlatformUtils
{
    /// <summary>
    /// Local notifications through the module of the platform the game is built for.
    /// </summary>
    public static class Notifications
    {
        private static IPUNotificationsModuleImpl module;

        private static IPUNotificationsModuleImpl Module
        {
            get
            {
                if (module == null)
                    module = CreateModule();
                return module;
            }
        }

        private static IPUNotificationsModuleImpl CreateModule()
        {
#if UNITY_ANDROID
            return new AndroidNotificationsModuleImpl();
#else
            return null;
#endif
        }

        public static void RegisterForNotifications()
        {
            Module.RegisterForNotifications();
        }

        public static void ScheduleNotification(int id, long delaySeconds, string title, string message)
        {
            Module.ScheduleNotification(id, delaySeconds, title, message);
        }

        public static void CancelAllNotifications(List<int> possibleNotificationIds)
        {
            Module.CancelAllNotifications(possibleNotificationIds);
        }
    }
}
