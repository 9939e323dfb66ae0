using System;

namespace myvehicles
{
    /// <summary>
    /// The device's local notifications.
    /// </summary>
    public interface INotificationManager
    {
        event EventHandler NotificationReceived;
        void Initialize();
        int ScheduleNotification(string title, string message);
    }
}
