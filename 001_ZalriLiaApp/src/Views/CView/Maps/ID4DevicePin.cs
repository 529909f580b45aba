/*
 * Map pins for devices and the map that holds them. ID4DevicePin wraps a device and places itself
 * at the device's latitude and longitude. From the device's status and warning flag it derives
 * both an icon file name and a localized status text. A second constructor copies a pin's id,
 * position, serials and pin list into fresh lists and labels the copy with the pin count. ID4Map
 * takes its map type from the user's setting and exposes a string-keyed dictionary of pins.
 */
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.Lib;
using System;
using System.Collections.Generic;
using System.Drawing;
using Xamarin.Forms.Maps;
using Rectangle=System.Drawing.Rectangle;

namespace ZalriLia.App.Views.CView.Maps
{
    public class ID4DevicePin : Pin
    {
        /// <summary>
        /// Each pin gets a new Guid, but the copy constructor carries the old pin's ID over, so a
        /// copy and its source share it.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();
        public ID4Device Device { get; private set; }
        public bool IsCluster { get; private set; }
        /// <summary>
        /// Builds an icon name as map_&lt;status&gt;_&lt;image&gt;.png. For example, a Busy device
        /// with warnings and ImageName ElectricPump gives map_Warnings_DieselPump.png. With no
        /// device, status stays Disconnected and the null image adds nothing, giving
        /// map_Disconnected_.png.
        /// </summary>
        public string PinImage()
        {
            string status = "Disconnected";
            string image = Device?.ImageName;
            if (Device!=null)
            {
                // Statuses not listed here keep the Disconnected default. For Busy, Irrigation and
                // Ready the warning flag replaces the status name; Alarm and Expired ignore it.
                switch (Device.Status)
                {
                    case EnumDeviceStatus.Alarm:
                        status = "Alarm";
                        break;
                    case EnumDeviceStatus.Busy:
                        status = "Busy";
                        if (Device.Warnings)
                            status = "Warnings";
                        break;
                    case EnumDeviceStatus.Irrigation:
                        status = "Irrigation";
                        if (Device.Warnings)
                            status = "Warnings";
                        break;
                    case EnumDeviceStatus.Ready:
                        status = "Ready";
                        if (Device.Warnings)
                            status = "Warnings";
                        break;
                    case EnumDeviceStatus.Expired:
                        status = "Expired";
                        break;
                }
                image = Device.ImageName;
                // Electric pumps reuse the diesel pump icon set.
                if (image == "ElectricPump")
                    image = "DieselPump";
            }
            return "map_" + status + "_" + image+".png";
        }

        public ID4DevicePin(ID4Device device) : base()
        {
            Type = PinType.Generic;
            Device = device;
            if (device != null)
                Position = new Xamarin.Forms.Maps.Position(device.Latitude, device.Longitude);
            // Serials is created for every pin, not only in the cluster branch.
            Serials = new List<string>();
            if (IsCluster)
            {
                Devices = new List<ID4DevicePin>();
                Serials.Add(device.Serial);
                Devices.Add(this);
                Label = $"{Devices.Count}";
                return;
            }
            Label = device.Serial;           
        }
        /// <summary>
        /// Uses the same status mapping as PinImage, with the same warning override and
        /// Disconnected default, but returns localized resource text instead of a file-name part.
        /// </summary>
        public string GetAddress()
        {
            string status = Resx.AppResources.DeviceDisconnected;            
            if (Device != null)
            {
                switch (Device.Status)
                {
                    case EnumDeviceStatus.Alarm:
                        status = Resx.AppResources.DeviceAlarm;
                        break;
                    case EnumDeviceStatus.Busy:
                        status = Resx.AppResources.DeviceBusy;
                        if (Device.Warnings)
                            status = Resx.AppResources.DeviceWithWarnings;
                        break;
                    case EnumDeviceStatus.Irrigation:
                        status = Resx.AppResources.DeviceRun;
                        if (Device.Warnings)
                            status = Resx.AppResources.DeviceWithWarnings;
                        break;
                    case EnumDeviceStatus.Ready:
                        status = Resx.AppResources.DeviceInStandBy;
                        if (Device.Warnings)
                            status = Resx.AppResources.DeviceWithWarnings;
                        break;
                    case EnumDeviceStatus.Expired:
                        status = Resx.AppResources.DeviceExpired;
                        break;
                }               
            }
            return status; 
        }
        public ID4DevicePin(ID4DevicePin old)
        {            
            ID = old.ID;
            Position = new Position(old.Position.Latitude, old.Position.Longitude);
            // New lists are built from the old ones, so adding to or removing from the copy's
            // lists leaves the source pin's lists unchanged; the pins inside them are shared.
            Devices = new List<ID4DevicePin>(old.Devices);
            Serials = new List<string>(old.Serials);
            Label = $"{Devices.Count}";
        }
        public List<string> Serials { get; set; }
        public List<ID4DevicePin> Devices { get; set; }
    }
    public class ID4Map : Map
    {
        public Dictionary<string, ID4DevicePin> Devices { get; set; }

        public ID4Map()
        {
            // The map type is read once, at construction, so later changes to the setting do not
            // reach an existing map.
            MapType = AppViewModel.UserMapType;
        }
    }
}
