using Newtonsoft.Json;
using System.Xml.Serialization;

namespace ZalriLia.Lib.Models.MasterData.Customers
{
    /// <summary>
    /// Token object for FB/GOOGLE logging
    /// </summary>
    public class LibToken : LibF2xp
    {
        /// <summary>
        /// Holds the external login token value.
        /// </summary>
        public string Token { get; set; }
    }
}
