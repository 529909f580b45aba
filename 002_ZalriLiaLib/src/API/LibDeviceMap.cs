namespace ZalriLia.Lib.API
{
    /// <summary>
    /// Device in the MAP
    /// </summary>
    public class LibDeviceMap
    {
        public string Serial { get; set; }
        /// <summary>
        /// Lon and Lat hold the device's Longitude and Latitude.
        /// </summary>
        public double Lon { get; set; }
        public double Lat { get; set; }
    }
}
