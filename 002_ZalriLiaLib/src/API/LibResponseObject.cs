namespace ZalriLia.Lib.API
{
    /// <summary>
    /// Class to return the result of a Mqtt request
    /// </summary>
    public class LibResponseObject
    {
        /// <summary>
        /// Results that a request handler collects for its caller.
        /// </summary>
        public bool StartUpdates { get; set; }
        public byte[] LastRunPayload { get; set; }
        public bool NewRegistration { get; set; }
        public LibHistoryData HistoryData { get; set; }
        public LibDVCStatus DVCStatus { get; set; }
        /// <summary>
        /// Response to Mqtt Request
        /// </summary>
        public string Response { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
    }
}
