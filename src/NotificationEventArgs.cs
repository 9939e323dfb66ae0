/*
 * Carries a notification's title and message to NotificationReceived handlers.
 */
using System;

namespace myvehicles
{
    public class NotificationEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
