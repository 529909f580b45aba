namespace ZalriLia.Lib.Models.Devices.History
{
    using System;

    /// <summary>
    /// Device application event parsed value
    /// </summary>
    public class HistoryEvent
    {
        /// <summary>
        /// Identifier of this one event row, separate from EventId, which is its kind.
        /// </summary>
        public Guid EventOid { get; set; }

        /// <summary>
        /// Gets the device status for the event
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public EnumDeviceStatus Status { get; set; }

        /// <summary>
        /// Warnings
        /// </summary>
        public string[] Warnings { get; set; }
        /// <summary>
        /// EventTime and EventId together say when the event happened and which kind it is.
        /// </summary>
        public DateTime EventTime { get; set; }
        public EnumEventId EventId { get; set; }

        /// <summary>
        /// Parsed application event
        /// </summary>
        public HistoryValue[] Values { get; set; }
    }
}
