/*
 * Builds a firmware identification triple of firmware, platform and hardware bytes for a device
 * model, so a client can match it against what a device reports. The constructor is private, so
 * instances come only from GetDefaultFirmwareStructure. That method copies the given hardware byte
 * unchanged and picks firmware and platform from a fixed switch on the model.
 */
using System.Linq;

namespace ZalriLia.Lib.Models.Devices
{
    /// <summary>
    /// Used from client, to identify a firmware from Device response
    /// </summary>
    public sealed class FirmwareDataStruct
    {
        /// <summary>
        /// Firmware numbers repeat across the two platform bytes (0x02, 0x03 and 0x05 each appear
        /// under both), so only the firmware and platform pair identifies a model.
        /// </summary>
        public const byte _IRRIGATION = 0x55;
        public const byte _MULTIDRIVE = 0xAA;

        private FirmwareDataStruct()
        { }

        /// <summary>
        /// Inner Firmware value
        /// </summary>
        public byte Firmware { get; private set; }
        /// <summary>
        /// Irrigation 0x55 or Multi-drive 0xAA 
        /// </summary>
        public byte Platform { get; private set; }
        /// <summary>
        /// HW
        /// </summary>
        public byte Hardware { get; private set; }


        /// <summary>
        /// Get Default Firmware Structure from DeviceModel and Hardware value
        /// </summary>
        /// <param name="DeviceModel"></param>
        /// <param name="Hardware"></param>
        /// <returns></returns>
        public static FirmwareDataStruct GetDefaultFirmwareStructure(EnumDefaultFirmwares DeviceModel, byte Hardware)
        {
            // Firmware and Platform stay 0 for any model value that none of the cases below lists.
            FirmwareDataStruct fw = new FirmwareDataStruct() { Hardware = Hardware };
            // Example: Irridrive with hardware 4 gives Firmware 0x03, Platform 0xAA and Hardware
            // 4. IrriMOP gets the same firmware 0x03 but Platform 0x55.
            switch (DeviceModel)
            {
                case EnumDefaultFirmwares.ElectronicSprinkler:
                    fw.Firmware = 0x01;
                    fw.Platform = _IRRIGATION;
                    break;
                case EnumDefaultFirmwares.IdroMOP:
                    fw.Firmware = 0x02;
                    fw.Platform = _IRRIGATION;
                    break;
                case EnumDefaultFirmwares.IrriMOP:
                    fw.Firmware = 0x03;
                    fw.Platform = _IRRIGATION;
                    break;

                case EnumDefaultFirmwares.Fox:
                    fw.Firmware = 0x05;
                    fw.Platform = _IRRIGATION;
                    break;
                case EnumDefaultFirmwares.Variodrive:
                    fw.Firmware = 0x02;
                    fw.Platform = _MULTIDRIVE;
                    break;

                case EnumDefaultFirmwares.Irridrive:
                    fw.Firmware = 0x03;
                    fw.Platform = _MULTIDRIVE;

                    break;
                case EnumDefaultFirmwares.Elephant:
                    fw.Firmware = 0x05;
                    fw.Platform = _MULTIDRIVE;
                    break;
                case EnumDefaultFirmwares.SAM:
                    fw.Firmware = 0x06;
                    fw.Platform = _MULTIDRIVE;
                    break;
            }
            return fw;
        }

    }
}
