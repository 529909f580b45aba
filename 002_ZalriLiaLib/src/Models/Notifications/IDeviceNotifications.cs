namespace ZalriLia.Lib.Models.Notifications
{
    /// <summary>
    /// Each flag is a per-device opt-in for one EnumNotificationType level: Info, Warning or Alarm.
    /// </summary>
    public interface IDeviceNotifications
    {
        /// <summary>
        /// True if wants to receive info notification
        /// </summary>
        /// <value><c>true</c> if [information notifications]; otherwise, <c>false</c>.</value>
        bool InfoNotifications { get; }

        /// <summary>
        /// True if wants to receive warning notification
        /// </summary>
        /// <value><c>true</c> if [warning notifications]; otherwise, <c>false</c>.</value>
        bool WarningNotifications { get; }
        /// <summary>
        /// True if wants to receive alarm notification
        /// </summary>
        /// <value><c>true</c> if [alarm notifications]; otherwise, <c>false</c>.</value>
        bool AlarmNotifications { get; }
    }
}
