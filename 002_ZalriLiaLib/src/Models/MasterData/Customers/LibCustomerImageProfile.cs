using System;
using Newtonsoft.Json;
using System.Xml.Serialization;
using ZalriLia.Lib.Models.Devices;

namespace ZalriLia.Lib.Models.MasterData.Customers
{
    /// <summary>
    /// Obj to handle Image data info
    /// </summary>
    public class LibCustomerImageProfile
    {
        /// <summary>
        /// Image 
        /// </summary>
        public byte[] ProfileImage { get; set; }
        /// <summary>
        /// Image Type
        /// </summary>
        public string ImageType { get; set; }
        /// <summary>
        /// CRC Image
        /// </summary>
        public ushort CRC { get; set; }



    }
}
