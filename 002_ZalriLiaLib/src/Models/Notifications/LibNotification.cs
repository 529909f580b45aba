/*
 * Record of one notification: the device it concerns, when it happened, its type and its text.
 */
using ZalriLia.Lib.Models.MasterData;
using System;

namespace ZalriLia.Lib.Models.Notifications
{
    public class LibNotification : LibF2xp
    {
        public string NotificationDevice { get; set; }
        public DateTime NotificationTime { get; set; }
        public EnumNotificationType NotificationType { get; set; }
        public string NotificationText { get; set; }
    }
}
