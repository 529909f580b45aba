using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ZalriLia.Lib.Models.MasterData.Customers
{
    /// <summary>
    /// Used to handle Registration data
    /// </summary>
    public class UserRegistration
    {
        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null name part shows as empty, leaving only a single space.
            return this.FirstName + " " + this.LastName;
        }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// Supposed to be unique
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// FrontEnd control, too
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Language
        /// </summary>
        public string Language { get; set; }
        /// <summary>
        /// Privacy Consent
        /// </summary>
        public bool PrivacyAccepted { get; set; }

    }
}
