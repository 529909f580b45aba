/*
 * Holds a device's push token together with its OS, platform and sandbox flag.
 */
using ZalriLia.Lib.Models.MasterData;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace ZalriLia.Lib.Models.Notifications
{
    public class LibMobileToken : LibF2xp, IMobileToken
    {
        public EnumMobileOs MobileOs { get; set; }
        public EnumPlatform Platform { get; set; }
        public bool Sandbox { get; set; }
        public string ApnToken { get; set; }

        /// <summary>
        /// Through IMobileToken, IsValid reads true and LastMessage reads empty, and writes to
        /// either are dropped.
        /// </summary>
        bool IMobileToken.IsValid { get => true; set { } }
        string IMobileToken.LastMessage { get => String.Empty; set { } }

        public string DeviceId { get; set; }


        /// <summary>
        /// Language is left out of XML and JSON output and starts at 1.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public byte Language { get; set; } = 1;

        public LibMobileToken()
        {
        }
    }
}
