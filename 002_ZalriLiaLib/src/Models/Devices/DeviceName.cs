/*
 * Holds a device's name and serial number as two plain settable strings.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace ZalriLia.Lib.Models.Devices
{
    public class DeviceName
    {
        public string Name { get; set; }
        public string Serial { get; set; }


    }
}
