namespace ZalriLia.Lib.Models.Devices.History
{
    using MasterData;
    using Notifications;
    using Newtonsoft.Json;
    using System.Xml.Serialization;

    /// <summary>
    /// History event with payload
    /// </summary>
    public class HistoryObject
    {
        /// <summary>
        /// Identificator for parsing
        /// </summary>
        public ushort EventId;

        /// <summary>
        /// Fields are field names for the events that share this EventId.
        /// </summary>
        public string[] Fields { get; set; }
        public HistoryAppEvent[] Events { get; set; }
    }

    /// <summary>
    /// Device event with payload
    /// </summary>
    public class HistoryAppEvent
    {
        /// <summary>
        /// Raw uint date as the device sends it; it is not converted to a DateTime here.
        /// </summary>
        public uint EventDate { get; set; }
        public byte[] Payload { get; set; }
    }
}
