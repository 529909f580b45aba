/*
 * Event payload that carries a notification's title, message text and an integer serial number.
 */
using System;

namespace ZalriLia.App.LocalNotifications
{
    public class NotificationEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public int Serial { get; set; }
    }
}
