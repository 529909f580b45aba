namespace ZalriLia.Lib.Models.Devices
{
    using MasterData;
    using Notifications;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Device realization does not have platform-dependent types and dependencies on the shell.
    /// </summary>
    /// <remarks>This realization allows to use the project as a library. </remarks>
    public class LibDevice : LibBaseDevice, IDevice
    {
        /// <summary>
        /// Parameterless constructor, used when the device is built up by setting properties one by
        /// one.
        /// </summary>
        public LibDevice() { }

        /// <summary>
        /// Clone constructor
        /// </summary>
        /// <param name="other"></param>
        public LibDevice(IDevice other)
        {
            // CloneAny runs first, so the explicit Hardware assignment after it always wins over
            // whatever CloneAny set.
            this.CloneAny(other);
            // Throws NullReferenceException when other is null, even if CloneAny accepts null.
            Hardware = other.Hardware;
        }

        #region Static Data

        /// <summary>
        /// Instrumant model
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public EnumDefaultFirmwares Model => this.GetModel();

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the manufactured by.
        /// </summary>
        /// <value>
        /// The manufactured by.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        /// <value>
        /// The longitude.
        /// </value>
        public double Longitude { get; set; }

        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        /// <value>
        /// The latitude.
        /// </value>
        public double Latitude { get; set; }

        /// <summary>
        /// Gets or sets the icc.
        /// </summary>
        /// <value>
        /// The icc.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public string IccId { get; set; }

        /// <summary>
        /// Gets or sets the transmision type.
        /// </summary>
        /// <value>
        /// The transmision type.
        /// </value>
        public string Networking { get; set; }

        /// <summary>
        /// Gets or sets the gps.
        /// </summary>
        /// <value>
        /// The gps.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public string Gps { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is electric.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is electric; otherwise, <c>false</c>.
        /// </value>
        public bool IsElectric { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is turbine.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is turbine; otherwise, <c>false</c>.
        /// </value>
        public bool IsTurbine { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is hydraulic.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hydraulic; otherwise, <c>false</c>.
        /// </value>
        public bool IsHydraulic { get; set; }

        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <value>
        /// The group.
        /// </value>
        public string Group { get; set; }

        #endregion Static Data

        #region Dynamic Data

        /// <summary>
        /// Runtime values of the device
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public IDataType[] RunDataRecords { get; set; }

        /// <summary>
        /// Device status
        /// </summary>
        public EnumDeviceStatus Status { get; set; }

        /// <summary>
        /// Unlimited time access
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool UnlimitedSubscription { get; set; }

        #endregion Dynamic Data

        #region IRunDataService

        /// <summary>
        /// Receive <see cref="Models.MasterData.LibDataType"/> by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IDataType GetRunData(string name)
        {
            // With no readings yet every lookup returns null, so status handlers must cope with a
            // missing record.
            if (this.RunDataRecords != null)
            {
                // Linear scan that returns the first match; if two records share a name, the later
                // one is never returned.
                foreach (var data in this.RunDataRecords)
                {
                    // Ordinal, case-sensitive string comparison, so "Alarm" does not match
                    // "alarm".
                    if (data.Name == name)
                    {
                        return data;
                    }
                }
            }

            // Null when there are no records or none has the given name.
            return default;
        }

        /// <summary>
        /// Sets <see cref="Models.MasterData.LibDataType"/> array
        /// </summary>
        /// <param name="run"></param>
        public void SetRun(IMqttDataFromDevice run)
        {
            // A null message is ignored, and the previous readings, Warnings and Status stay as
            // they were.
            if (run != null)
            {
                var runDataRecords = new List<IDataType>();
                // Throws if run.DataTypes is null. The records are copied into a new array, so
                // later changes to that collection do not show here.
                foreach (var record in run.DataTypes)
                {
                    runDataRecords.Add(record);
                }

                this.RunDataRecords = runDataRecords.ToArray();
                // Warnings and Status are derived from RunDataRecords, so they must be set after
                // the array is replaced or they would reflect the old readings.
                this.Warnings = this.GetWarningsCount() > 0;
                this.Status = this.GetStatus();
            }
        }

        #endregion IRunDataService

        #region IEquatable

        /// <summary>
        /// Compare devices via Serial
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(IDevice other)
        {
            // Identity is the serial alone: two devices with different names or settings but the
            // same serial count as equal, and two null serials also match.
            return other != null && other.Serial == this.Serial;
        }

        #endregion IEquatable

        #region Connections

        /// <summary>
        /// Check if device connected
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool Connected { get; set; }

        /// <summary>
        /// Devis has warnings
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool Warnings { get; set; }

        /// <summary>
        /// Is combined product
        /// </summary>
        public bool IsCombined { get; set; }

        /// <summary>
        /// License Start date
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// License Expiring Date
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime ExpiringDate { get; set; }

        /// <summary>
        /// Time of the last application communication
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public DateTime LastHistoryUpdate { get; set; }

        /// <summary>
        /// Time zone
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string TimeZone { get; set; }

        /// <summary>
        /// Model type identifier.
        /// </summary>
        /// <value>
        /// The Model identifier.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public byte? ModelTypeId { get; set; }

        /// <summary>
        /// Same as Status but in text
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string DeviceStatus { get; set; }

        /// <summary>
        /// Gets or sets the device status identifier.
        /// </summary>
        /// <value>
        /// The device status identifier.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public byte DeviceStatusId { get; set; }

        /// <summary>
        /// Gets or sets the device status color.
        /// </summary>
        /// <value>
        /// The device status color.
        /// </value>
        [XmlIgnore]
        [JsonIgnore]
        public uint DeviceStatusColor { get; set; }

        /// <summary>
        /// Gets or sets the current ip address.
        /// </summary>
        /// <value>
        /// The current ip.
        /// </value>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CurrentIP { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [manufacturer settings].
        /// </summary>
        /// <value>
        /// The manufacturer settings.
        /// </value>
        public bool ManufacturerSettings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [advanced settings].
        /// </summary>
        /// <value>
        /// The advanced settings.
        /// </value>
        public bool AdvancedSettings { get ; set ; }

        /// <summary>
        /// Gets or sets a value indicating whether [user settings].
        /// </summary>
        /// <value>
        /// The user settings.
        /// </value>
        public bool UserSettings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [panel settings].
        /// </summary>
        /// <value>
        /// The panel settings.
        /// </value>
        public bool PanelSettings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [run settings].
        /// </summary>
        /// <value>
        /// The run settings.
        /// </value>
        public bool RunSettings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [program settings].
        /// </summary>
        /// <value>
        /// The program settings.
        /// </value>
        public bool ProgramSettings { get; set; }

        /// <summary>
        /// Gets or sets the name of the owner full.
        /// </summary>
        /// <value>
        /// The name of the owner full.
        /// </value>
        public string OwnerFullName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [information notifications].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [information notifications]; otherwise, <c>false</c>.
        /// </value>
        public bool InfoNotifications { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [warning notifications].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [warning notifications]; otherwise, <c>false</c>.
        /// </value>
        public bool WarningNotifications { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [alarm notifications].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [alarm notifications]; otherwise, <c>false</c>.
        /// </value>
        public bool AlarmNotifications { get; set; }

        /// <summary>
        /// Gets or sets the machine identifier.
        /// </summary>
        /// <value>
        /// The machine identifier.
        /// </value>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string MachineId { get ; set ; }

        #endregion Connections
    }
}
