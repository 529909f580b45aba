/*
 * Declares contracts for a device as consumers see it. IBaseDevice carries the identity bytes and
 * serial. IDevice builds on it with owner, position, subscription dates, run data and status, and
 * joins the role and notification interfaces so one reference answers all of them. IDeviceStatus
 * pairs a status id with a colour.
 */
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib.Models.Notifications;
using System;

namespace ZalriLia.Lib.Models.Devices
{
    public interface IBaseDevice
    {
        byte Build { get; }
        /// <summary>
        /// Firmware code; EnumMqttFirmwareType and ID4ProductFamily key their values on this same
        /// byte.
        /// </summary>
        byte Firmware { get; }
        byte Hardware { get; }
        byte Platform { get; }
        string Serial { get; }
        byte StructVersion { get; }
        bool Shared { get; }

        byte? FamilyId { get; }
    }

    public interface IDevice: IBaseDevice, IDeviceRole,IDeviceNotifications
    {
        string OwnerFullName { get; }

        string DeviceName { get; }

        EnumDefaultFirmwares Model { get; }

        double Longitude { get; }

        double Latitude { get; }

        string IccId { get; }

        string Networking { get; }

        /// <summary>
        /// Gps strategy used by service
        /// </summary>
        string Gps { get; }

        string Group { get; }

        /// <summary>
        /// IsTurbine, IsHydraulic, IsCombined and StartDate are the only settable members of
        /// IDevice; the rest are read-only through it.
        /// </summary>
        bool IsTurbine { get; set; }

        bool IsHydraulic { get; set; }

        bool IsCombined { get; set; }

        DateTime StartDate { get; set; }

        DateTime ExpiringDate { get; }

        bool IsElectric { get; }

        IDataType[] RunDataRecords { get; }

        IDataType GetRunData(string name);

        /// <summary>
        /// Compare against EnumDeviceStatus with its aliases in mind: Running, Working and
        /// Irrigating are the same value.
        /// </summary>
        EnumDeviceStatus Status { get; }

        bool Connected { get; }

        /// <summary>Return true if subscription has no expiring date</summary>
        bool UnlimitedSubscription { get; }

        bool Warnings { get; }


        string TimeZone { get; }

        byte? ModelTypeId { get; }

        string DeviceStatus { get; }


        string CurrentIP { get; }


    }

    public interface IDeviceRole
    {
        bool ManufacturerSettings { get; }

        bool AdvancedSettings { get; }

        bool UserSettings { get; }

        bool PanelSettings { get; }

        bool RunSettings { get; }

        bool ProgramSettings { get; }
    }

    public interface IDeviceStatus
    {
        uint DeviceStatusColor { get; }
        byte DeviceStatusId { get; }

    }
}
