/*
 * Holds app-wide settings: the service and MQTT endpoints as settable static properties, plus
 * fixed constants and a set of colours written as '#RRGGBB' hex strings.
 */
namespace ZalriLia.App.Helpers
{
    public class ConstantHelper
    {
        #region Main Host Mqtt

        /// <summary>
        /// These are static properties rather than constants, so the three endpoint values can be
        /// reassigned while the app runs, and later readers see the new value.
        /// </summary>
        public static string ServiceBaseUrl { get; set; } = "https://api.cloud-service.example/api";

        public static string MqttUrl { get; set; } = "mqtt.cloud-service.example";

        public static int MqttPort { get; set; } = 1883;

        public const int DaysToShowRenew = 7;

        public const string SetupUnlockCode = "12345";

        #endregion

        #region Colors

        /// <summary>
        /// Each colour is plain text, not a colour object, so it has to be parsed before use.
        /// </summary>
        public const string BlockColor = "#454545";

        public const string AlarmColor = "#EC3C30";

        public const string WarningColor = "#F0CE47";

        public const string IrrigationColor = "#3F9AF4";

        public const string ReadyColor = "#5ACA45";

        public const string ChartLine = "#E0E0E0";

        public const string ChartLineBg = "#12263F";

        public const string ChartText = "#CDD6DF";

        public const string SelectedModeAlarm = "#71150E";

        public const string SelectedModeWarning = "#E79F3A";

        public const string SelectedModeRunning = "#3A8EB7";

        public const string SelectedModeReady = "#013220";
        #endregion
    }
}
