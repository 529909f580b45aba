namespace ZalriLia.Lib.Models.Devices.History
{
    using System;

    /// <summary>
    /// Description of irrigation event
    /// </summary>
    public class HistoryIrrigationReport
    {
        /// <summary>
        /// Gets or sets the serial.
        /// </summary>
        /// <value>
        /// The serial.
        /// </value>
        public string Serial { get; set; }

        /// <summary>
        /// Description of EventStart
        /// </summary>
        public DateTime IrrigationStart { get; set; }

        /// <summary>
        /// Description of EventEnd str
        /// </summary>
        /// <value>
        /// The irrigation end.
        /// </value>
        public DateTime IrrigationEnd { get; set; }

        /// <summary>
        /// Gets or sets the completed.
        /// </summary>
        /// <value>
        /// The completed.
        /// </value>
        public byte? Completed { get; set; }

        /// <summary>
        /// Planed end of the String
        /// </summary>
        public DateTime? PlannedEnd { get; set; }

        /// <summary>
        /// Devick events
        /// </summary>
        public HistoryEvent[] IrrigationEvents { get; set; }
    }
}
