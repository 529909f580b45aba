namespace ZalriLia.Lib.Models.Devices
{
    using MasterData;
    using Newtonsoft.Json;
    using System.Xml.Serialization;

    /// <summary>
    /// Base class for the device. It is freed from dependencies on the runtime data of the device
    /// </summary>
    public abstract class LibBaseDevice : ID4BaseModel, IBaseDevice
    {
        /// <summary>
        /// Parameterless constructor leaves every byte field at zero and Serial null, so DeviceKey
        /// then reads "H0-B0-P0-F0".
        /// </summary>
        public LibBaseDevice() { }

        /// <summary>
        /// Clone constructor
        /// </summary>
        /// <param name="other"></param>
        public LibBaseDevice(IBaseDevice other)
        {
            // CloneAny copies from the given device; members it leaves untouched keep their
            // default values.
            this.CloneAny(other);
        }

        /// <summary>
        /// The byte fields below feed DeviceKey and DeviceDefaultKey, so changing one changes the
        /// key built from them.
        /// </summary>
        private byte build;

        private byte firmware;

        private byte hardware;

        private byte platform;

        private string serial;

        private byte structVersion;

        private bool shared;


        /// <summary>
        /// Gets or sets the build.
        /// </summary>
        /// <value>
        /// The build.
        /// </value>
        public byte Build { get => this.build; set => this.SetProperty(ref this.build, value); }

        /// <summary>
        /// Gets or sets the firmware.
        /// </summary>
        /// <value>
        /// The firmware.
        /// </value>
        public byte Firmware { get => this.firmware; set => this.SetProperty(ref this.firmware, value); }

        /// <summary>
        /// Gets or sets the hardware.
        /// </summary>
        /// <value>
        /// The hardware.
        /// </value>
        public byte Hardware { get => this.hardware; set => this.SetProperty(ref this.hardware, value); }

        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        /// <value>
        /// The platform.
        /// </value>
        public byte Platform { get => this.platform; set => this.SetProperty(ref this.platform, value); }

        /// <summary>
        /// Gets the serial.
        /// </summary>
        /// <value>
        /// The serial.
        /// </value>
        public virtual string Serial { get => this.serial; set => this.SetProperty(ref this.serial, value); }

        /// <summary>
        /// Gets the version of the struct.
        /// </summary>
        /// <value>
        /// The version of the struct.
        /// </value>
        public byte StructVersion { get => this.structVersion; set => this.SetProperty(ref this.structVersion, value); }

        /// <summary>
        /// Is device shared
        /// </summary>
        public bool Shared { get => this.shared; set => this.SetProperty(ref this.shared, value); }

        /// <summary>
        /// Gets Model Type Id
        /// </summary>
        /// <value>
        /// The Model identifier.
        /// </value>
        public byte? FamilyId { get; set; }

        #region SQL

        /// <summary>
        /// Default firmware string
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string DeviceDefaultKey => $"H{this.Hardware}-P{this.Platform}-F{this.Firmware}";

        /// <summary>
        /// Key for SQL
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string DeviceKey => $"H{this.Hardware}-B{this.Build}-P{this.Platform}-F{this.Firmware}";

        #endregion SQL
    }
}
